/*
 * Lets the animal eat food that its trigger collider touches. CheckItem takes objects tagged food
 * or specialFood as activators and resolves their Food component. Act starts eating, and each
 * Update while eating passes eatSpeed scaled by frame time to Food.Eat and raises health, satiety
 * and poison by random per-second amounts. Ate ends the meal; money and mission progress are paid
 * only when this is the player's ability.
 */
using UnityEngine;

public class EatAbility : ActiveAbility
{
    public PlayerTriggerCollider trigger;

    public Food food;

    public bool isEating;

    Health health;

    PoisonStat poisonStat;

    Satiety satiety;

    public float eatSpeed = 10f;
    /// <summary>
    /// Money paid for finishing special food; ordinary food pays a fixed 20.
    /// </summary>
    public int specialFoodReward = 50;

    protected override void Start ()
    {
        base.Start ();

        health = this.GetAbility<Health> ();
        satiety = this.GetAbility<Satiety> ();
        poisonStat = this.GetAbility<PoisonStat> ();

        trigger.itemCheckers.Add (this);
    }

    public override void Act ()
    {
        if (food != null) {
            isEating = true;
            // Resets the bar to the food's current progress, so a meal that was interrupted
            // resumes from where it was.
            UIController.Instance.ResetProgressBar (buttonSprite, food.progress);  
        }
    }

    protected override void Update ()
    {
        base.Update ();

        if (food != null && isEating) {
            animal.animator.SetTrigger ("eating");
            food.Eat (this, eatSpeed * Time.deltaTime);

            // food is checked again after Eat before its progress is read or any stat changes.
            if (food != null) {
                UIController.Instance.ShowProgress (buttonSprite, food.progress, 1f, false);

                if (health != null) {
                    // Integer Random.Range excludes its upper bound, so this adds 10 to 14 per
                    // second; at 60 fps that is about 0.17 to 0.23 per frame.
                    health.Value += Random.Range (10, 15) * Time.deltaTime;
                }

                if (satiety != null) {
                    satiety.Value += Random.Range (10, 25) * Time.deltaTime;
                }

                if (poisonStat != null) {
                    poisonStat.Value += Random.Range (6, 9) * Time.deltaTime;
                }

            }

        }
    }

    public void Ate (float size)
    {
        if (playerAbility) {
            // food must still be set when Ate runs, because isSpecial is read before the reference
            // is cleared.
            if (food.isSpecial) {
                LANRIDOR.GameManager.Instance.AddMoney (specialFoodReward);
            } else {
                LANRIDOR.GameManager.Instance.AddMoney (20);
            }
            Mission.Progress (TaskType.Eat, 1);
        }
        isEating = false;
        food = null;
    }

    public override bool CheckItem (GameObject item)
    {
        bool ret = false;
        if (food == null) {
            isEating = false;
        }
        if (item.CompareTag ("food")) {
            AddActivator (item);
            food = Food.Check (item);
            ret = true;
        } else if (item.CompareTag ("specialFood")) {
            AddActivator (item);
            food = Food.Check (item);
            ret = true;
        }
        if (food == null) {
            isEating = false;
        }
        return ret;
    }

    public override void UncheckItem (GameObject item)
    {
        if (RemoveActivator (item)) {
            // food is cleared only when the object leaving is the one being eaten, so another food
            // going out of range does not stop the meal.
            if (food != null && food.gameObject == item) {
                isEating = false;
                food = null;
            }
            foreach (GameObject colGO in trigger.collidedObjects) {
                if (colGO != null) {
                    if (CheckItem (colGO)) {
                        break;   
                    }
                }
            }
        }

    }
}
