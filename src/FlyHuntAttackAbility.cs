/*
 * Lets the animal strike a huntable flying animal inside a resizable trigger. CheckItem accepts
 * animals that have a FlyHuntableEnemy ability and health above zero, makes the latest one the
 * target and lights it up. UncheckItem dims the animal and falls back to another activator. Act
 * spends enduranceCost, deals damage equal to the target's full max health and starts MoveToFly.
 * MoveToFly pulls the animal toward the target through Update for 0.3 seconds, then grabs the
 * target and unchecks it.
 */
using System.Collections;
using UnityEngine;

public class FlyHuntAttackAbility : ActiveAbility {
    private Endurance endurance;
    private AttackAbility attackAbility;
    private GrabAbility grabAbility;
    private bool isFlyingToTarget;
    private FlyLandToggle flyLandAbility;

    public ResizablePlayerTriggerCollider huntTrigger;
    public Animal targetedFly;
    public float enduranceCost = 5f;

    protected override void Start() {
        base.Start();
        grabAbility = this.GetAbility<GrabAbility>();
        flyLandAbility = this.GetAbility<FlyLandToggle>();
        attackAbility = this.GetAbility<AttackAbility>();
        endurance = this.GetAbility<Endurance>();
        huntTrigger.itemCheckers.Add(this);
    }

    public override void UpdateLevel() {
        base.UpdateLevel();
        // Trigger size follows the ability level.
        huntTrigger.ChangeSize(level);
    }

    public override void Act() {
        base.Act();
        if (targetedFly != null) {
            // With a cost of 5 and endurance of 4.9, nothing happens. At exactly 5 the strike goes
            // ahead and leaves 0.
            if (endurance.Value >= enduranceCost) {
                endurance.Value -= enduranceCost;
                StartCoroutine(MoveToFly());
                Health health = targetedFly.GetAbility<Health>();
                // Damage equals the target's full maximum health.
                health.ApplyDamage(health.maxValue, true);
                if (playerAbility) {
                    // Shown to the player as a fraction of max health.
                    attackAbility.ShowEnemyHealth(health.Value / health.maxValue);
                }
                // Removed from the activators but targetedFly is kept, so MoveToFly can still grab
                // it before it lets it go.
                RemoveActivator(targetedFly);
            }
        }
    }

    protected override void Update() {
        base.Update();

        if (isFlyingToTarget) {
            if (targetedFly != null) {
                // Each frame closes 10% of the remaining gap, so the approach speed depends on
                // frame rate.
                animal.transform.position = Vector3.Lerp(animal.transform.position, targetedFly.transform.position, 0.1f);
            } else {
                isFlyingToTarget = false;
            }
        }
    }

    private IEnumerator MoveToFly() {
        isFlyingToTarget = true;
        yield return new WaitForSeconds(0.3f);
        if (targetedFly != null) {
            grabAbility.GrabByForce(targetedFly.gameObject);
            // UncheckItem also dims the grabbed target and moves targeting on to the next
            // activator.
            UncheckItem(targetedFly.gameObject);
        }
        isFlyingToTarget = false;
    }
    public override bool CheckItem(GameObject item) {
        Animal animal = item.GetComponent<Animal>();
        if (animal != null) {
            FlyHuntableEnemy flyHunt = animal.GetAbility<FlyHuntableEnemy>();
            if (flyHunt != null) {
                if (animal.GetAbility<Health>().Value > 0) {
                    AddActivator(animal);
                    // Each new valid animal replaces the current target, so the most recent one to
                    // enter is the one struck.
                    targetedFly = animal;
                    ShineAbility shineAbillity = animal.GetAbility<ShineAbility>();
                    if (shineAbillity != null) {
                        shineAbillity.ShineOn();
                    }
                    return true;
                }
            }
        }
        return false;
    }

    public override void UncheckItem(GameObject item) {
        Animal animal = item.GetComponent<Animal>();
        if (animal != null) {
            RemoveActivator(animal);
            ShineAbility shineAbillity = animal.GetAbility<ShineAbility>();
            if (shineAbillity != null) {
                shineAbillity.ShineOff();
            }
            if (animal == targetedFly) {
                targetedFly = null;
                // Falls back to the first non-null remaining activator, and leaves the target null
                // when none is left.
                foreach (Animal prey in activators) {
                    if (prey != null) {
                        targetedFly = prey;
                        break;
                    }
                }
            }
        }
    }
}
