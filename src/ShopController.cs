/*
 * Shows one shop tab panel at a time and initialises the child shops. Start finds the shops with
 * inactive children included and calls the skins shop's Awake and each abilities shop's Start by
 * hand, so shops on hidden tabs are set up. Enabling the object always reopens tab 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopController : MonoBehaviour {
    public Tab[] tabs;
    public AbilitiesShop[] abilitiesShops;
    public SkinsShop skinsShop;
    public int selectedTab;
    public Sprite activeTabSprite;
    public Sprite inactiveTabSprite;

    void Awake() {
     
    }

    public void Start () {
        abilitiesShops = GetComponentsInChildren<AbilitiesShop>(true);
       skinsShop = GetComponentInChildren<SkinsShop>(true);
       skinsShop.Awake();


        foreach (var item in abilitiesShops)
        {
            item.Start();
        }
    }

    void OnEnable() {
        SelectTab(0);
    }

    public void SelectTab(int index) {
        foreach (var tab in tabs) {
            tab.panel.SetActive(false);
            tab.button.sprite = inactiveTabSprite;
        }
        tabs[index].panel.SetActive(true);
        tabs[index].button.sprite = activeTabSprite;
    }

    [System.Serializable]
    public class Tab {
        public GameObject panel;
        public Image button;
    }
}
