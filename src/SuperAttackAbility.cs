/*
 * Special attack that spends endurance for a heavy hit on nearby opponents. It is available only
 * while the normal AttackAbility is active. With enough endurance, Act plays the special animation
 * and damages animals of another side found in the trigger collider.
 */
using UnityEngine;

public class SuperAttackAbility : ActiveAbility
{
    public PlayerTriggerCollider triggerCollider;

    AttackAbility attackAbility;
    Endurance endurance;

    public float enduranceCost = 25;

    protected override void Start()
    {
        base.Start();

        attackAbility = GetAbility<AttackAbility>();
        endurance = GetAbility<Endurance>();
    }

    protected override void Update()
    {
        base.Update();

        if (attackAbility.active)
            AddActivator(this);
        else
            RemoveActivator(this);
    }

    public override void Act()
    {
        base.Act();

        if (endurance.Value >= enduranceCost)
        {
            endurance.Change(-enduranceCost);

            animal.animator.SetTrigger("specialAttack");

            foreach (var animalGO in triggerCollider.collidedObjects)
            {
                if (animalGO == null)
                    continue;

                var animal = animalGO.GetComponent<Animal>();
                if (animal != null && animal.side != this.animal.side)
                {
                    var health = animal.GetAbility<Health>();
                    if (health != null)
                    {
                        // Example: damage 10 at level 2 gives 10 × 2.5 + 2 × 0.5 = 26; for the
                        // player, only the first damaged enemy is hit and its health shown.
                        health.ApplyDamage(attackAbility.damage * 2.5f + level * .5f, true);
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
