using UnityEngine;

/// <summary>
/// Melee attack on living animals of another side inside the trigger; they are its activators, so
/// the button shows while one is in reach.
/// </summary>
public class AttackAbility : ActiveAbility {
    public PlayerTriggerCollider triggerCollider;
    public float damage = 10;
    public StatBar enemyHealthBar;

    float nextAttackTime;

    protected override void Start() {
        base.Start();
        triggerCollider.itemCheckers.Add(this);
    }

    /// <summary>
    /// A target that died, by this attack or by any other means (the super attack, poison, an ally, water), stops
    /// being an activator.
    /// </summary>
    protected override void Update() {
        base.Update();
        foreach (Object target in activators.ToArray()) {
            if (target != null && ((GameObject)target).GetComponent<Animal>().GetAbility<Health>().Value <= 0) {
                RemoveActivator(target);
            }
        }
    }

    /// <summary>
    /// Bots call this every tick, so calls within coolDown of the last attack do nothing. Only the
    /// first living target is hit.
    /// </summary>
    public override void Act() {
        if (Time.time < nextAttackTime) {
            return;
        }
        nextAttackTime = Time.time + coolDown;
        base.Act();
        animal.animator.SetTrigger("attack");

        foreach (GameObject target in activators) {
            // Destroyed targets stay in the list until Update clears them.
            if (target == null) {
                continue;
            }
            Animal other = target.GetComponent<Animal>();
            Health health = other.GetAbility<Health>();
            // Sides are checked again here: an animal that came into reach before joining this side is not hit.
            if (other.side != animal.side && health.Value > 0) {
                health.ApplyDamage(damage, true);
                if (playerAbility) {
                    ShowEnemyHealth(health.Value / health.maxValue);
                }
                break;
            }
        }
    }

    public void ShowEnemyHealth(float fraction) {
        enemyHealthBar.gameObject.SetActive(true);
        enemyHealthBar.FillAmount = fraction;
    }

    public override bool CheckItem(GameObject item) {
        Animal other = item.GetComponent<Animal>();
        if (other != null && other.side != animal.side) {
            Health health = other.GetAbility<Health>();
            if (health != null && health.Value > 0) {
                AddActivator(item);
                return true;
            }
        }
        return false;
    }

    public override void UncheckItem(GameObject item) {
        RemoveActivator(item);
    }
}
