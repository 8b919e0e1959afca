/*
 * A movement variant with two modes, set by SetFlyMode, which also switches gravity and the
 * animator flag. In flying mode, Move translates freely along moveDirection. On the ground, it
 * drives forward by the direction's y and turns by its x.
 */
using UnityEngine;

public class FlyMoveAbility : MoveAbility {
    public bool isFlying = false;
    public void SetFlyMode(bool isFlyMode) {
        isFlying = isFlyMode;
        animal.rb.useGravity = !isFlyMode;
        animal.animator.SetBool("isFlying", isFlyMode);
    }
    protected override void Move() {
        if (isFlying) {
            animal.transform.Translate(moveDirection * moveSpeed * refreshTime);
        } else {
            animal.transform.Translate(Vector3.forward * moveDirection.y * moveSpeed * speedMultiplyer * refreshTime);
            animal.transform.Rotate(Vector3.up * moveDirection.x * rotateSpeed * refreshTime);
        }
    }
}
