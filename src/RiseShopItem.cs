/*
 * Displays one stage card of the rise shop. Initialize copies the assigned Rise's sprite, name and
 * description into the UI. The write-only Bought property shows either the price label or the
 * state label.
 */
using UnityEngine;
using UnityEngine.UI;
using LANRIDOR;

public class RiseShopItem : MonoBehaviour
{
    public Text priceText;
    public Text stateText;
    public Text skinName;
    public Text descriptionText;
    public Image skinImage;
    public Outline selectedOutline;

    public int price;


    public RiseShop.Rise skin;
    public Riseizable riseizable;
    public RiseShop shop;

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

    }
    public void Initialize()
    {
        skinImage.sprite = skin.sprite;
        skinName.text = skin.name;
        descriptionText.text = skin.description;
    }
}
