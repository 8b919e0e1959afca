/*
 * Flight movement driven by the cross-platform input axes. Each Update reads the Horizontal,
 * Vertical and Height axes into moveDirection, keeps the flight sound looping, and drains
 * endurance while there is input or forward motion. Move yaws the animal by the horizontal axis
 * and tilts a separate model for visual banking. It pushes forward only after MoveForward, and it
 * changes height by the vertical axis, capped at MaxHeight.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class FlyMoveAbility1 : MoveAbility {
    [SerializeField] private float enduranceDecreaseInFlight = 5;
    [SerializeField] private float turnMultiplier = 20;
    [SerializeField] private float changeHeightSpeed = 0.1f;
    [SerializeField] private float MaxHeight = 100f;
    [SerializeField] private float[] perLevelFlySpeedMultipliers;
    [SerializeField] private float enduranceMinLevel;

    private Endurance endurance;
    private FlyAbility flyAbility;
    [SerializeField] private Transform modelForRotating;
    private float forwardSpeed;
    private bool isMovingForward;
    [SerializeField] private AudioSource flySoundSource;

    protected override void Start() {
        base.Start();
        endurance = GetAbility<Endurance>();
        flyAbility = GetAbility<FlyAbility>();
    }
    /// <summary>
    /// Any vector longer than 1 is normalized. A negative vertical component forces normalization
    /// even for shorter vectors, so (0,-0.5,0) becomes (0,-1,0).
    /// </summary>
    protected override void CheckMoveDirection() {
        if (moveDirection.y < 0) {
            moveDirection.Normalize();
        }
        if (moveDirection.magnitude > 1) {
            moveDirection.Normalize();
        }
    }
    protected override void Update() {
        base.Update();
        if (!flySoundSource.isPlaying)
            flySoundSource.Play();
        // moveDirection is rebuilt every frame, so the z written by MoveForward does not persist.
        // Forward motion comes from forwardSpeed instead.
        moveDirection = new Vector3(CrossPlatformInputManager.GetAxis("Horizontal"), CrossPlatformInputManager.GetAxis("Vertical"), CrossPlatformInputManager.GetAxis("Height"));
        // The drain is scaled by refreshTime. With the default rate of 5 and a refreshTime of
        // 0.02, each tick removes 0.1.
        if (endurance != null && (moveDirection.magnitude > 0 || forwardSpeed > 0.1f)) {
            endurance.Value -= enduranceDecreaseInFlight * refreshTime;
        }
    }

    public void MoveForward() {
        forwardSpeed = 1;
        moveDirection.z = 1;
        isMovingForward = true;
    }

    public void StopMoveForward() {
        forwardSpeed = 0;
        moveDirection.z = 0;
        isMovingForward = false;
    }

    protected override void Move() {
        animal.transform.Rotate(Vector3.up * moveDirection.x * rotateSpeed * refreshTime);
        // Input tilts the model by up to 20 degrees of pitch and roll per unit, while its current
        // yaw is kept.
        modelForRotating.eulerAngles = new Vector3(moveDirection.y * 20, modelForRotating.eulerAngles.y, moveDirection.x * 20);
        // perLevelFlySpeedMultipliers must have an entry for the current level.
        animal.transform.Translate(Vector3.forward * forwardSpeed * moveSpeed * perLevelFlySpeedMultipliers[level] * refreshTime * speedMultiplyer);
        // Height changes by a fixed amount per call and is not scaled by refreshTime.
        animal.transform.Translate(Vector3.up * moveDirection.y * changeHeightSpeed);
        if (animal.transform.position.y > MaxHeight) {
            animal.transform.position = new Vector3(animal.transform.position.x, MaxHeight, animal.transform.position.z);
        }
    }
}
