/*
 * Draws a bar whose width follows FillAmount, a fraction of the width captured from the bar, and
 * blinks a fader image while the fill is below 0.25. Setting FillAmount starts the blink coroutine
 * when needed. Update eases the width in unscaled time so it also moves while the game is paused,
 * and FillRaw sets the width at once.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class StatBar : MonoBehaviour {
    public Image bar;
    public Image fader;
    public Vector2 originSize;
    float fillAmount = 1;
    Coroutine faderCoroutine;

    public float FillAmount {
        get {
            return fillAmount;
        }
        set {
            fillAmount = value;
            CheckState();
        }
    }

    void Awake () {
        if ((originSize.x == 0) || (originSize.y == 0)) {
            originSize = bar.rectTransform.sizeDelta;
        }
    }

    void Update () {
        Vector2 targetSizeDelta = bar.rectTransform.sizeDelta;
        // With a factor of unscaledDeltaTime*8, at 60 fps about 13% of the remaining gap closes
        // each frame.
        targetSizeDelta.x = Mathf.Lerp(targetSizeDelta.x, fillAmount * originSize.x, Time.unscaledDeltaTime*8);
        bar.rectTransform.sizeDelta = targetSizeDelta;
    }

    public void FillRaw(float fillValue) {
        if ((originSize.x == 0) || (originSize.y == 0)) {
            originSize = bar.rectTransform.sizeDelta;
        }
        Vector2 sizeDelta = bar.rectTransform.sizeDelta;
        sizeDelta.x = fillValue * originSize.x;
        bar.rectTransform.sizeDelta = sizeDelta;
    }

    void CheckState() {
        // The coroutine handle stops a second blink from starting, and the active check is needed
        // because coroutines cannot start on an inactive object.
        if (fader != null && gameObject.activeInHierarchy && (fillAmount < 0.25f) && faderCoroutine==null) {
            faderCoroutine = StartCoroutine(FaderCoroutine(Color.white));
        }
    }

    IEnumerator FaderCoroutine(Color fadeColor) {
        Color color = fadeColor;
        color.a = 0f;

        while (fillAmount < 0.25f) {

            while (fillAmount < 0.25f && color.a > 0) {
                color.a -= Time.deltaTime * 8;
                fader.color = color;
                yield return 0;
            }

            while (fillAmount < 0.25f && color.a < 1) {
                color.a += Time.deltaTime * 8;
                fader.color = color;
                yield return 0;
            }

            color.a = 1;
            fader.color = color;
        }

        color.a = 1f;
        fader.color = color;
        faderCoroutine = null;
    }

    void OnEnable() {
        faderCoroutine = null;
        if (fader != null) {
            fader.color = Color.white;
        }
    }
}
