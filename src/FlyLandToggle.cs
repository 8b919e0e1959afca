/*
 * Toggles an animal between flying and walking. It adds or removes itself as a deactivator on
 * FlyMoveAbility1 and WallMoveAbility so that only the matching kind of movement runs. Take-off
 * switches gravity off and, for one second, pulls the animal toward a point takeOffHeight above
 * where it started. Landing starts a fall coroutine with gravity on, which ends when a short
 * downward raycast finds ground. Endurance gates take-off, and hitting zero while flying forces a
 * landing. CheckButton rotates the button icon to match isFlying.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FlyLandToggle : ActiveAbility {
    private FlyMoveAbility1 flyMoveAbility;
    private WallMoveAbility wallMoveAbility;
    private MoveAbility simpleMoveAbility;
    private Endurance endurance;
    /// <summary>
    /// Holds the running FallCoroutine so that FlyOn can stop a fall in progress.
    /// </summary>
    private Coroutine fallCoroutine;
    public RectTransform flyButtonIcon;
    public AudioClip flyUpSound;
    public AudioClip landOnSound;

    public float minEnduranceToFlyOn = 25;
    public float takeOffHeight = 5;
    public bool falling = false;
    public bool isFlying = false;
    public bool isGrounded = false;
    public float raycastLengthForLandOn = 0.5f;
    /// <summary>
    /// The take-off target, computed in FlyOn and used by the lerp in Update.
    /// </summary>
    private Vector3 posAfterTakeOff;
    public bool isTakingOffFromGround = false;
    public LayerMask raycastLandingMask;
    [SerializeField]
    private bool startAsFlying = false;

    protected override void Awake() {
        base.Awake();
        // The ability activates itself, because ActiveAbility keeps it off until at least one
        // activator exists.
        AddActivator(this);
    }

    protected override void Start() {
        base.Start();
        endurance = GetAbility<Endurance>();
        flyMoveAbility = GetAbility<FlyMoveAbility1>();
        wallMoveAbility = GetAbility<WallMoveAbility>();
        
        // In the grounded start, FallOff drops the animal until the ray hits ground and flight
        // movement is suppressed. FlyOff only acts if isFlying was already true.
        if (startAsFlying) {
            wallMoveAbility.AddDeactivator(this);
            FlyOn();
        } else {
            FallOff();
            flyMoveAbility.AddDeactivator(this);
            FlyOff();
        }
    }
    public override void Act() {
        base.Act();
        FlyButton();
    }
    protected override void Update() {
        base.Update();
        if (!isFlying) {
            // Take-off is blocked by registering the Endurance component as a deactivator.
            // AddDeactivator ignores duplicates, so repeating this every frame does not stack.
            if (endurance.Value < minEnduranceToFlyOn) {
                AddDeactivator(endurance);
            } else {
                RemoveDeactivator(endurance);
            }
        } else {
            // Running out of endurance in the air forces a landing and a fall.
            if (endurance.Value <= 0) {
                FlyOff();
            }
        }

        // The ray starts 0.2 above the pivot and points along the animal's down axis. With the
        // default length of 0.5 it detects ground up to about 0.3 below the pivot while upright.
        Ray ray = new Ray(animal.transform.position + Vector3.up * 0.2f, -animal.transform.up);
        RaycastHit hit;
        isGrounded = Physics.Raycast(ray, out hit, raycastLengthForLandOn, raycastLandingMask);
        Debug.DrawRay(animal.transform.position + Vector3.up * 0.2f, -animal.transform.up * raycastLengthForLandOn);
        // Each frame covers 10% of the remaining distance. For example, a target 5 units up gains
        // 0.5 on the first frame and 0.45 on the next.
        if (isTakingOffFromGround) {
            animal.transform.position = Vector3.Lerp(animal.transform.position, posAfterTakeOff, 0.1f);
        }

        // Touching ground ends flight, except during the take-off window, when the animal is still
        // close to the surface.
        if (isFlying && isGrounded && !isTakingOffFromGround) {
            FlyOff();
        }

        if (falling) {
            if (isGrounded) {
                EndFalling();
            }
        }
    }

    /// <summary>
    /// This and HewstonWeAreLanded change only the flag and the icon. Movement abilities, gravity
    /// and the animator are left untouched.
    /// </summary>
    public void ForcedFly() {
        isFlying = true;
        CheckButton();
    }

    public void HewstonWeAreLanded() {
        isFlying = false;
        CheckButton();
    }

    public void CheckButton() {
        if (isFlying) {
            if (flyButtonIcon != null) flyButtonIcon.eulerAngles = new Vector3(0, 0, 180);
        } else {
            if (flyButtonIcon != null) flyButtonIcon.eulerAngles = new Vector3(0, 0, 0);
        }
    }

    public void FlyButton() {
        if (!isFlying) {
            // This requires strictly more than the threshold. At exactly minEnduranceToFlyOn,
            // Update leaves the ability enabled, but a press does nothing.
            if (endurance.Value > minEnduranceToFlyOn) {
                FlyOn();
            }
        } else {
            FlyOff();
        }

        // The take-off sound plays only when this press left the animal flying.
        if (animal.audioSource != null && flyUpSound != null) {
            if (isFlying)
                animal.audioSource.PlayOneShot(flyUpSound);
        }

        CheckButton();
    }

    public void FlyOn() {
        if (!isFlying) {
            // Stopping the fall here keeps its coroutine from later calling EndFalling, which
            // would re-enable wall movement in mid-air.
            if (falling) {
                falling = false;
                StopCoroutine(fallCoroutine);
            }
            flyMoveAbility.RemoveDeactivator(this);
            wallMoveAbility.AddDeactivator(this);

            // The target is takeOffHeight straight up in world space from the current position.
            posAfterTakeOff = new Vector3(animal.transform.position.x, animal.transform.position.y + takeOffHeight, animal.transform.position.z);

            StartCoroutine(TakingOffCoroutine());
            animal.animator.SetTrigger("takeoff");
            animal.animator.SetBool("isFlying", true);
            animal.rb.useGravity = false;
            animal.transform.eulerAngles = animal.transform.eulerAngles.Y();
            animal.transform.eulerAngles = animal.transform.eulerAngles.YZ();

            isFlying = true;
            CheckButton();
        }
    }
    /// <summary>
    /// Suppresses flight movement and starts the fall. Wall movement stays deactivated until
    /// EndFalling runs on landing.
    /// </summary>
    public void FlyOff() {
        if (isFlying) {
            flyMoveAbility.AddDeactivator(this);

            isFlying = false;
            animal.animator.SetBool("isFlying", false);
            animal.animator.SetTrigger("landing");
            CheckButton();

            FallOff();
        }
    }

    public void FallOff() {
        if (!falling) {
            fallCoroutine = StartCoroutine(FallCoroutine());
        }
    }

    /// <summary>
    /// This can run twice per landing: once from Update on ground contact and once after the
    /// coroutine loop sees falling cleared. The second call leaves the same state.
    /// </summary>
    private void EndFalling() {
        falling = false;
        isFlying = false;
        wallMoveAbility.RemoveDeactivator(this);
    }

    IEnumerator TakingOffCoroutine() {
        isTakingOffFromGround = true;
        yield return new WaitForSeconds(1);
        isTakingOffFromGround = false;
    }

    /// <summary>
    /// The loop keeps re-applying the rotation adjustment each frame until Update clears falling on
    /// ground contact.
    /// </summary>
    IEnumerator FallCoroutine() {
        falling = true;
        animal.transform.Translate(Vector3.up * 0.1f);
        animal.transform.eulerAngles = animal.transform.eulerAngles.Y();
        animal.rb.useGravity = true;
        while (falling) {
            animal.transform.eulerAngles = animal.transform.eulerAngles.YZ();
            yield return 0;
        }
        EndFalling();
    }
}
