/*
 * Keeps a duplicate-free list of objects inside this trigger and passes every enter and exit to
 * each ability in itemCheckers, including re-entries of objects already listed.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerTriggerCollider : MonoBehaviour {
    public List<GameObject> collidedObjects;

    public List<Ability> itemCheckers;

    void OnTriggerEnter(Collider col) {
        if(!collidedObjects.Contains(col.gameObject)) {
            collidedObjects.Add(col.gameObject);
        }
        for (int i = 0; i < itemCheckers.Count; i++) {
            itemCheckers[i].CheckItem(col.gameObject);
        }
    }

    void OnTriggerExit(Collider col) {
        collidedObjects.Remove(col.gameObject);
        for(int i=0; i<itemCheckers.Count; i++) {
            itemCheckers[i].UncheckItem(col.gameObject);
        }
    }
}
