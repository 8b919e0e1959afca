using UnityEngine;
using UnityEngine.UI;

namespace LANRIDOR {
    /// <summary>
    /// Scene-wide game state: the player's money (kept in PlayerPrefs), info messages, the lose
    /// panel and the container for map marks.
    /// </summary>
    public class GameManager : MonoBehaviour {
        private static GameManager instance;

        public Transform mapMarksContainer;
        public Text moneyText;
        public Text infoText;
        public GameObject losePanel;

        public static GameManager Instance {
            get {
                if (instance == null) {
                    instance = FindObjectOfType<GameManager>();
                }
                return instance;
            }
        }

        void Start() {
            // Adding nothing shows the saved money.
            AddMoney(0);
        }

        public void AddMoney(int amount) {
            int money = PlayerPrefs.GetInt("money") + amount;
            PlayerPrefs.SetInt("money", money);
            moneyText.text = money.ToString();
        }

        /// <summary>
        /// Pays the price and returns true only when the money covers it; otherwise nothing is
        /// spent.
        /// </summary>
        public bool Buy(int price) {
            if (PlayerPrefs.GetInt("money") < price) {
                return false;
            }
            AddMoney(-price);
            return true;
        }

        public void ShowInfo(string message) {
            infoText.text = message;
        }

        public void Lose() {
            losePanel.SetActive(true);
        }

        /// <summary>
        /// Reports the death as drowning; the lose panel itself comes from Health when the player
        /// dies.
        /// </summary>
        public void DieCauseOfWater() {
            LANRIDORFlurry.Instance.pSetEventStr("Drowned");
            ShowInfo("You drowned!");
        }
    }
}
