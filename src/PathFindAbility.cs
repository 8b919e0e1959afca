using UnityEngine;

/// <summary>
/// Steers toward target on the ground plane: each Act sets moveDirection to the unit direction to
/// it, or to zero with no target, with the animal itself as target (parked) or once within
/// stoppingDistance.
/// </summary>
public class PathFindAbility : PassiveAbility {
    public Transform target;
    public Vector3 moveDirection;
    public bool needToLookAtTarget;
    public float stoppingDistance = 2f;

    /// <summary>
    /// Never true without a target or when parked on the animal itself.
    /// </summary>
    public bool TargetReached {
        get {
            return target != null && target != animal.transform && GroundOffset().magnitude <= stoppingDistance;
        }
    }

    public override void Act() {
        base.Act();
        moveDirection = Vector3.zero;
        if (TargetReached) {
            if (needToLookAtTarget) {
                animal.transform.LookAt(target.position.XZ(animal.transform.position));
            }
        } else if (target != null && target != animal.transform) {
            moveDirection = GroundOffset().normalized;
        }
    }

    /// <summary>
    /// From the animal to the target, with the height difference dropped.
    /// </summary>
    Vector3 GroundOffset() {
        return target.position.XZ(animal.transform.position) - animal.transform.position;
    }
}
