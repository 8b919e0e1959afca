/*
 * Links a shop entry to one of the player's abilities by full type name, captured in the editor by
 * OnValidate and resolved by Awake to the first match. levelsPrices holds the price of upgrading
 * from each level.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradableAbility : MonoBehaviour
{
    public string abilityTypeName;
    public Ability ability;
    public GameObject buyButton;
    public int[] levelsPrices; // index - level
    public Bar bar;
    public Text priceText;

    void OnValidate()
    {
        if (ability != null)
            abilityTypeName = ability.GetType().FullName;
    }

    public void Awake()
    {
        foreach (var ability in Player.Instance.abilities)
        {
            string classTypeName = ability.GetType().FullName;
            if (string.Equals(classTypeName, abilityTypeName))
            {
                this.ability = ability;
                break;
            }
        }
    }
}
