/*
 * Applies one of several cosmetic variants to an animal and keeps the chosen index and the
 * purchase flags in PlayerPrefs. Start loads the saved index and bought flags, then calls
 * SetCustom, which swaps or replaces the model under startModel, recolours the renderers on its
 * direct children and finally saves. BuyCustom charges the variant's price through the game
 * manager and, on success, marks it bought and selects it. Every path through BuyCustom ends in
 * SetCustom, so each purchase attempt also writes prefs.
 */
using UnityEngine;

public class CustomizeAbillity : Ability
{
    /// <summary>
    /// Root of the current model. A variant that changes the model by instantiating replaces it
    /// with the new instance, and material variants recolour its direct children.
    /// </summary>
    public GameObject startModel;

    RiseAbillity riseAbillity;

    /// <summary>
    /// Index into customizable of the applied variant. It is saved under a key built from the
    /// runtime type name, so each subclass keeps its own save.
    /// </summary>
    public int selected;
    public Customizable[] customizable;

    protected override void Awake(){
    }

    protected override void Start()
    {
        base.Start();

        if (animal == Player.Instance) {
            selected = PlayerPrefs.GetInt("Customizable_" + GetType() + "_selected");

            // Variant 0 is always treated as owned and its flag is never stored, which is why the
            // load and save loops start at 1.
            customizable [0].bought = true;
            for (int i = 1; i < customizable.Length; i++) {
                // A missing key reads as 0, so a variant with no saved flag comes back as not
                // bought.
                customizable [i].bought = (PlayerPrefs.GetInt ("Customizable_" + GetType () + "_" + i + "_bought") != 0);
            }

        } else {
            selected = PlayerPrefs.GetInt("Customizable_" + GetType() + "_selected");
        }

        riseAbillity = this.GetAbility<RiseAbillity> ();
        SetCustom(selected);
    }

    public virtual void SetCustom(int set){
        riseAbillity = this.GetAbility<RiseAbillity> ();

        bool canChangeLook = true;
        if (riseAbillity != null) {
            // When the rise ability is on its last entry, the look is frozen and set is ignored,
            // but prefs are still saved below.
            if (riseAbillity.selected == riseAbillity.riseizable.Length - 1) {
                canChangeLook = false;
            }
        }
        if (canChangeLook) {
            // An index at or past the array length leaves the current look untouched.
            if (set < customizable.Length) {
                selected = set;
                if (customizable [selected].changeModel) {
                    if (!customizable [selected].changeByInstantiating) {
                        // Toggle mode hides every variant's model and then shows only the selected
                        // one.
                        foreach (Customizable c in customizable) {
                            c.model.SetActive (false);
                        }
                        customizable [selected].model.SetActive (true);
                    } else {
                        if (customizable [selected].model == null) {
                            Debug.Log ("There is no model!");
                        } else {
                            // The new instance takes the old model's position, rotation, parent
                            // and local scale before the old one is destroyed. startModel then
                            // points at it, so later material changes and swaps act on the new
                            // model.
                            GameObject instantiatedModel = GameObject.Instantiate (customizable [selected].model, startModel.transform.position, startModel.transform.rotation);
                            instantiatedModel.transform.parent = startModel.transform.parent;
                            instantiatedModel.transform.localScale = startModel.transform.localScale;

                            GameObject.Destroy (startModel);
                            startModel = instantiatedModel;
                        }
                    }
                }
                if (customizable [selected].changeMaterial) {
                    if (customizable [selected].material == null) {
                        Debug.Log ("There is no material!");
                    } else {
                        foreach (Transform child in startModel.transform) {
                            Renderer r = child.GetComponent <Renderer> ();
                            if (r != null) {
                                // Renderer.materials hands back a copy of the array, so the copy
                                // is edited and assigned back, with the same material put in every
                                // slot. Only direct children of startModel are visited.
                                Material[] materials = r.materials;
                                for (int j = 0; j < materials.Length; j++) {
                                    materials [j] = customizable [selected].material;
                                }
                                r.materials = materials;
                            }
                        }
                    }            
                }
            }
        }
        SavePlayerPrefs ();
    }

    public virtual bool BuyCustom(int index){
        Customizable cus = customizable[index];

        if (!cus.bought) {
            // Buy reports whether the purchase went through. On failure, or when the variant is
            // already owned, the current selection is re-applied and false is returned, so
            // "buying" an owned variant does not select it.
            if (LANRIDOR.GameManager.Instance.Buy (cus.price)) {
                cus.bought = true;
                LANRIDORFlurry.Instance.pSetEventKeyVal ("Buy Item", "Wolf" + index); // "Wolf3"
                selected = index;
                SetCustom (selected);
                return true;
            } else {
                SetCustom (selected);
                return false;
            }
        } else {
            SetCustom (selected);
            return false;
        }

    }

    void SavePlayerPrefs(){
        if (playerAbility) {
            PlayerPrefs.SetInt ("Customizable_" + GetType () + "_selected", selected);
            for (int i = 1; i < customizable.Length; i++) {
                PlayerPrefs.SetInt ("Customizable_" + GetType () + "_" + i + "_bought", (customizable [i].bought) ? 1 : 0);
            }
        }
    }
}
