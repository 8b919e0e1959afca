/*
 * Moves a horizontal ScrollRect by a page of items per button press. Start counts the items,
 * either the content's children or those of its first child. Each step shifts the target by
 * itemsPerScroll / totalItems, clamped to 0 to 1, and a coroutine restarted on each press halves
 * the remaining distance every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ScrollViewHelper : MonoBehaviour {
    public ScrollRect scrollRect;
    public bool contentIsChild = true;
    public int totalItems;
    public int itemsPerScroll = 3;
    private float scrollTarget;
    Coroutine moveScrollCoroutine;

	void Start () {
        if(scrollRect == null) {
            scrollRect = GetComponent<ScrollRect>();
        }

        if (contentIsChild) {
            totalItems = scrollRect.content.GetChild(0).childCount;
        }
        else {
            totalItems = scrollRect.content.childCount;
        }

        scrollTarget = scrollRect.horizontalNormalizedPosition;
    }

    public void ScrollRight() {
        // For 3 of 12 items the step is 0.25; from 0 the position reads 0.125, 0.1875 and so on,
        // stopping after five frames within 0.01.
        scrollTarget += (float)itemsPerScroll / totalItems;
        if (scrollTarget > 1) {
            scrollTarget = 1;
        }
        MoveScroll();
    }

    public void ScrollLeft() {
        scrollTarget -= (float)itemsPerScroll / totalItems;
        if (scrollTarget < 0) {
            scrollTarget = 0;
        }
        MoveScroll();
    }

    void MoveScroll() {
        if (moveScrollCoroutine != null) {
            StopCoroutine(moveScrollCoroutine);
        }
        moveScrollCoroutine = StartCoroutine(MoveScrollCoroutine());
    }

    IEnumerator MoveScrollCoroutine() {
        float distance = Mathf.Infinity;

        while (scrollRect.horizontalNormalizedPosition != scrollTarget && distance > 0.01f) {
            scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition, scrollTarget, 0.5f);
            distance = Mathf.Abs(scrollTarget - scrollRect.horizontalNormalizedPosition);
            yield return 0;
        }
    }
}
