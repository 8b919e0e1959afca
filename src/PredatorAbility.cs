/*
 * Turns dead enemies inside the trigger into food for this animal. CheckItem tags an enemy that is
 * already dead as food and hands it to EatAbility. A living enemy is stored in itemsToCheck, and
 * Act polls that list until one of them reaches zero health, then hands it to EatAbility and
 * GrabAbility. UncheckItem drops the item from EatAbility and from the watch list.
 */
using System.Collections.Generic;
using UnityEngine;

public class PredatorAbility : PassiveAbility
{

    public PlayerTriggerCollider triggerCollider;
    public bool playerCanMoveAnimals;



    private EatAbility eatAbility;

    private GrabAbility grabAbility;



    private List<Health> itemsToCheck;



    protected override void Start()
    {
        base.Start();
        eatAbility = animal.GetAbility<EatAbility>();
        grabAbility = GetAbility<GrabAbility>();
        triggerCollider.itemCheckers.Add(this);

        itemsToCheck = new List<Health>();
    }

    public override void Act()
    {
        base.Act();


        // At most one entry is removed per Act. The break right after each Remove ends the foreach
        // before the changed list is enumerated again.
        foreach (Health health in itemsToCheck)
        {
            if (health != null)
            {
                if (health.Value == 0)
                {

                    Animal animal = health.animal;
                    animal.tag = "food";
                    // On this path GrabAbility is also given the body, while the direct path in
                    // CheckItem only feeds EatAbility.
                    eatAbility.food = Food.Check(animal.gameObject);
                    eatAbility.CheckItem(animal.gameObject);
                    if (grabAbility != null)
                    {
                        grabAbility.CheckItem(animal.gameObject);
                    }
                    // Handed over once: it is no longer watched.
                    itemsToCheck.Remove(health);
                    break;
                }
            }
            else
            {
                itemsToCheck.Remove(health);
                break;
            }
        }


    }

    public override bool CheckItem(GameObject item)
    {
        // Searches child objects too, including inactive ones.
        Animal animal = item.GetComponentInChildren<Animal>(true);
        if (animal != null)
        {
            if (animal.side != this.animal.side)
            {
                Health health = animal.GetAbility<Health>();
                if (health != null)
                {
                    if (health.Value == 0)
                    {
                        animal.tag = "food";
                        eatAbility.food = Food.Check(item);
                        eatAbility.CheckItem(item);


                        return true;
                    }
                    else
                    {
                        itemsToCheck.Add(health);
                    }

                }
            }
        }

        return false;
    }

    public override void UncheckItem(GameObject item)
    {
        base.UncheckItem(item);


        // If the item was EatAbility's activator, its current food is cleared.
        if (eatAbility.RemoveActivator(item))
        {

            eatAbility.food = null;
        }

        Animal animal = item.GetComponentInChildren<Animal>(true);
        if (animal != null)
        {
            if (animal.side != this.animal.side)
            {
                Health health = animal.GetAbility<Health>();
                if (health != null)
                {
                    itemsToCheck.Remove(health);


                }
            }
        }





    }


}
