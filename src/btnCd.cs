using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Cooldown display under an ability button: the button is not interactable while the seconds left
/// count down in timerText.
/// </summary>
public class btnCd : MonoBehaviour {
    public Text timerText;

    public void SetTimer(float seconds) {
        StartCoroutine(TimerCoroutine(seconds));
    }

    IEnumerator TimerCoroutine(float seconds) {
        Button button = GetComponentInParent<Button>();
        button.interactable = false;
        for (float left = seconds; left > 0; left -= Time.deltaTime) {
            timerText.text = Mathf.CeilToInt(left).ToString();
            yield return null;
        }
        timerText.text = "";
        button.interactable = true;
    }

    /// <summary>
    /// ActiveAbility switches this object off with the ability, which stops the count; the text is
    /// cleared so no stale number is left when the button returns.
    /// </summary>
    void OnDisable() {
        timerText.text = "";
    }
}
