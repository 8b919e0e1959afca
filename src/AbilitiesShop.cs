/*
 * Shows and applies ability upgrades and one-time ability purchases for the skin selected in
 * SkinsShop. Progress is stored in PlayerPrefs under keys built from the ability's full type name
 * and the skin index. OnEnable reads the selected skin, loads levels and bought flags, and redraws
 * the screen. Upgrade raises a level only when LANRIDOR.GameManager.Instance.Buy accepts the price
 * for the current level, then saves and records an event. Update redraws the bars and buy buttons
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A one-time purchase. On load, unbought entries get the shop as a deactivator and bought ones lose it.
/// </summary>
[System.Serializable]
public class BuyableAbility
{
    public Ability ability;
    public GameObject container;

    public int price;
    /// <summary>
    /// Overwritten from PlayerPrefs on every load and saved as 1 or 0.
    /// </summary>
    public bool bought;

    public Text priceText;
}

public class AbilitiesShop : MonoBehaviour
{
    static AbilitiesShop instance;
    /// <summary>
    /// When set, stored levels are offsets above the skin's minValue and the screen caps upgrades
    /// at the skin's maxValue; otherwise the screen cap is the length of levelsPrices.
    /// </summary>
    public bool baseUpgrade;
    public bool perSkinAbilityUpgrade;

    /// <summary>
    /// The first access falls back to a scene search, so the getter works even before this
    /// component's own code has run.
    /// </summary>
    public static AbilitiesShop Instance
    {
        get
        {
            if (instance == null)
                instance = GameObject.FindObjectOfType<AbilitiesShop>();
            return instance;
        }
    }

    public BuyableAbility[] buyableAbilities;
    public UpgradableAbility[] upgradableAbilities;
    public StatAbility[] stats;

    SkinsShop.Skin skin;
    int selectedSkin;

    /// <summary>
    /// Replaces the serialized array with the child UpgradableAbility components and binds each to
    /// its player ability before LoadPlayerPrefs reads from them.
    /// </summary>
    void Awake()
    {
        upgradableAbilities = GetComponentsInChildren<UpgradableAbility>();
        foreach (var a in upgradableAbilities)
        {
            a.Awake();
        }
    }


    /// <summary>
    /// Needs SkinsShop in the scene; reloading on every enable picks up a skin change made while
    /// this screen was hidden.
    /// </summary>
    void OnEnable()
    {
        var shop = SkinsShop.Instance;
        selectedSkin = shop.selectedSkin;
        skin = shop.skins[selectedSkin];

        LoadPlayerPrefs();
        UpdateScreen();
    }

    public void Start()
    {
        OnEnable();

        LoadPlayerPrefs();
        UpdateScreen();
    }

    /// <summary>
    /// The key uses the field selectedSkin, giving for example Ability_&lt;full type name&gt;_skin2
    /// for skin 2; callers append _level or _bought.
    /// </summary>
    string AbilityName(Ability ability, int skin)
    {
        return "Ability_" + ability.GetType().FullName + "_skin" + selectedSkin;
    }

    void LoadPlayerPrefs()
    {
        // Example: with baseUpgrade set and minValue 3, a stored value of 2 loads as level 5.
        int skinLevel = baseUpgrade ? skin.minValue : 0;
        foreach (var ability in upgradableAbilities)
        {
            if (ability.ability == null)
                ability.Awake();

            // GetInt yields 0 for a missing key, so a skin with no saved data starts at skinLevel.
            var level = PlayerPrefs.GetInt(AbilityName(ability.ability, selectedSkin) + "_level");
            ability.ability.level = level + skinLevel;
            ability.ability.UpdateLevel();
        }

        foreach (var ability in buyableAbilities)
        {
            ability.bought = PlayerPrefs.GetInt(AbilityName(ability.ability, selectedSkin) + "_bought") != 0;
            if (ability.bought == false)
                ability.ability.AddDeactivator(this);
            else
                ability.ability.RemoveDeactivator(this);
        }
    }

    void SavePlayerPrefs()
    {
        int skinLevel = baseUpgrade ? skin.minValue : 0;
        foreach (var ability in upgradableAbilities)
        {
            // This is the inverse of the load offset: level 5 with minValue 3 is stored as 2.
            PlayerPrefs.SetInt(AbilityName(ability.ability, selectedSkin) + "_level", ability.ability.level - skinLevel);
        }

        foreach (var ability in buyableAbilities)
        {
            PlayerPrefs.SetInt(AbilityName(ability.ability, selectedSkin) + "_bought", ability.bought ? 1 : 0);
        }
    }

    public void Upgrade(int index)
    {
        var a = upgradableAbilities[index];
        var ability = a.ability;

        // This cap is always skin.maxValue, and levelsPrices[level] is the price from level to
        // level+1, so every level below the cap needs a price entry.
        if (ability.level < skin.maxValue)
        {
            int level = ability.level;
            if (LANRIDOR.GameManager.Instance.Buy(a.levelsPrices[level]))
            {
                ability.level++;
                ability.UpdateLevel();

                // Stat abilities are refilled to their new maximum after an upgrade.
                StatAbility stat = ability as StatAbility;
                if (stat != null)
                    stat.UpdateToMaxValue();

                SavePlayerPrefs();
                // A running total of upgrades across all abilities and skins.
                var abilitiesUpgradesCount = PlayerPrefs.GetInt("abilitiesUpgradesCount") + 1;

                GBNHZshow.Instance.Show("upgrade");

                PlayerPrefs.SetInt("abilitiesUpgradesCount", abilitiesUpgradesCount);
                if (baseUpgrade)
                {
                    LANRIDORFlurry.Instance.pSetEventKeyVal("Upgrade", a.abilityTypeName);
                }
                else
                {
                    LANRIDORFlurry.Instance.pSetEventKeyVal("Skill", a.abilityTypeName);
                }
            }
        }
        // Runs whether or not the purchase went through.
        UpdateScreen();
    }

    void Update()
    {
        UpdateScreen();
    }

    void UpdateScreen()
    {
        foreach (var upgradable in upgradableAbilities)
        {
            var ability = upgradable.ability;
            upgradable.bar.Fill = ability.level;

            // Example: with baseUpgrade off and three prices, level 3 hides the button and price
            // label, while level 1 shows levelsPrices[1].
            if (ability.level >= (baseUpgrade ? skin.maxValue : upgradable.levelsPrices.Length))
            {
                upgradable.buyButton.SetActive(false);
                upgradable.priceText.gameObject.SetActive(false);
            }
            else
            {
                upgradable.buyButton.SetActive(true);
                upgradable.priceText.gameObject.SetActive(true);

                upgradable.priceText.text = upgradable.levelsPrices[ability.level].ToString();
            }
        }
    }
}
