/*
 * Lets the animal drink from objects tagged water that its trigger collider touches. The trigger
 * reports contacts through CheckItem and UncheckItem, which keep those objects as activators. Act
 * triggers the drink animation, tells the thirst stat to start adding and holds movement for the
 * animation length.
 */
using UnityEngine;

public class DrinkAbility : ActiveAbility {
    public PlayerTriggerCollider trigger;
    public Food water;
    public bool isDrinking;
    MoveAbility moveAbility;
    Health health;
    Thirst thirst;
    public float animationDuration = 0.5f;

    protected override void Start() {
        base.Start();
        moveAbility = this.GetAbility<MoveAbility>();
        health = this.GetAbility<Health>();
        thirst = this.GetAbility<Thirst>();
        trigger.itemCheckers.Add(this);
    }

    public override void Act() {
        isDrinking = true;
        animal.animator.SetTrigger("drink");
        thirst.ChangeAdd();
        // Each call adds to the existing delay, so repeated drinks stack the wait.
        moveAbility.delay += animationDuration;
    }

    protected override void Update() {
        base.Update();
    }

    public override bool CheckItem(GameObject item) {
        bool ret = false;
        if (water == null) {
            isDrinking = false;
        }
        if (item.CompareTag("water")) {
            AddActivator(item);
            ret = true;
        }
        if (water == null) {
            isDrinking = false;
        }
        return ret;
    }

    public override void UncheckItem(GameObject item) {
        if (RemoveActivator(item)) {
            if (water != null) {
                isDrinking = false;
                water = null;
            }
            // After losing an activator, the other collided objects are re-checked, stopping at
            // the first one that qualifies, so drinking stays available while water is still in
            // contact.
            foreach (GameObject colGO in trigger.collidedObjects) {
                if (colGO != null) {
                    if (CheckItem(colGO)) {
                        break;   
                    }
                }
            }

        }
    }

}
