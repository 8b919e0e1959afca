/*
 * Animal driven by its path finder: each Update turns the path direction into local movement input
 * for MoveAbility and can face a reached target. Start caches abilities, joins BotManager's list
 * and creates a map mark, and OnDestroy leaves the list again.
 */
using UnityEngine;

public class Bot : Animal
{
    public MoveAbility moveAbility;
    public PathFindAbility pathFindAbility;
    public bool mustLookOnTarget;

    protected Health health;

    protected virtual void Start()
    {
        moveAbility = GetAbility<MoveAbility>();
        pathFindAbility = GetAbility<PathFindAbility>();

        if (BotManager.Instance != null)
        {
            BotManager.Instance.bots.Add(this);
        }

        CreateMark();

        health = GetAbility<Health>();
    }

    protected void CreateMark()
    {
        AllyAbility allyAbility = GetAbility<AllyAbility>();
        // Allies get a green mark when they have ChildAbility and a yellow one otherwise, bosses
        // get red, and other bots get none.
        if (allyAbility)
        {
            GameObject markPref = GamePrefabs.Instance.mapMark;
            mapMark = Instantiate(markPref, transform.position, markPref.transform.rotation);
            mapMark.transform.parent = LANRIDOR.GameManager.Instance.mapMarksContainer;

            Renderer rend = mapMark.GetComponentInChildren<Renderer>();
            // Renderer.material gives this renderer its own material instance, so recolouring
            // leaves the prefab's material unchanged.
            Material mat = rend.material;

            ChildAbility childAbility = GetAbility<ChildAbility>();
            if (childAbility)
            {
                mat.color = Color.green;
            }
            else
            {
                mat.color = Color.yellow;
            }
        }
        else
        {
            BossAbility bossAbility = GetAbility<BossAbility>();
            if (bossAbility)
            {
                GameObject markPref = GamePrefabs.Instance.mapMark;
                mapMark = Instantiate(markPref, transform.position, markPref.transform.rotation);
                mapMark.transform.parent = LANRIDOR.GameManager.Instance.mapMarksContainer;

                Renderer rend = mapMark.GetComponentInChildren<Renderer>();
                Material mat = rend.material;
                mat.color = Color.red;
            }
        }
    }

    protected override void Update()
    {
        base.Update();

        // Local x and z become moveDirection x and y, so a path direction along the bot's forward
        // gives (0, 1, 0).
        Vector3 movementDirection = transform.InverseTransformDirection(pathFindAbility.moveDirection);
        moveAbility.moveDirection = new Vector3(movementDirection.x, movementDirection.z);

        // Facing the target needs mustLookOnTarget, a reached target and health above 0.
        if (mustLookOnTarget && pathFindAbility.TargetReached && health.Value > 0)
        {
            transform.LookAt(pathFindAbility.target.position.XZ(transform.position));
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (BotManager.Instance != null && BotManager.Instance.bots != null)
        {
            BotManager.Instance.bots.Remove(this);
        }
    }
}
