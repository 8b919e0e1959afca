/*
 * Lets an ability level pick a trigger box size and center; Start stores the authored box in slot
 * 0, so level 0 restores it.
 */
using UnityEngine;

public class ResizablePlayerTriggerCollider : PlayerTriggerCollider {
    public Vector3[] sizes;
    public Vector3[] centers;
    private BoxCollider boxCollider;

    void Start() {
        boxCollider = GetComponent<BoxCollider>();
        sizes[0] = boxCollider.size;
        centers[0] = boxCollider.center;
    }

    public void ChangeSize(int lvl) {
        if (boxCollider != null) {
            boxCollider.size = sizes[lvl];
            boxCollider.center = centers[lvl];
        }
    }
}
