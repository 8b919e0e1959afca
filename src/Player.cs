/*
 * The player-controlled Animal. In Awake it registers itself as the shared Instance, keeping the
 * first one and logging if another appears. Each frame it passes the cross-platform Horizontal and
 * Vertical axes to its move ability as the move direction.
 */
using UnityEngine;

public class Player : Animal {
    private static Player instance;
    private MoveAbility moveAbility;

    [SerializeField]
    private Vector2 joystick;
    
    #region Props
    public static Player Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<Player>();
            }
            return instance;
        }
    }
    #endregion

    new void Awake() {
        if (instance != null && instance != this) {
            Debug.Log("There is more than one player in scene!");
        }
        else {
            instance = this;
        }

        base.Awake();
    }

    void Start() {
        moveAbility = GetAbility<MoveAbility>();
    }

    protected override void Update() {
        base.Update();
        joystick = new Vector2(UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Horizontal"),
                               UnityStandardAssets.CrossPlatformInput.CrossPlatformInputManager.GetAxis("Vertical"));
        moveAbility.moveDirection = joystick;
    }
}
