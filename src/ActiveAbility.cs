/*
 * An ability that is active only when it has at least one activator and no deactivators.
 * UpdateState applies that rule, turns the GameObject on or off when disableAbilityItself is set,
 * and calls OnEnable/OnDisable directly so the player's UI button follows the state. Activators
 * can be any UnityEngine.Object, and Update drops those that have been destroyed. For the player's
 * ability outside the menu, Start finds a btnCd component under the button and shows it only while
 * the ability is active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ActiveAbility : Ability {

    [SerializeField]
    protected List<Object> activators;

    public Button button;
    public Sprite buttonSprite;
    public float coolDown = 0;
    public AudioClip actionSound;
    btnCd buttonCoolDown;

    public bool disableAbilityItself = true;
    public bool disableButtonOnDeactivate = true;

    protected override void Awake() {
        base.Awake();
        activators = new List<Object>();
    }

    protected override void Start() {
        base.Start();
        if (playerAbility && !inMenu) {
            // The includeInactive flag finds the cooldown component even while it is hidden.
            buttonCoolDown = button.GetComponentInChildren<btnCd>(true);
        }
        UpdateState();
    }
    /// <summary>
    /// Destroyed Unity objects compare equal to null, so these entries are pruned. The i-- keeps
    /// the index on the element that shifted into the removed slot, and state is refreshed after
    /// each removal.
    /// </summary>
    protected virtual void Update() {
        for (int i = 0; i < activators.Count; i++) {
            if (activators[i] == null) {
                activators.RemoveAt(i);
                UpdateState();
                i--;
            }
        }
    }
    public override void Act() {
        base.Act();
        if (animal.audioSource != null && actionSound != null) {
            animal.audioSource.PlayOneShot(actionSound);
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        if (animal == Player.Instance && !inMenu) {
            button.interactable = true;
            if (disableButtonOnDeactivate)
                button.gameObject.SetActive(true);
        }
    }

    protected override void OnDisable() {
        base.OnDisable();
        if (animal == Player.Instance && button != null) {
            button.interactable = false;
            if (disableButtonOnDeactivate)
                button.gameObject.SetActive(false);
        }
    }

    protected override void UpdateState() {
        // For example, one activator and no deactivators makes it active. Adding any deactivator,
        // or removing the last activator, makes it inactive.
        active = deactivators.Count == 0 && activators.Count > 0;
        if (disableAbilityItself) {
            gameObject.SetActive(active);
        }
        // The explicit calls update the button even when the GameObject's active state does not
        // change. When SetActive above does change it, Unity also invokes the handler, so it may
        // run twice.
        if (active) {
            OnEnable();
        } else {
            OnDisable();
        }

        if (buttonCoolDown != null) {
            buttonCoolDown.gameObject.SetActive(active);
        }
    }

    public void AddActivator(Object activator) {
        if (!activators.Contains(activator)) {
            activators.Add(activator);
            UpdateState();
        }
    }

    public int GetActivatorsCount() {
        return activators.Count;
    }

    /// <summary>
    /// Removes every occurrence and then refreshes state. Returns true if at least one copy was
    /// removed.
    /// </summary>
    public bool RemoveActivator(Object activator) {
        bool result = false;
        while (activators.Remove(activator)) {
            result = true;
        }
        UpdateState();
        return result;
    }

    /// <summary>
    /// Virtual so that subclasses can extend it. It empties the list and refreshes state once at
    /// the end.
    /// </summary>
    public virtual void ClearActivators() {
        while (activators.Count > 0) {
            activators.RemoveAt(0);
        }
        UpdateState();
    }
}
