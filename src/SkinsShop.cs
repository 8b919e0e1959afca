/*
 * Builds and runs the skin selection screen for the player's CustomizeAbillity. Awake clones the
 * template card once for each customizable skin, then selects the skin the ability already uses.
 * SelectSkin either switches to an owned skin or tries to buy it, then updates every preview image
 * and relabels the cards.
 */
using UnityEngine;
using UnityEngine.UI;
using LANRIDOR;

public class SkinsShop : MonoBehaviour
{
    static SkinsShop instance;
    public static SkinsShop Instance
    {
        get
        {
            if (instance == null)
                instance = GameObject.FindObjectOfType<SkinsShop>();
            return instance;
        }
    }

    public Skin[] skins;
    [System.Serializable]
    public class Skin
    {
        public RenderTexture sprite;
        public string name;
        [Multiline]
        public string description;
        /// <summary>
        /// AbilitiesShop uses minValue as the base level when baseUpgrade is set, and uses maxValue
        /// to cap upgrades.
        /// </summary>
        public int minValue;
        public int maxValue;
    }

    public CustomizeAbillity customize;
    public SkinShopItem templateSkin;
    SkinShopItem[] skinsItems;
    public int selectedSkin;
    public RawImage [] pushSelectedSkinImages;


    public void Awake()
    {
        if (instance != this)
        {
            instance = this;
        }

        // Needs Player.Instance to have a CustomizeAbillity, and skins must have at least as many
        // entries as customize.customizable.
        customize = Player.Instance.GetAbility<CustomizeAbillity>();

        Transform parent = templateSkin.transform.parent;

        templateSkin.skin = skins[0];
        templateSkin.price = customize.customizable[0].price;

        // The template itself becomes card 0; the clones for indexes 1 onward share its parent and
        // scale and receive their skin, Customizable and index.
        if (skinsItems == null)
        {
            skinsItems = new SkinShopItem[customize.customizable.Length];
            skinsItems[0] = templateSkin;
            for (int i = 1; i < customize.customizable.Length; i++)
            {
                var c = customize.customizable[i];
                skinsItems[i] = Instantiate(templateSkin);
                skinsItems[i].transform.SetParent(parent, false);
                skinsItems[i].transform.localScale = templateSkin.transform.localScale;
                skinsItems[i].skin = skins[i];
                skinsItems[i].customizable = c;
                skinsItems[i].index = i;
            }
        }
        // Called directly so a skin is selected during Awake; Unity also calls Start before the
        // first frame.
        Start();
    }

    void Start()
    {
        SelectSkin(customize.selected);
    }

    void Update()
    {

    }

    public void SelectSkin(int index)
    {

        // A failed BuyCustom leaves selectedSkin as it was, so the labels below still mark the
        // previous skin.
        if (customize.customizable[index].bought)
        {
            //нажимаю баю
            selectedSkin = index;
            customize.SetCustom(selectedSkin);
            foreach (var item in  pushSelectedSkinImages)
            {
                item.texture = skins[selectedSkin].sprite;
            }
        }
        else if (customize.BuyCustom(index))
        {
            //нажимаю зеленую
            skinsItems[index].Bought = true;
            skinsItems[index].priceText.gameObject.SetActive(false);

            selectedSkin = index;
            customize.SetCustom(selectedSkin);
            foreach (var item in pushSelectedSkinImages)
            {
                item.texture = skins[selectedSkin].sprite;
            }

			// The recursive call now takes the owned branch, reapplying the skin and the preview
			// images.
			SelectSkin(index);
            LANRIDORFlurry.Instance.pSetEventKeyVal("Buy Item", "Skin " + skins[index].name);
        }

        // Clears every label, then marks the selected card.
        foreach (var c in skinsItems)
        {
            c.stateText.text = "Select";
        }

        skinsItems[selectedSkin].stateText.text = "Selected";
    }
}
