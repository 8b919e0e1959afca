/*
 * Lets an animal carry a Food object in its mouth, drop it, or use it to feed nearby children. The
 * trigger collider passes objects to CheckItem/UncheckItem. These choose a grab candidate in food,
 * register food objects as activators, and track nearby active children. Act alternates between
 * two actions. Grabbing parents the food under mouth, freezes its physics and blocks attack.
 * Releasing restores physics, unblocks attack and rescans the overlaps for a new candidate. For
 * the player, the button sprite switches between grab, release and feed.
 */
using UnityEngine;
using UnityEngine.UI;

public class GrabAbility : ActiveAbility {

    public PlayerTriggerCollider triggerCollider;
    public Transform mouth;
    public Image buttonImage;
    public Sprite grabSprite;
    public Sprite releaseSprite;
    public Sprite feedSprite;

    private EatAbility eatAbility;
    private AttackAbility attackAbility;
    private MakeChildAbility makeChildAbility;
    public Food foodInMouth;
    private Food food;
    /// <summary>
    /// This list is created only when MakeChildAbility exists. Every later use checks one of the
    /// two for null first.
    /// </summary>
    private System.Collections.Generic.List<ChildAbility> childs;

    protected override void Start() {
        base.Start();
        eatAbility = GetAbility<EatAbility>();
        attackAbility = GetAbility<AttackAbility>();
        triggerCollider.itemCheckers.Add(this);
        makeChildAbility = GetAbility<MakeChildAbility>();
        if (makeChildAbility != null) {
            childs = new System.Collections.Generic.List<ChildAbility>();
        }
    }
    public override void Act() {
        base.Act();
        if (foodInMouth == null) {
            if (food != null) {
                foodInMouth = food;
                // Attack is blocked while the mouth holds something. Update and UncheckItem lift
                // this once the mouth is empty.
                attackAbility.AddDeactivator(this);
                if(attackAbility.enemyHealthBar != null) {
                    attackAbility.enemyHealthBar.gameObject.SetActive(false);
                }
                foodInMouth.SetTrigger(true);
                // Local position and rotation are zeroed before and after reparenting, and the
                // second pair places the food exactly at the mouth.
                Rigidbody rb = foodInMouth.GetComponent<Rigidbody>();
                if (rb != null) {
                    rb.useGravity = false;
                    foodInMouth.transform.localPosition = Vector3.zero;
                    foodInMouth.transform.localRotation = Quaternion.identity;
                    // Freezing X, Y and rotation keeps the carried food from drifting or spinning
                    // while it is attached.
                    rb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
                }
                foodInMouth.transform.SetParent(mouth, true);
                foodInMouth.transform.localPosition = Vector3.zero;
                foodInMouth.transform.localRotation = Quaternion.identity;
                if (playerAbility) {
                    buttonImage.sprite = releaseSprite;
                }
            }
        } else {
            if (playerAbility) {
                buttonImage.sprite = grabSprite;
                if(makeChildAbility != null && childs.Count > 0) {
                    // When children are near, releasing counts as feeding. The food is first moved
                    // far below the scene, then MakeChildAbility.Fed runs.
                    foodInMouth.transform.position = Vector3.down * 9999;
                    makeChildAbility.Fed();
                }
            }
            Rigidbody rb = foodInMouth.GetComponent<Rigidbody>();
            if (rb != null) {
                rb.useGravity = true;
                rb.constraints = RigidbodyConstraints.None;
            }
            foodInMouth.SetTrigger(false);
            foodInMouth.transform.parent = null;
            attackAbility.RemoveDeactivator(foodInMouth);
            foodInMouth = null;
            // CheckItem ends with base.CheckItem, which returns true, so this loop stops after the
            // first non-null overlapping object.
            foreach (var item in triggerCollider.collidedObjects) {
                if (item != null && CheckItem(item)) {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Grabs the given object directly when the mouth is empty by making it the candidate and
    /// running Act. Objects without a Food component are ignored.
    /// </summary>
    public void GrabByForce(GameObject fly) {
        if (foodInMouth == null) {
            Food food = fly.GetComponent<Food>();
            if (food != null) {
            this.food = food;
            Act();
            }
        }
    }

    protected override void Update() {
        base.Update();
        // Every frame with an empty mouth removes this ability's own attack deactivator. Otherwise
        // the sprite shows feed when children are near and release when they are not.
        if (foodInMouth == null) {
            attackAbility.RemoveDeactivator(this);
        } else if (playerAbility && makeChildAbility != null && childs.Count > 0) {
                buttonImage.sprite = feedSprite;
            } else if (playerAbility) {
                buttonImage.sprite = releaseSprite;
        }
    }
    public override bool CheckItem(GameObject item) {
        if (item.CompareTag("food")) {
            // A new candidate is chosen only when none is held. Food larger than the animal, such
            // as size 3 against size 2, or food marked cantBeGrabed, is rejected and the candidate
            // is cleared. Accepted items become activators even when a candidate already exists.
            if (food == null) {
                this.food = Food.Check(item);
                if (food.size > animal.size) {
                    food = null;
                    return false;
                }
                Food foodTemp = item.GetComponent<Food>();
                if (foodTemp != null && foodTemp.cantBeGrabed) {
                    food = null;
                    return false;
                }
            }
            AddActivator(item);
        } else if (item.CompareTag("ally")) {
            Animal animal = item.GetComponent<Animal>();
            if (animal != null) {
                var childAbility = animal.GetAbility<ChildAbility>();
                // Only active children are tracked, each once, so the feed mode can tell whether
                // any are near.
                if (childAbility != null && childs != null && childAbility.gameObject.activeSelf && !childs.Contains(childAbility)) {
                    childs.Add(childAbility);
                }
            }
        }
        return base.CheckItem(item);
    }

    public override void UncheckItem(GameObject item) {
        if (item.CompareTag("ally")) {
            Animal animal = item.GetComponent<Animal>();
            if (animal != null) {
                var childAbility = animal.GetAbility<ChildAbility>();
                if (childAbility != null && childs != null) {
                    childs.Remove(childAbility);
                }
            }
        }
        // When any departing object was an activator and a candidate was held, the candidate is
        // dropped and the remaining overlaps are rescanned. The rescan stops at the first non-null
        // object.
        if (RemoveActivator(item)) {
            if (food == null) {
                return;
            }
            if (playerAbility) {
                buttonImage.sprite = grabSprite;
            }
            food = null;
            foreach (var collidedObject in triggerCollider.collidedObjects) {
                if (collidedObject != null && CheckItem(collidedObject)) {
                    break;
                }
            }
        }
        if(foodInMouth == null) {
            attackAbility.RemoveDeactivator(this);
        }
        base.UncheckItem(item);
    }
}
