/*
 * An Animal that allies itself with the player in Start and caches its move, path-finding and
 * health abilities. Each frame it feeds the path-finding direction to the move ability, and can
 * turn to face the target once it is reached while still alive.
 */
using UnityEngine;

public class GhostAlly : Animal {
    private static GhostAlly instance;
    private MoveAbility moveAbility;
    private PathFindAbility pathFindAbility;
    public bool mustLookOnTarget;
    private Health health;

    public static GhostAlly Instance {
        get {
            if (instance == null) {
                StartBehavior();
                instance = FindObjectOfType<GhostAlly>();
            }
            return instance;
        }
    }

    new void Awake() {
        base.Awake();
    }
    void Start() {
        moveAbility = GetAbility<MoveAbility>();
        pathFindAbility = GetAbility<PathFindAbility>();
        Animal animal = GetComponent<Animal>();
        AllyAbility allyAbility = animal.GetAbility<AllyAbility>();
        allyAbility.ForceStart();
        if (Player.Instance != null) {
            allyAbility.SetAlly(Player.Instance);
        }
        health = GetAbility<Health>();
    }

    void CreateMark() {

    }

    protected override void Update() {
        base.Update();
        // Converts the world-space path direction into this object's local space, then packs its x
        // and z into the move ability's two-axis input, e.g. a local (0.5, 0, 1) becomes (0.5, 1,
        // 0).
        Vector3 moveDirection = transform.InverseTransformDirection(pathFindAbility.moveDirection);
        moveAbility.moveDirection = new Vector3(moveDirection.x, moveDirection.z);
        if (mustLookOnTarget && pathFindAbility.TargetReached && health.Value > 0) {
            transform.LookAt(pathFindAbility.target.position.XZ(transform.position));
        }
    }
    protected override void OnDestroy() {
        base.OnDestroy();
    }
    static void StartBehavior() {
        
    }
}
