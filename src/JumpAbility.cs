/*
 * A jump that costs 10 endurance, triggers the jump animation, and sets the rigidbody velocity to
 * an up-and-forward vector scaled by jumpMultiplier. The MoveAbility component serves as its
 * activator, so the jump stays available while that component exists and nothing deactivates it.
 */
using UnityEngine;

public class JumpAbility : ActiveAbility {
    public float jumpHeight = 5;
    public float jumpLength = 3;
    public float jumpMultiplier = 1;
    public float[] perLevelMultiplier;
    private Rigidbody rb;
    private MoveAbility moveAbility;
    private Endurance endurance;

    protected override void Start() {
        base.Start();
        endurance = GetAbility<Endurance>();
        moveAbility = GetAbility<MoveAbility>();
        rb = animal.GetComponent<Rigidbody>();
        AddActivator(moveAbility);
        UpdateLevel();
    }

    public override void Act() {
        base.Act();
        endurance.Value -= 10;
        animal.animator.SetTrigger("jump");
        // With the defaults of 5 and 3 and a multiplier of 1, the velocity is 5 up plus 3 along
        // the facing direction. Any previous velocity is replaced.
        rb.velocity = (Vector3.up * jumpHeight + animal.transform.forward * jumpLength) * jumpMultiplier;
    }

    public override void UpdateLevel() {
        base.UpdateLevel();
        // For the player, the multiplier comes from perLevelMultiplier at the current level, so
        // the array must cover that level.
        if (playerAbility && perLevelMultiplier != null && perLevelMultiplier.Length > 0)
            jumpMultiplier = perLevelMultiplier[level];
    }
}
