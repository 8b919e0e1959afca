/*
 * Unregisters its GameObject from the parent Ability's deactivators when the object is destroyed.
 */
using UnityEngine;

public class AbilityDelayedDeactivator : MonoBehaviour
{
    public Ability parent;

    void OnDestroy()
    {
        parent.RemoveDeactivator(gameObject);
    }
}
