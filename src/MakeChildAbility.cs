/*
 * Handles breeding for the player: a female ally brought to a Home trigger produces children,
 * feeding them grows one into an adult, and the counts are kept in PlayerPrefs under mission or
 * free-play keys. CheckItem registers the Home object as an activator when an active ally without
 * a ChildAbility is present. Act then picks such an ally, moves both animals to the home and runs
 * MakeChildCoroutine, which spawns children through MakeChild and drops the female from the ally
 * list. Fed counts feedings and calls AllGrowUp once enough are reached, while AllDie destroys the
 * children and their mother. Start rebuilds the saved children and grown children, and StartGrowUp
 * matures them at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MakeChildAbility : ActiveAbility
{

    /// <summary>
    /// Start adds this ability to the collider's item checkers, so CheckItem and UncheckItem
    /// receive Home objects through it.
    /// </summary>
    public PlayerTriggerCollider triggerCollider;
    /// <summary>
    /// Turned on only while MakeChildCoroutine runs the birth scene.
    /// </summary>
    public GameObject effectCamera;
    /// <summary>
    /// Shown after a birth and hidden again by AllGrowUp, StartGrowUp or AllDie.
    /// </summary>
    public StatBar childsTimerBar;

    private GetAllysAbility getAllysAbility;
    private MoveAbility moveAbility;
    private Transform home;
    /// <summary>
    /// Children that have not grown yet. MakeChild appends to it, and AllGrowUp, StartGrowUp and
    /// AllDie clear it.
    /// </summary>
    private List<ChildAbility> childs;
    /// <summary>
    /// One entry per grown child. AddGrownChild and RemoveGrownChild write these positions to the
    /// numbered grownChild keys.
    /// </summary>
    private List<GrownChild> grownChilds;
    /// <summary>
    /// Feedings since the last grow-up. It goes back to 0 when it reaches
    /// FeedCountNedeedForGrownUP.
    /// </summary>
    private int feedTimes = 0;

    /// <summary>
    /// Kept in step with the childsCount or mission_childsCount pref. Start reads it to decide how
    /// many children to rebuild.
    /// </summary>
    public int childsCount = 0;
    public int childsPerBirth = 1;

    /// <summary>
    /// With the default of 4, Fed calls one to three only reset the children's timers and the
    /// fourth call grows them.
    /// </summary>
    [SerializeField]
    private int FeedCountNedeedForGrownUP = 4;


    private AllyAbility rememberedFemale;




    protected override void Start()
    {
        base.Start();
        // In scene index 0 the method returns before the lists exist and before it registers with
        // the trigger collider, so the ability does nothing there.
        if (Application.loadedLevel == 0)
        {
            return;
        }

        // Both lists must exist before the restore loop, because MakeChild appends to childs.
        childs = new List<ChildAbility>();
        grownChilds = new List<GrownChild>();




        triggerCollider.itemCheckers.Add(this);

        getAllysAbility = GetAbility<GetAllysAbility>();
        moveAbility = GetAbility<MoveAbility>();

        // Mission mode uses the "mission_" keys. The same choice is made wherever this file saves
        // counts.
        if (MissionManager.Instance.missionMode)
        {
            childsCount = PlayerPrefs.GetInt("mission_childsCount");
        }
        else
        {
            childsCount = PlayerPrefs.GetInt("childsCount");
        }

        // Rebuilds the saved unborn children. home is still null at this point, so MakeChild
        // spawns each one above this animal at a random height of 0.1 to 2, and RandomizeXZ
        // spreads them sideways.
        for (int i = 0; i < childsCount; i++)
        {
            ChildAbility child = MakeChild(null);

            child.animal.transform.position = child.animal.transform.position.RandomizeXZ(1f);

        }

        foreach (ChildAbility child in childs)
        {
            child.ForceStart();
        }


        // Grown children are also created through MakeChild, so they are added to childs after the
        // unborn ones.
        LoadGrownsChilds();

        // Any child found here, unborn or grown, is matured at once by StartGrowUp. Restored
        // children therefore never wait for feeding.
        if (childs.Count > 0)
        {
            StartGrowUp();
        }



    }

    public override void Act()
    {
        base.Act();







        // The first activator is the Home object registered by CheckItem, and it becomes the spawn
        // point for the children.
        home = (activators[0] as GameObject).transform;
        // An eligible female is an ally whose GameObject is active and that has no ChildAbility,
        // the same test CheckItem applies.
        AllyAbility female = getAllysAbility.allies.FindAll(ally => ally.gameObject.activeSelf && ally.GetAbility<ChildAbility>() == null).RandomItem();




        // Without a female or a home the birth scene is not started and the activators are
        // dropped.
        if (female == null || home == null)
        {
            ClearActivators();
            return;
        }




        // The player is placed two units to the right of the female, which gives the coroutine's
        // LookAt a direction to face.
        female.animal.transform.position = home.position;

        animal.transform.position = home.position + Vector3.right * 2f;

        if (Player.Instance.GetAbility<FlyLandToggle>() != null)
        {
            Player.Instance.GetAbility<FlyLandToggle>().FlyOff();
        }
        // This self-activation stays until the final loop of the coroutine removes every
        // activator.
        AddActivator(this);
        StartCoroutine(MakeChildCoroutine(female));
    }

    /// <summary>
    /// Every path returns false. The method's only effects are registering the Home object as an
    /// activator and counting mission progress.
    /// </summary>
    public override bool CheckItem(GameObject item)
    {

        if (item.CompareTag("Home") && getAllysAbility.allies.Count > 0)
        {
            bool femaleIsPresent = false;

            foreach (AllyAbility ally in getAllysAbility.allies)
            {
                AllyAbility allyAbility = ally.GetAbility<AllyAbility>();
                ChildAbility child = ally.GetAbility<ChildAbility>();
                if (allyAbility == null || !allyAbility.gameObject.activeSelf || child != null)
                {

                    continue;
                }
                femaleIsPresent = true;
                break;
            }


            // Progress is counted on every Home entry that has an eligible ally, so entering again
            // counts again.
            if (femaleIsPresent)
            {
                Mission.Progress(TaskType.MoveFemaleToHome, 1);


                AddActivator(item);



            }

        }
        return false;
    }

    /// <summary>
    /// Zeroes the ally, child and grown-child counts for both modes. The same code appears in
    /// RiseAbillity.Restart.
    /// </summary>
    public void Restart()
    {
        PlayerPrefs.SetInt("alliesCount", 0);
        PlayerPrefs.SetInt("childsCount", 0);
        PlayerPrefs.SetInt("grownChildsCount", 0);

        PlayerPrefs.SetInt("mission_alliesCount", 0);
        PlayerPrefs.SetInt("mission_childsCount", 0);
        PlayerPrefs.SetInt("mission_grownChildsCount", 0);
    }

    public override void UncheckItem(GameObject item)
    {
        base.UncheckItem(item);
        if (item.CompareTag("Home"))
        {
            RemoveActivator(item);
        }
    }

    IEnumerator MakeChildCoroutine(AllyAbility female)
    {
        animal.transform.LookAt(female.transform.position.XZ(animal.transform.position));
        // Player movement is blocked for the whole scene and released near the end with
        // RemoveDeactivator(this).
        moveAbility.AddDeactivator(this);

        button.gameObject.SetActive(false);

        // The female walks toward the player during the scene, and she is sent back to home after
        // the birth.
        female.GetAbility<PathFindAbility>().target = animal.transform;
        female.AddDeactivator(this);

        effectCamera.SetActive(true);


         Instantiate(GamePrefabs.Instance.makeChildParticles, female.animal.transform.position, Quaternion.identity);
       

        // Waits two seconds of game time, checking once per frame.
        float t = Time.time + 2f;



        while (t > Time.time)
        {
            yield return 0;
        }

        UIController.Instance.FadeTo(Color.black, 1f);


        // The fade back starts four seconds after the fade to black began, and children are
        // spawned only after it starts.
        yield return new WaitForSeconds(4f);



        UIController.Instance.FadeTo(Color.clear, 1f);


        int childCount = childsPerBirth;

        // The saved child count is set to childsPerBirth. With the default of 1, one child is
        // spawned and 1 is saved.
        childsCount = childsPerBirth;


        if (childCount > 0)
        {



            for (int i = 0; i < childCount; i++)
            {
                MakeChild(female);

            }
        }



        // The female leaves the ally list, and the lowered ally count is saved under the current
        // mode's key.
        if (female != null)
        {
            getAllysAbility.allies.Remove(female);
            getAllysAbility.alliesCount--;
            female.GetAbility<PathFindAbility>().target = home.transform;


            if (MissionManager.Instance.missionMode)
            {
                PlayerPrefs.SetInt("mission_alliesCount", getAllysAbility.alliesCount);

            }
            else
            {
                PlayerPrefs.SetInt("alliesCount", getAllysAbility.alliesCount);

            }

            LANRIDORFlurry.Instance.pSetEventStr("Chidren born");

        }











        LANRIDOR.GameManager.Instance.AddMoney(100);

        LANRIDOR.GameManager.Instance.ShowInfo("Feed your childs " + FeedCountNedeedForGrownUP + " times");
        if (MissionManager.Instance.missionMode)
        {
            PlayerPrefs.SetInt("mission_childsCount", childsCount);

        }
        else
        {
            PlayerPrefs.SetInt("childsCount", childsCount);

        }



        // Cleanup runs in this order: movement is enabled again, then every activator is removed,
        // including this one and the Home object. Another birth needs CheckItem to see a Home
        // object again.
        moveAbility.RemoveDeactivator(this);

        while (activators.Count > 0)
        {
            RemoveActivator(activators[0]);
        }
        effectCamera.SetActive(false);
        childsTimerBar.gameObject.SetActive(true);


        Mission.Progress(TaskType.MakeAChild, 1);

        GBNHZshow.Instance.Show("missiontrigger3");
    }

    /// <summary>
    /// Spawns one grown child for each saved grown-child count and places it at the player's
    /// position plus (2, 1, 0). For example, a player at (10, 0, 5) gives (12, 1, 5). Each child is
    /// started, recorded and grown straight away.
    /// </summary>
    public void LoadGrownsChilds()
    {
        int loadChildsCount = 0;

        if (MissionManager.Instance.missionMode)
        {
            loadChildsCount = PlayerPrefs.GetInt("mission_grownChildsCount");

        }
        else
        {
            loadChildsCount = PlayerPrefs.GetInt("grownChildsCount");

        }


        for (int i = 0; i < loadChildsCount; i++)
        {
            string pos = "";
            if (MissionManager.Instance.missionMode)
            {
                pos = PlayerPrefs.GetString("mission_grownChild_" + i);

            }
            else
            {
                pos = PlayerPrefs.GetString("grownChild_" + i);

            }


            Vector3 position = Player.Instance.transform.position + (Vector3.up + Vector3.right * 2f);
            ChildAbility grownChildAbility = MakeChild(null);
            grownChildAbility.ForceStart();
            grownChildAbility.animal.transform.position = position;
            // The entry is recorded before StartGrowUp runs, which lets StartGrowUp skip making
            // this child an ally again.
            GrownChild grownChild = new GrownChild(grownChildAbility, position);
            grownChilds.Add(grownChild);
            grownChildAbility.GrowUp();



        }

    }

    /// <summary>
    /// Adds a position entry, saves the old count plus one, rewrites the position keys 0 to old
    /// count minus 1 from grownChilds, and lowers childsCount. For example, with a saved count of 2
    /// the list grows to 3 entries, 3 is saved, and keys 0 and 1 are rewritten.
    /// </summary>
    public void AddGrownChild(ChildAbility grownChild)
    {
        int loadChildsCount = 0;

        if (MissionManager.Instance.missionMode)
        {
            loadChildsCount = PlayerPrefs.GetInt("mission_grownChildsCount");

        }
        else
        {
            loadChildsCount = PlayerPrefs.GetInt("grownChildsCount");

        }



        GrownChild grownChildData = new GrownChild(grownChild, grownChild.animal.transform.position);
        grownChilds.Add(grownChildData);

        if (MissionManager.Instance.missionMode)
        {
            PlayerPrefs.SetInt("mission_grownChildsCount", loadChildsCount + 1);
        }
        else
        {
            PlayerPrefs.SetInt("grownChildsCount", loadChildsCount + 1);

        }



        for (int i = 0; i < loadChildsCount; i++)
        {
            if (MissionManager.Instance.missionMode)
            {
                PlayerPrefs.SetString("mission_grownChild_" + i, grownChilds[i].position.ToString());
            }
            else
            {
                PlayerPrefs.SetString("grownChild_" + i, grownChilds[i].position.ToString());
            }

        }

        // A grown child no longer counts as a child.
        childsCount--;
        if (MissionManager.Instance.missionMode)
        {
            PlayerPrefs.SetInt("mission_childsCount", childsCount);
        }
        else
        {
            PlayerPrefs.SetInt("childsCount", childsCount);
        }

    }

    /// <summary>
    /// Removes the first entry that holds this child reference, then saves the list size and
    /// rewrites keys 0 to size minus 1. For example, removing the middle one of 3 entries saves 2
    /// and rewrites keys 0 and 1.
    /// </summary>
    public void RemoveGrownChild(ChildAbility grownChild)
    {
        int loadChildsCount = 0;

        if (MissionManager.Instance.missionMode)
        {
            loadChildsCount = PlayerPrefs.GetInt("mission_grownChildsCount");

        }
        else
        {
            loadChildsCount = PlayerPrefs.GetInt("grownChildsCount");

        }


        GrownChild grownChildData = new GrownChild(grownChild, grownChild.animal.transform.position);


        for (int i = 0; i < grownChilds.Count; i++)
        {
            if (grownChilds[i].child == grownChild)
            {
                grownChilds.RemoveAt(i);
                break;
            }

        }

        if (MissionManager.Instance.missionMode)
        {
            PlayerPrefs.SetInt("mission_grownChildsCount", grownChilds.Count);


        }
        else
        {
            PlayerPrefs.SetInt("grownChildsCount", grownChilds.Count);

        }



        for (int i = 0; i < grownChilds.Count; i++)
        {
            if (MissionManager.Instance.missionMode)
            {
                PlayerPrefs.SetString("mission_grownChild_" + i, grownChilds[i].position.ToString());
            }
            else
            {
                PlayerPrefs.SetString("grownChild_" + i, grownChilds[i].position.ToString());
            }

        }
    }

    /// <summary>
    /// Spawns the child prefab 0.1 above home, or above this animal at a random height when there
    /// is no home. It links the child to home, its mother and this parent, and adds the child as a
    /// deactivator of this ability.
    /// </summary>
    private ChildAbility MakeChild(AllyAbility female)

    {


        GameObject childObj;

        if (home != null)
        {
            childObj = Instantiate(GamePrefabs.Instance.childBot, home.transform.position + Vector3.up * 0.1f, Quaternion.identity);
        }
        else
        {
            childObj = Instantiate(GamePrefabs.Instance.childBot, animal.transform.position + Vector3.up * UnityEngine.Random.Range(0.1f, 2f), Quaternion.identity);
        }
        // The prefab is expected to carry an Animal that has a ChildAbility.
        Animal child = childObj.GetComponent<Animal>();
        ChildAbility ability = child.GetAbility<ChildAbility>();
        childs.Add(ability);


        ability.home = home;
        if (female != null)
        {
            ability.parentFemale = female.animal;
        }

        ability.parent = this;
        AddDeactivator(ability);
        return ability;
    }

    /// <summary>
    /// Each feeding also resets every child's childsBirthTime to the current time.
    /// </summary>
    public void Fed()
    {
        feedTimes++;
        foreach (ChildAbility child in childs)
        {
            child.childsBirthTime = Time.time;
        }
        if (feedTimes >= FeedCountNedeedForGrownUP)
        {
            feedTimes = 0;
            AllGrowUp();
        }
    }

    /// <summary>
    /// Only the first child in the list grows and is saved as grown, and every other child is
    /// killed and destroyed. For example, childsCount 3 becomes 2 through AddGrownChild and then 0
    /// after the other two are removed.
    /// </summary>
    public void AllGrowUp()
    {

        bool firstChildde = false;

        foreach (ChildAbility child in childs)
        {

            if (!firstChildde)
            {
                child.GrowUp();
                AddGrownChild(child);
                firstChildde = true;
            }
            else
            {
                childsCount--;
                // The child is damaged, then its map mark and GameObject are destroyed.
                child.animal.GetAbility<Health>().ApplyDamage(100000f, true);
                Destroy(child.animal.mapMark);
                Destroy(child.gameObject);
            }
        }
        childs.Clear();
        PlayerPrefs.SetInt(MissionManager.Instance.missionMode ? "mission_childsCount" : "childsCount", childsCount);

        Mission.Progress(TaskType.GrowAChild, 1);

        childsTimerBar.gameObject.SetActive(false);
        LANRIDORFlurry.Instance.pSetEventStr("Chidren grown");


        GBNHZshow.Instance.Show("missiontrigger3");
        LANRIDOR.GameManager.Instance.AddMoney(400);
    }

    /// <summary>
    /// Each child is grown and its AllyAbility is started. A child not already in grownChilds
    /// becomes an ally of this animal and joins the ally list.
    /// </summary>
    public void StartGrowUp()
    {
        foreach (ChildAbility child in childs)
        {
            child.GrowUp();
            AllyAbility ally = child.GetAbility<AllyAbility>();
            if (ally != null)
            {
                ally.ForceStart();
                if (!grownChilds.Exists(o => o.child == child))
                {
                    ally.SetAlly(animal);
                    getAllysAbility.allies.Add(ally);
                }
            }
        }
        childs.Clear();
        childsTimerBar.gameObject.SetActive(false);

    }

    /// <summary>
    /// Needs at least one child, and the first child must have a parentFemale. Children rebuilt in
    /// Start are made with a null female. The mother is removed from the allies and destroyed, and
    /// the saved count is zeroed.
    /// </summary>
    public void AllDie()
    {
        getAllysAbility.allies.Remove(childs[0].parentFemale.GetAbility<AllyAbility>());
        Destroy(childs[0].parentFemale.gameObject);
        foreach (ChildAbility child in childs)
        {

            child.animal.GetAbility<Health>().ApplyDamage(100000f, true);
            Destroy(child.animal.mapMark);
            Destroy(child.gameObject);
        }

        if (MissionManager.Instance.missionMode)
        {
            PlayerPrefs.SetInt("mission_childsCount", 0);
        }
        else
        {
            PlayerPrefs.SetInt("childsCount", 0);
        }

        childs.Clear();

        LANRIDOR.GameManager.Instance.ShowInfo("All your childs starved to death.");
        MissionManager.Instance.Reset();
        childsTimerBar.gameObject.SetActive(false);
        LANRIDORFlurry.Instance.pSetEventStr("Chidren died");





    }

    protected override void Update()
    {
        base.Update();

    }

    /// <summary>
    /// Pairs a child with its position taken when the entry is created. That position's ToString
    /// text is what gets saved.
    /// </summary>
    public class GrownChild

    {
        public ChildAbility child;
        public Vector3 position;


        public GrownChild(ChildAbility _child, Vector3 _position)
        {

            child = _child;
            position = _position;

        }




    }


}
