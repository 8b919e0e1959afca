/*
 * Switches the animal between growth stages listed in riseizable. Each stage sets the mouth point,
 * model, animator, size, customization and whether children can be made, and the last stage is a
 * ghost form that blocks several abilities. Start caches the sibling abilities, loads the selected
 * stage and bought flags, and applies them through SetCustom. SetCustom saves the state and,
 * outside the menu, reports growth and advances the mission when the saved stage changed. A
 * GhostAlly is shown only at stage 0.
 */
using System;
using UnityEngine;

public class RiseAbillity : Ability
{



    public GameObject startModel;
    public int selected;
    public CustomizeAbillity customizeAbillity;
    private GrabAbility grabAbility;

    public Ability[] ghostDeactiveteAbility;

    /// <summary>
    /// Stage 0 is always treated as bought for the player, and the last index is the ghost stage.
    /// </summary>
    public Riseizable[] riseizable;
    private MakeChildAbility makeChildAbility;

    private EatAbility eatAbility;
    private DrinkAbility drinkAbility;

    /// <summary>
    /// Records whether ChectGhostPartner has shown the GhostAlly.
    /// </summary>
    public bool ghostActive;






    void Update()
    {

    }


    protected override void Start()
    {
        base.Start();
        customizeAbillity = GetAbility<CustomizeAbillity>();
        grabAbility = GetAbility<GrabAbility>();
        eatAbility = GetAbility<EatAbility>();
        drinkAbility = GetAbility<DrinkAbility>();
        makeChildAbility = GetAbility<MakeChildAbility>();


        ChectGhostPartner();


        if (animal == Player.Instance)
        {


            // The keys include the runtime type name. For this class the selection key is
            // "Riseizable_RiseAbillity_selected".
            selected = PlayerPrefs.GetInt("Riseizable_" + GetType() + "_selected");
            riseizable[0].bought = true;
            for (int i = 1; i < riseizable.Length; i++)
            {
                riseizable[i].bought = PlayerPrefs.GetInt("Riseizable_" + GetType() + "_" + i + "_bought") == 0 ? false : true;


            }

        }
        else
        {
            // Other animals read the same selection key, so they take the saved stage as well.
            selected = PlayerPrefs.GetInt("Riseizable_" + GetType() + "_selected");
        }


        SetCustom(selected);

    }




    public virtual void SetCustom(int set)
    {
        // The saved stage is read before this call saves, so a real change can be detected at the
        // end.
        int oldSelected = PlayerPrefs.GetInt("Riseizable_" + GetType() + "_selected");

        // An out-of-range index applies nothing, but SavePlayerPrefs still runs with the unchanged
        // selection.
        if (set < riseizable.Length)
        {
            selected = set;






            grabAbility.mouth = riseizable[selected].mouthPositionRise;



            if (grabAbility.foodInMouth != null)
            {
                grabAbility.Act();
            }








            if (riseizable[selected].changeModel)
            {

                // When the model is not instantiated, the prebuilt models are toggled. Otherwise
                // the stage model is copied at startModel's pose, parent and scale, the old model
                // is hidden and the copy becomes startModel, so each call adds a new instance.
                if (!riseizable[selected].changeByInstantiating)
                {

                    foreach (Riseizable rise in riseizable)
                    {
                        rise.model.SetActive(false);
                    }
                    riseizable[selected].model.SetActive(true);
                }
                else
                {
                    if (riseizable[selected].model == null)
                    {
                        Debug.Log("There is no model!");
                    }
                    else
                    {
                        GameObject modelInstantiate = Instantiate(riseizable[selected].model, startModel.transform.position, startModel.transform.rotation);
                        modelInstantiate.transform.parent = startModel.transform.parent;
                        modelInstantiate.transform.localScale = startModel.transform.localScale;
                        startModel.SetActive(false);
                        startModel = modelInstantiate;
                    }


                }


            }

            // The stage's model, or the copy made of it.
            GameObject model = riseizable[selected].changeModel && riseizable[selected].changeByInstantiating ? startModel : riseizable[selected].model;
            // The model's Animator is given to the player regardless of which animal runs this.
            Player.Instance.animator = model.GetComponentInChildren<Animator>();
            Player.Instance.GetSize();

            customizeAbillity.startModel = model;
            if (selected < this.riseizable.Length - 1)
            // if not ghost , beacuse when we set costumize take to much values
            {

                customizeAbillity.SetCustom(customizeAbillity.selected);

            }


            // Making children is blocked per stage through a deactivator owned by this ability.
            if (!riseizable[selected].canMakeChild)
            {
                makeChildAbility.AddDeactivator(this); // if eary version of animal cant make child


            }
            else
            {
                makeChildAbility.RemoveDeactivator(this);
            }

            if (selected == riseizable.Length - 1)
            {
                SetGhost(true);
            }
            else
            {
                SetGhost(false);
            }

            ChectGhostPartner();





        }
        SavePlayerPrefs();





        int newSelected = PlayerPrefs.GetInt("Riseizable_" + GetType() + "_selected");


        // Progress is counted only when the saved stage actually changed and the game is not in
        // the menu.
        if (oldSelected != newSelected)
        {

            if (!inMenu)
            {


                Mission.Progress(TaskType.Grow, 1);

                MissionManager.Instance.NextLevelMission();
            }
        }





    }




    public void Restart()
    {
        PlayerPrefs.SetInt("alliesCount", 0);
        PlayerPrefs.SetInt("childsCount", 0);
        PlayerPrefs.SetInt("grownChildsCount", 0);

        PlayerPrefs.SetInt("mission_alliesCount", 0);
        PlayerPrefs.SetInt("mission_childsCount", 0);
        PlayerPrefs.SetInt("mission_grownChildsCount", 0);
    }

    /// <summary>
    /// Buys and selects a stage that is not yet owned once payment succeeds. A stage that is
    /// already bought, or a failed payment, reapplies the current stage and returns false.
    /// </summary>
    public virtual bool BuyCustom(int index)
    {
        Riseizable riseizable = this.riseizable[index];
        if (!riseizable.bought)
        {
            if (LANRIDOR.GameManager.Instance.Buy(riseizable.price))
            {
                riseizable.bought = true;

                LANRIDORFlurry.Instance.pSetEventKeyVal("Buy Item", "Wolf rise" + index);

                selected = index;
                SetCustom(selected);
                return true;
            }
        }

        SetCustom(selected);
        return false;

    }


    /// <summary>
    /// Clears the bought flags from index 1 on and goes back to stage 0.
    /// </summary>
    public void ResetRise()
    {
        for (int i = 1; i < riseizable.Length; i++)
        {
            riseizable[i].bought = false;
            selected = 0;
            SetCustom(selected);
        }

        SavePlayerPrefs();

    }



    /// <summary>
    /// Ghost mode adds this ability as a deactivator to every listed ability and to grab, eat and
    /// drink, and leaving it removes those deactivators again.
    /// </summary>
    private void SetGhost(bool activrGhost)
    {
        for (int i = 0; i < ghostDeactiveteAbility.Length; i++)
        {
            if (activrGhost)
            {
                ghostDeactiveteAbility[i].AddDeactivator(this);


            }
            else
            {
                ghostDeactiveteAbility[i].RemoveDeactivator(this);


            }

        }

        if (activrGhost)
        {
            grabAbility.AddDeactivator(this);
            eatAbility.AddDeactivator(this);
            drinkAbility.AddDeactivator(this);
        }
        else
        {
            grabAbility.RemoveDeactivator(this);
            eatAbility.RemoveDeactivator(this);
            drinkAbility.RemoveDeactivator(this);
        }


    }

    /// <summary>
    /// At stage 0 the GhostAlly is enabled 1 to 1.5 units from the player on both x and z. At any
    /// other stage it is hidden.
    /// </summary>
    private void ChectGhostPartner()
    {
        if (!ghostActive && GhostAlly.Instance != null)
        {

            if (selected == 0)
            {

                GhostAlly.Instance.gameObject.SetActive(true);

                GhostAlly.Instance.gameObject.transform.position = Player.Instance.transform.position + new Vector3(UnityEngine.Random.Range(1f, 1.5f), 0f, UnityEngine.Random.Range(1f, 1.5f));
                ghostActive = true;



            }
        }
        else
        {
            if (selected != 0 && GhostAlly.Instance != null)
            {
                GhostAlly.Instance.gameObject.SetActive(false);
                ghostActive = false;

            }
        }
    }

    /// <summary>
    /// Only the player's ability saves. Bought flags are stored as 1 or 0 for index 1 and up.
    /// </summary>
    public void SavePlayerPrefs()
    {
        if (playerAbility)
        {

            PlayerPrefs.SetInt("Riseizable_" + GetType() + "_selected", selected);
            for (int i = 1; i < riseizable.Length; i++)
            {
                PlayerPrefs.SetInt("Riseizable_" + GetType() + "_" + i + "_bought", riseizable[i].bought == true ? 1 : 0);
            }




        }

    }
}
