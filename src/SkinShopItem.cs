/*
 * Displays one skin card in the skins shop and passes clicks on to it. Start fills in the price,
 * name, description and preview texture. The card at index 0 always shows as bought, while the
 * others follow their Customizable's bought flag. Select passes the card's index to
 * SkinsShop.SelectSkin.
 */
using UnityEngine;
using UnityEngine.UI;
using LANRIDOR;

public class SkinShopItem : MonoBehaviour
{
    public Text priceText;
    public Text stateText;
    public Text skinName;
    public Text descriptionText;
    public RawImage skinImage;
    public Outline selectedOutline;

    public int price;
    public int index;

    public SkinsShop.Skin skin;
    public Customizable customizable;
    public SkinsShop shop;

    public bool Bought
    {
        set
        {
            priceText.gameObject.SetActive(!value);
            stateText.gameObject.SetActive(value);
        }
    }

    void Start()
    {
        Initialize();
    }

    void Initialize()
    {
        priceText.text = customizable.price.ToString();

        if (index == 0)
            Bought = true;
        else
            Bought = customizable.bought;

        skinImage.texture = skin.sprite;
        skinName.text = skin.name;
        descriptionText.text = skin.description;
    }

    public void Select()
    {
        shop.SelectSkin(index);
    }
}
