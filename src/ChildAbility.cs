using UnityEngine;

/// <summary>
/// A young animal: stays at home and starves the whole brood unless fed in time. Growing up turns
/// this ability off for good, which is how other abilities tell a grown child from a young one.
/// </summary>
public class ChildAbility : PassiveAbility {
    public Transform home;
    public MakeChildAbility parent;
    public Animal parentFemale;
    public float childsBirthTime;

    [SerializeField]
    private float starvingTime = 120f;
    [SerializeField]
    private float grownScale = 1f;

    PathFindAbility pathFindAbility;

    protected override void Start() {
        base.Start();
        pathFindAbility = GetAbility<PathFindAbility>();
        childsBirthTime = Time.time;
    }

    public void ForceStart() {
        Start();
    }

    /// <summary>
    /// Shows the time left until starving on the parent's bar (MakeChildAbility.Fed resets
    /// childsBirthTime); when it runs out the whole brood dies.
    /// </summary>
    public override void Act() {
        base.Act();
        if (home != null) {
            pathFindAbility.target = home;
        }
        float left = childsBirthTime + starvingTime - Time.time;
        parent.childsTimerBar.FillAmount = left / starvingTime;
        if (left <= 0) {
            parent.AllDie();
        }
    }

    /// <summary>
    /// Sets the grown size (not a multiple, so growing twice is harmless), lifts the block on the
    /// parent's next birth and switches this ability off with itself as deactivator.
    /// </summary>
    public void GrowUp() {
        animal.transform.localScale = Vector3.one * grownScale;
        Instantiate(GamePrefabs.Instance.childGrowUpParticles, animal.transform.position, Quaternion.identity);
        parent.RemoveDeactivator(this);
        AddDeactivator(this);
    }
}
