/*
 * Test screen that loads a cloud book and lists its characters sheet. Start shows a loading panel,
 * fetches the book with OnLoad as callback, and hides the panel when the ad system reports it has
 * loaded, whatever the result. UpdateData fetches again and Restart reloads the first scene in the
 * build.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TestAds : MonoBehaviour {
    [SerializeField]
    private GameObject loadingPanel;
    [SerializeField]
    private Text statusText;
    [SerializeField]
    private Text charText;

    [SerializeField]
    private string bookId;

    void Start() {
        loadingPanel.SetActive(true);
        LANRIDORCloud.FetchBook(bookId, OnLoad);
        GBNHZinit.AddOnLoadListener(OnAdsLoad);
    }

    /// <summary>
    /// Unregistering stops the ad system calling back into this component after it is destroyed.
    /// </summary>
    void OnDestroy() {
        GBNHZinit.RemoveOnLoadListener(OnAdsLoad);
    }

    void OnAdsLoad(bool ok) {
        loadingPanel.SetActive(false);
    }

    void OnLoad(string id, bool succsess) {
        if (succsess && id == bookId) {
            CharInfo[] chars = LANRIDORCloud.ReadSheet<CharInfo>(bookId, "characters");
            charText.text = string.Empty;
            for (int i = 0; i < chars.Length; i++) {
                charText.text += i + " - " + chars[i].name + " (" + chars[i].age + ") <color=red>" + chars[i].health + "</color>\n";
            }
        }
        else {
            charText.text = "Не удалось подключиться к облаку";
        }
    }

    public void UpdateData() {
        LANRIDORCloud.FetchBook(bookId, OnLoad);
    }

    public void Restart() {
        SceneManager.LoadScene(0);
    }

    [System.Serializable]
    public class CharInfo {
        public string name;
        public int age;
        public float health;
    }
}
