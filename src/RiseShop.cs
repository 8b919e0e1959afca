/*
 * Runs the rise shop screen over the player's RiseAbillity. It shows the current stage and the
 * next, buys and applies the next stage on request, and offers a reset once the last stage is
 * reached. Start selects the stage the ability already has and fills the two cards. BuyRise moves
 * to selectedSkin + 1, and ResetSide returns to stage 0.
 */
using UnityEngine;
using UnityEngine.UI;
using LANRIDOR;

public class RiseShop : MonoBehaviour
{
    static RiseShop instance;

    public static RiseShop Instance
    {
        get
        {
            if (instance == null)
                instance = GameObject.FindObjectOfType<RiseShop>();
            return instance;
        }
    }

    public RiseShop.Rise[] skinsRise;
    public Text textButton;
    public GameObject ButtonWithText;
    public GameObject ResetButton;
    public GameObject ResetPanel;
    public RiseAbillity customize;
    public RiseShopItem templateSkin;
    public RiseShopItem[] skinsItems;
    public int selectedSkin;
   bool buyAllRise;

    public void Awake()
    {
        // The most recently awakened RiseShop becomes the singleton.
        if (instance != this)
        {
            instance = this;
        }
    }

    void Start()
    {
        textButton = ButtonWithText.gameObject.GetComponent<Text>();
        customize = Player.Instance.GetAbility<RiseAbillity>();
        SelectSkin(customize.selected);
        ApplyText();
    }

    void Update()
    {

    }
    public void BuyRise()
    {
        if(!buyAllRise)
        {
            // Moves one stage on; if the purchase fails, SelectSkin leaves selectedSkin unchanged.
            int now = selectedSkin + 1;
            SelectSkin(now);
            ApplyText();

        }
        else
        {
            ResetPanel.gameObject.SetActive(true);
        }
    }

   public void SelectSkin(int index)
    {
       
        if(customize.riseizable[index].bought)
        {
            //нажимаю баю
            selectedSkin = index;
            customize.SetCustom(selectedSkin);
        }
        else if(customize.BuyCustom(index))
        {
            //нажимаю зеленую
            selectedSkin = index;
            customize.SetCustom(selectedSkin);
            // The recursive call finds the stage bought and reapplies it through the first branch.
            SelectSkin(index);

        }
        
    }

    public void ApplyText()
    {
        // Shows the next stage's price, wrapping to stage 0; for example, with 4 stages and
        // selectedSkin 3, it shows stage 0's price.
        textButton.text = customize.riseizable[(selectedSkin+1)%customize.riseizable.Length].price.ToString();
        for (int i = 0; i < 2; i++)
        {
            // Card 0 gets the current stage and card 1 the next, so skinsItems needs two cards and
            // skinsRise needs an entry for each stage.
            int index = (selectedSkin + i) % customize.riseizable.Length;

            skinsItems[i].skin = skinsRise[index];
            Riseizable currentrise = customize.riseizable[index];
            skinsItems[i].riseizable = currentrise;
            skinsItems[i].Initialize();
        }
        // At the last stage the buy button is swapped for the reset button, and BuyRise then opens
        // the reset panel.
        if(selectedSkin+1 == customize.riseizable.Length)
        {
            AciveReset(true);
            buyAllRise = true;
        }
    }
    public void AciveReset(bool value)
    {
        ButtonWithText.gameObject.SetActive(!value);
        ResetButton.gameObject.SetActive(value);
    }
    public void ResetSide()
    {
        AciveReset(false);
        buyAllRise = false;
        selectedSkin = 0;
        ApplyText();
        ResetPanel.gameObject.SetActive(false);
        // The ability is reset after the cards have been redrawn for stage 0.
        customize.ResetRise();
    }
    [System.Serializable]
    public class Rise
    {
       public Sprite sprite;
        public string name;
        public string description;
    }
}
