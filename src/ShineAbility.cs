using UnityEngine;

/// <summary>
/// Highlights prey while a hunter targets it.
/// </summary>
public class ShineAbility : Ability {
    public GameObject shine;

    public void ShineOn() {
        shine.SetActive(true);
    }

    public void ShineOff() {
        shine.SetActive(false);
    }
}
