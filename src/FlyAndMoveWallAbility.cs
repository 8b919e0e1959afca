/*
 * Extends movement with flight and with walking on any surface, including walls. On the ground,
 * Move turns and walks by the input, then raycasts forward and down to tilt the animal onto the
 * surface it hits; on steep faces gravity is turned off and a fall button appears. In flight,
 * forward speed comes from MoveForward and StopMoveForward, input y changes height up to
 * MaxHeight, and endurance drains faster. FlyOn starts a one-second climb toward posAfterTakeOff.
 * FlyOff reports the landing to FlyAbility and starts a fall that ends on a collision or when the
 * animal is grounded.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FlyAndMoveWallAbility : MoveAbility
{
    /// <summary>
    /// Indexed by level, so it needs an entry for each level the ability can reach.
    /// </summary>
    public float[] perLevelFlySpeedMultipliers;

    private float forwardSpeed;

    private bool isMovingForward;

    public bool falling;

    public bool isFlying;

    public bool isGrounded;

    public bool isTakingOffFromGround;
    public Vector3 posAfterTakeOff;

    public LayerMask raycastLandingMask;

    FlyAbility flyAbility;

    public Transform modelForRotating;

    public GameObject buttonFall;
    Coroutine fallCoroutine;

    public float raycastLength = 1;
    public float animalRadius = 0.01f;
    public float enduranceDecrease = 1;
    /// <summary>
    /// Subtracted per refreshTime in Move, and again in Update while flying forward.
    /// </summary>
    public float enduranceDecreaseInFlight = 5;
    public float fallOffButtonShowAngle = 45;

    Endurance endurance;

    /// <summary>
    /// Flight ends as soon as endurance drops below this.
    /// </summary>
    float enduranceMinLevel = 1;

    public float changeHeightSpeed = 0.1f;

    [SerializeField]
    AudioSource flySoundSource;

    public float MaxHeight = 100;

    public float takeOffHeight = 5;

    public float raycastLengthForLandOn = 0.5f;

    protected override void Start () {
        base.Start();

        flyAbility = this.GetAbility<FlyAbility>();

        endurance = this.GetAbility<Endurance>();
    }

    protected override void UpdateState () {
        base.UpdateState();
        // Gravity is off while the ability is active and on otherwise, though LerpRotate and the
        // fall code also switch it.
        animal.rb.useGravity = !active;
    }

    public override void Act () {
        base.Act();

        // Check land on
        Ray ray = new Ray(animal.transform.position + Vector3.up * 0.2f, -animal.transform.up);
        RaycastHit hit;
        // A short ray from just above the feet along the animal's own down axis. isGrounded ends
        // flights and falls in Move.
        isGrounded = Physics.Raycast(ray, out hit, raycastLengthForLandOn, raycastLandingMask);
        Debug.DrawRay(animal.transform.position + Vector3.up * 0.2f, -animal.transform.up * raycastLengthForLandOn);

        if (isTakingOffFromGround) {
            // For the first second after FlyOn, each Act closes 10% of the gap to the take-off
            // point; from 5 units away it moves 0.5, then 0.45.
            animal.transform.position = Vector3.Lerp(animal.transform.position, posAfterTakeOff, 0.1f);
        }


    }

    protected override void CheckMoveDirection () {
        if (isFlying) {
            // Downward input is scaled to unit length, and any other input is only capped at
            // length 1.
            if (moveDirection.y < 0) {
                moveDirection.Normalize ();
            }
            if (moveDirection.magnitude > 1) {
                moveDirection.Normalize ();
            }
        } else {


            if (moveDirection.y < 0) {
                // On the ground, backward input is scaled by maxMoveBackSpeed, so y of -1 with a
                // factor of 0.5 becomes -0.5.
                moveDirection.y *= maxMoveBackSpeed;
            }
            if (moveDirection.magnitude > 1) {
                moveDirection.Normalize ();
            }
        }
    }

    protected override void Move () {
        if (endurance != null) {
            if (isFlying) {


                endurance.Value -= enduranceDecreaseInFlight * refreshTime;
            } else {
                endurance.Value -= enduranceDecrease * refreshTime;
            }
        }
        if (endurance != null && endurance.Value < enduranceMinLevel && isFlying) {
            FlyOff ();
        }

        animal.transform.Rotate (Vector3.up * moveDirection.x * rotateSpeed * refreshTime);
        if (isFlying) {
            // Only the visual model tilts: pitch and roll of up to 20 degrees from the input,
            // keeping its yaw.
            modelForRotating.eulerAngles = new Vector3(moveDirection.y * 20, modelForRotating.eulerAngles.y, moveDirection.x * 20);



            // In flight, forward speed ignores input y. It is 0 or 1 from the forward buttons,
            // times the level multiplier and speedMultiplyer.
            animal.transform.Translate (Vector3.forward * forwardSpeed * moveSpeed * perLevelFlySpeedMultipliers[level] * refreshTime * speedMultiplyer);
        } else {
            animal.transform.Translate (Vector3.forward * moveDirection.y * moveSpeed * speedMultiplyer * refreshTime);
        }

        // falling processing
        if (falling) {
            if (!isGrounded) {
                return;
            }
            EndFalling ();
        }

        if (isFlying) {
            animal.transform.Translate (Vector3.up * moveDirection.y * changeHeightSpeed);
            if (animal.transform.position.y > MaxHeight) {
                animal.transform.position = new Vector3 (animal.transform.position.x, MaxHeight, animal.transform.position.z);
            }
            // Touching ground lands the animal, except during the take-off second, when it starts
            // on the ground.
            if (isGrounded && !isTakingOffFromGround) {
                FlyOff();
            }
        }

        if (!isFlying) {
            Ray ray = new Ray (transform.position, transform.up * -1);
            RaycastHit hit;
            bool hits = Physics.Raycast (ray, out hit, raycastLength, raycastLandingMask);

            // The side ray points forward when walking forward or idle and backward when
            // reversing, so a wall in the walking direction is found.
            Vector3 directionForSidesRaycast = transform.forward * ((moveDirection.y >= 0) ? 1 : -1);

            Ray raySides = new Ray (transform.position, directionForSidesRaycast);
            RaycastHit raySidesHit;
            bool sideHits = Physics.Raycast (raySides, out raySidesHit, raycastLength, raycastLandingMask, QueryTriggerInteraction.Ignore);
            // A wall in the walking direction takes priority over the ground below. With neither,
            // SideRaycasts searches around the edge.
            if (sideHits) {
                LerpRotate (raySidesHit);
            } else if (hits) {
                LerpRotate (hit);
            } else {
                SideRaycasts ((moveDirection.y >= 0) ? 1 : -1);
            }
        }
    }

    protected override void Update () {
        base.Update();
        if (isFlying) {
            if (!flySoundSource.isPlaying) {
                flySoundSource.Play();
            }
            if (isFlying && isMovingForward && endurance != null) {
                // This drain adds to the one in Move, so flying forward costs more than hovering.
                endurance.Value -= enduranceDecreaseInFlight * refreshTime;
            }
        } else {
            if (flySoundSource.isPlaying) {
                flySoundSource.Stop();
            }
        }
    }

    public void MoveForward() {
        forwardSpeed = 1;
        isMovingForward = true;
    }

    public void StopMoveForward() {
        forwardSpeed = 0;
        isMovingForward = false;
    }

    private void SideRaycasts(float direction) {
        RaycastHit raySidesHit;
        raySidesHit = new RaycastHit();
        Ray downwardRay = new Ray(transform.position, transform.up * -1);
        float rayLength = raycastLength;
        // Tilts the ray from straight down toward the back edge in 0.2 steps until it hits, then
        // lengthens it by four radii per pass while under 1. If raycastLength is 1 or more, no
        // pass runs.
        while (rayLength < 1 && raySidesHit.collider == null) {
            for (float i = 1; !Physics.Raycast(downwardRay, out raySidesHit, rayLength, raycastLandingMask) && i >= 0; i -= 0.2f) {
                Debug.DrawRay(downwardRay.origin, downwardRay.direction);
                downwardRay.direction = transform.up * -i + transform.forward * (-direction) * (1 - i);
            }
            rayLength += (animalRadius * 4);
        }
        if (raySidesHit.collider != null) {
            LerpRotate(raySidesHit);
        } else {
            // Last resort: a sphere cast of radius 10, up to 100 long, along the last ray
            // direction tried.
            if (Physics.SphereCast(downwardRay, 10, out raySidesHit, 100, raycastLandingMask)) {
                LerpRotate(raySidesHit);
            }
        }
    }
    private void LerpRotate(RaycastHit raycastHit) {
        // Up and forward ease toward the surface at rates of 8 and 12 per second; at 60 fps a
        // frame covers about 13% and 20% of the way. Crossing right with the normal gives a
        // forward that lies along the surface.
        Vector3 newUp = Vector3.Lerp(animal.transform.up, raycastHit.normal, Time.deltaTime * 8);

        Vector3 newForward = Vector3.Lerp(transform.forward, Vector3.Cross(transform.right, raycastHit.normal), Time.deltaTime * 12);
        animal.transform.LookAt(animal.transform.position + newForward, newUp);
        // When farther than animalRadius from the hit, the body is pulled along its own down axis
        // toward the surface.
        if (raycastHit.distance > animalRadius) {
            animal.transform.position = Vector3.Lerp(animal.transform.position, animal.transform.position - animal.transform.up * animalRadius, Time.deltaTime * 30);
        }

        if (!isFlying) {
            float angle = Vector3.Angle(raycastHit.normal, Vector3.up);
            // Slopes steeper than fallOffButtonShowAngle (45 by default) turn gravity off so the
            // animal clings, and show the button for dropping off.
            if (angle > fallOffButtonShowAngle) {
                if (buttonFall != null) {
                    buttonFall.SetActive(true);
                }
                animal.rb.useGravity = false;
            } else {
                if (buttonFall != null) {
                    buttonFall.SetActive(false);
                }
                animal.rb.useGravity = true;
            }
        }
    }
    public void FlyOn() {
        if (!isFlying) {
            // The climb target is takeOffHeight straight above the current position. Act lerps
            // toward it while TakingOffCoroutine keeps isTakingOffFromGround set.
            posAfterTakeOff = new Vector3(animal.transform.position.x, animal.transform.position.y + takeOffHeight, animal.transform.position.z);
            
            StartCoroutine(TakingOffCoroutine());

            animal.animator.SetTrigger ("takeoff");
            animal.animator.SetBool ("isFlying", true);
            animal.rb.useGravity = false;
            animal.transform.eulerAngles = animal.transform.eulerAngles.Y ();
            animal.transform.eulerAngles = animal.transform.eulerAngles.YZ ();
            isFlying = true;
        }
    }

    public void FlyOff() {
        if (isFlying) {
            isFlying = false;
            animal.animator.SetBool("isFlying", false);
            animal.animator.SetTrigger("landing");
            modelForRotating.eulerAngles = animal.transform.eulerAngles.Y();
            modelForRotating.eulerAngles = animal.transform.eulerAngles.YZ();
            flyAbility.HewstonWeAreLanded();
            FallOff ();
        }
    }

    public void FallOff() {
        if (!falling) {
            fallCoroutine = StartCoroutine(FallCoroutine());
        }
    }

    private void OnCollisionStay(Collision col) {
        // Any contact ends a fall, stops the fall coroutine and turns gravity off for surface
        // walking.
        falling = false;
        if (fallCoroutine != null) {
            StopCoroutine(fallCoroutine);
        }
        animal.rb.useGravity = false;
    }

    private void EndFalling() {
        falling = false;
        isFlying = false;
    }

    private IEnumerator TakingOffCoroutine() {
        isTakingOffFromGround = true;
        yield return new WaitForSeconds(1);
        isTakingOffFromGround = false;
    }

    private IEnumerator FallCoroutine() {

        if (this.buttonFall != null) {
            this.buttonFall.SetActive(false);
        }
        falling = true;
        // Raises the animal by 0.1, keeps only its yaw and turns gravity on. It then loops each
        // frame until a collision or a grounded check in Move clears falling.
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
