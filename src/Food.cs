using UnityEngine;

/// <summary>
/// Something that can be eaten or carried. progress runs from 0 to 1; bigger food takes longer.
/// </summary>
public class Food : MonoBehaviour {
    public float progress;
    public float size = 1;
    public bool isSpecial;
    public bool cantBeGrabed;

    /// <summary>
    /// Returns the item's Food. An item without one (a dead animal) gets one sized as its animal.
    /// Items tagged "specialFood" are marked special here, since spawned items get their tag after
    /// Awake.
    /// </summary>
    public static Food Check(GameObject item) {
        Food food = item.GetComponent<Food>();
        if (food == null) {
            food = item.AddComponent<Food>();
            food.size = item.GetComponentInChildren<Animal>(true).size;
        }
        if (item.CompareTag("specialFood")) {
            food.isSpecial = true;
        }
        return food;
    }

    /// <summary>
    /// Adds amount / size to progress; at 1 the eater is told and the food is destroyed.
    /// </summary>
    public void Eat(EatAbility eater, float amount) {
        progress += amount / size;
        if (progress >= 1) {
            progress = 1;
            eater.Ate(size);
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Carried food is made of triggers so it does not push the carrier; dropped food is solid
    /// again.
    /// </summary>
    public void SetTrigger(bool on) {
        foreach (Collider col in GetComponentsInChildren<Collider>()) {
            col.isTrigger = on;
        }
    }
}
