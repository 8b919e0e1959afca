using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/// <summary>
/// Screen overlays: the damage flash, a full-screen fade and the progress panel (icon and bar).
/// Fades and the progress timer run in real time, so they keep going while the game is paused.
/// </summary>
public class UIController : MonoBehaviour {
    private static UIController instance;

    public Image damageFader;
    public Image fader;
    public GameObject progressPanel;
    public Image progressIcon;
    public StatBar progressBar;
    [SerializeField]
    private float progressHideDelay = 0.5f;

    Coroutine fadeCoroutine;
    Coroutine progressCoroutine;
    float progressHideTime;
    bool progressUnscaled;

    public static UIController Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<UIController>();
            }
            return instance;
        }
    }

    void Update() {
        // The panel hides once nothing has shown progress for progressHideDelay seconds, so a meal
        // that ends or is left needs no explicit hide.
        if (progressPanel.activeSelf && Now(progressUnscaled) > progressHideTime) {
            progressPanel.SetActive(false);
        }
    }

    /// <summary>
    /// Fades the full-screen image from its current colour to color over the given real seconds.
    /// A new fade replaces a running one.
    /// </summary>
    public void FadeTo(Color color, float seconds) {
        if (fadeCoroutine != null) {
            StopCoroutine(fadeCoroutine);
        }
        fadeCoroutine = StartCoroutine(FadeCoroutine(color, seconds));
    }

    IEnumerator FadeCoroutine(Color color, float seconds) {
        Color from = fader.color;
        float start = Time.realtimeSinceStartup;
        while (start + seconds > Time.realtimeSinceStartup) {
            fader.color = Color.Lerp(from, color, (Time.realtimeSinceStartup - start) / seconds);
            yield return null;
        }
        fader.color = color;
    }

    /// <summary>
    /// Runs the bar from one value to the other (fractions of 1) over the given seconds, in real
    /// time when unscaled is set.
    /// </summary>
    public void ShowProgressBar(Sprite icon, float from, float to, float seconds, bool unscaled) {
        if (progressCoroutine != null) {
            StopCoroutine(progressCoroutine);
        }
        progressCoroutine = StartCoroutine(ProgressBarCoroutine(icon, from, to, seconds, unscaled));
    }

    IEnumerator ProgressBarCoroutine(Sprite icon, float from, float to, float seconds, bool unscaled) {
        ResetProgressBar(icon, from);
        float start = Now(unscaled);
        while (start + seconds > Now(unscaled)) {
            ShowProgress(icon, Mathf.Lerp(from, to, (Now(unscaled) - start) / seconds), 1f, unscaled);
            yield return null;
        }
        ShowProgress(icon, to, 1f, unscaled);
    }

    /// <summary>
    /// Shows the bar at value at once, without easing from its previous width.
    /// </summary>
    public void ResetProgressBar(Sprite icon, float value) {
        ShowProgress(icon, value, 1f, false);
        progressBar.FillRaw(value);
    }

    /// <summary>
    /// Shows the panel at value out of max; unscaled picks the clock that times its hiding.
    /// </summary>
    public void ShowProgress(Sprite icon, float value, float max, bool unscaled) {
        progressPanel.SetActive(true);
        progressIcon.sprite = icon;
        progressBar.FillAmount = value / max;
        progressUnscaled = unscaled;
        progressHideTime = Now(unscaled) + progressHideDelay;
    }

    float Now(bool unscaled) {
        return unscaled ? Time.realtimeSinceStartup : Time.time;
    }
}
