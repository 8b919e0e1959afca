/*
 * Special attack that spends endurance and poison to apply damage over time to enemies inside the
 * trigger. CheckItem registers living enemies as activators, and UncheckItem removes them. Update
 * adds or removes this ability as its own deactivator, so it is usable only while the attack
 * ability is active, poison covers its cost and an enemy is present. Act takes the costs and
 * poisons the targets.
 */
using UnityEngine;

public class PoisonAttackAbility : ActiveAbility
{
    [SerializeField]
    private PlayerTriggerCollider triggerCollider;
    [SerializeField]
    private float poisonDuration = 5f;
    [SerializeField]
    private float poisonTicks = 1f;
    [SerializeField]
    private float[] poisonDmgLevels;
    [SerializeField]
    private float enduranceCost = 10f;
    [SerializeField]
    private float poisonCost = 25f;

    private AttackAbility attackAbility;
    private Endurance endurance;
    private PoisonStat poisonStat;



    protected override void Start()
    {
        base.Start();
        UpdateState();
        triggerCollider.itemCheckers.Add(this);
        attackAbility = GetAbility<AttackAbility>();
        endurance = GetAbility<Endurance>();
        poisonStat = GetAbility<PoisonStat>();
    }

    protected override void Update()
    {
        base.Update();
        // Re-evaluated every frame. Endurance is not checked here, so Act checks it.
        if (attackAbility.active && poisonStat.Value >= poisonCost && GetActivatorsCount() > 0)
        {
            RemoveDeactivator(this);
        }
        else
        {
            AddDeactivator(this);
        }
    }

    public override void Act()
    {
        base.Act();

        if (endurance.Value >= enduranceCost && poisonStat.Value >= poisonCost)
        {
            endurance.Value -= enduranceCost;
            poisonStat.Value -= poisonCost;
            animal.animator.SetTrigger("specialAttack");

            foreach (GameObject enemy in triggerCollider.collidedObjects)
            {
                if (enemy == null)
                {
                    continue;
                }
                Animal otherAnimal = enemy.GetComponent<Animal>();

                if (otherAnimal != null)
                {
                    if (otherAnimal.side != animal.side)
                    {
                        Health health = otherAnimal.GetAbility<Health>();
                        if (health != null)
                        {

                            // The damage per level is indexed by level, so poisonDmgLevels needs
                            // one entry for each level.
                            health.PoisonDamage(poisonDuration, poisonTicks, poisonDmgLevels[level]);
                            // For the player the loop stops after the first poisoned enemy and
                            // shows that enemy's health fraction. Other animals poison every enemy
                            // in range.
                            if (playerAbility)
                            {
                                attackAbility.ShowEnemyHealth(health.Value / health.maxValue);
                                break;
                            }
                        }
                    }
                }
            }
        }

    }


    public override bool CheckItem(GameObject item)
    {
        Animal otherAnimal = item.GetComponent<Animal>();
        if (otherAnimal != null)
        {
            if (otherAnimal.side != animal.side)
            {
                Health health = otherAnimal.GetAbility<Health>();
                if (health != null)
                {
                    // Dead enemies are never registered as targets.
                    if (health.Value > 0f)
                    {
                        AddActivator(item);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    public override void UncheckItem(GameObject item)
    {
        RemoveActivator(item);
    }


}
