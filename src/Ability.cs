/*
 * Base component for one ability of an animal. It turns its own GameObject on only while no object
 * is registered as a deactivator, and it turns it off again when the set stops being empty.
 * Subclasses extend the Unity lifecycle hooks, Act, UpdateLevel and the CheckItem/UncheckItem
 * pair. Being in loaded level 0 sets inMenu, which subclasses test to skip gameplay setup.
 */
using System.Collections.Generic;
using UnityEngine;

public class Ability : MonoBehaviour {
    public Animal animal;
    public bool active;

    [HideInInspector]
    public bool playerAbility = false;
    [HideInInspector]
    public bool inMenu = false;

    /// <summary>
    /// These are the objects that currently hold the ability off. Awake replaces any serialized
    /// contents with an empty list.
    /// </summary>
    public List<Object> deactivators;
    public int level = 0;

    protected virtual void Awake() {
        if (Application.loadedLevel == 0) {
            inMenu = true;
        }
        deactivators = new List<Object>();
    }
    protected virtual void Start() {
        if (animal == Player.Instance) {
            playerAbility = true;
        }
    }
    protected virtual void OnEnable() {
        if (Application.loadedLevel == 0) {
            inMenu = true;
        }
        if (inMenu) {
            return;
        }
    }
    protected virtual void OnDisable() {
        if (inMenu) {
            return;
        }
    }
    protected virtual void UpdateState() {
        active = deactivators.Count == 0;
        gameObject.SetActive(active);
    }

    /// <summary>
    /// Duplicates are ignored, so each object counts once. UpdateState runs only when the set
    /// actually grows.
    /// </summary>
    public void AddDeactivator(Object deactivator) {
        if (!deactivators.Contains(deactivator)) {
            deactivators.Add(deactivator);
            UpdateState();
        }
    }

    /// <summary>
    /// Removes one occurrence and re-evaluates state even when nothing was removed. Returns whether
    /// the object was present.
    /// </summary>
    public bool RemoveDeactivator(Object deactivator) {
        bool result = deactivators.Remove(deactivator);
        UpdateState();
        return result;
    }

    public virtual void Act() {
    }
    /// <summary>
    /// Forwards the lookup of a sibling ability to the owning animal, so animal must be assigned
    /// first.
    /// </summary>
    public T GetAbility<T>() where T: Ability {
        return animal.GetAbility<T>();
    }
    public virtual bool CheckItem(GameObject item) {
        return true;
    }
    public virtual void UncheckItem(GameObject item) { }
    public virtual void UpdateLevel() { }

    protected virtual void OnDestroy() { }
}
