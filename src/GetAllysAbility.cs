/*
 * Recruits nearby animals tagged "ally" into the player's group. The PlayerTriggerCollider passes
 * overlapping objects to CheckItem/UncheckItem, which register eligible animals as activators and
 * keep one candidate in ally. Act converts that candidate, saves the group size in PlayerPrefs
 * under mission or normal keys, and reports mission progress. On scene start, SpawnAllies reclaims
 * existing children and instantiates random ally prefabs for the rest of the saved count. The
 * group is capped at level * alliesPerLevel + 1.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class GetAllysAbility : ActiveAbility {

    public PlayerTriggerCollider triggerCollider;
    public AllyAbility ally;
    public List<AllyAbility> allies;
    public int alliesCount;
    public int alliesPerLevel = 1;
    private MakeChildAbility makeChildAbility;

    protected override void Start() {
        base.Start();
        // In the menu scene the collider is not hooked up and allies stays null.
        if (Application.loadedLevel == 0) {
            return;
        }

        allies = new List<AllyAbility>();
        triggerCollider.itemCheckers.Add(this);
        makeChildAbility = GetAbility<MakeChildAbility>();
        SpawnAllies();
    }

    private void SpawnAllies() {
        if (MissionManager.Instance.missionMode) {
            alliesCount = PlayerPrefs.GetInt("mission_alliesCount");
        } else {
            alliesCount = PlayerPrefs.GetInt("alliesCount");
        }
        // Saved allies are restored only when the animal also has MakeChildAbility.
        if (makeChildAbility != null) {
            ChildAbility[] childs = GameObject.FindObjectsOfType<ChildAbility>();
            foreach (ChildAbility childAbility in childs) {
				AllyAbility allyAbility = childAbility.GetAbility<AllyAbility>();
				if (allyAbility != null) {
					allyAbility.SetAlly(animal);
					allies.Add(allyAbility);
				}
            }

            int childsCount = 0;
			if (MissionManager.Instance.missionMode) {
				childsCount = PlayerPrefs.GetInt("mission_childsCount");
			} else {
				childsCount = PlayerPrefs.GetInt("childsCount");
			}
			// Saved children already occupy part of the saved ally count, so only the difference
			// is spawned. For example, alliesCount 5 and childsCount 2 spawns 3 clones. Nothing
			// spawns when childsCount is at least alliesCount.
			for (int i = childsCount; i < alliesCount; i++) {
                GameObject clone = Instantiate(GamePrefabs.Instance.allys.RandomItem(), animal.transform.position, animal.transform.rotation);
                Animal allyAnimal = clone.GetComponent<Animal>();
                AllyAbility allyAbility = allyAnimal.GetAbility<AllyAbility>();
                // ForceStart runs before SetAlly because the clone's own Start has not run yet
                // within this frame.
                allyAbility.ForceStart();
                allyAbility.SetAlly(this.animal);
                allies.Add(allyAbility);
            }
        }
    }

    public override void Act() {
        base.Act();
        // At level 2 with alliesPerLevel 1, the cap is 3 allies. A fourth attempt only shows the
        // upgrade message.
        if (allies.Count >= (level * alliesPerLevel +1)) {
            Debug.Log("Allies overflow");
            LANRIDOR.GameManager.Instance.ShowInfo("Upgrade your group ability in shop to get more animals!");
            return;
        }
        if (ally != null && !ally.isAlly) {
            ally.SetAlly(animal);
            alliesCount += 1;
            if (MissionManager.Instance.missionMode) {
                PlayerPrefs.SetInt("mission_alliesCount", alliesCount);
            } else {
                PlayerPrefs.SetInt("alliesCount", alliesCount);
            }
            // The recruit stops being an activator, so the button stays available only while other
            // candidates remain.
            RemoveActivator(ally.animal.gameObject);
            allies.Add(ally);
            LANRIDOR.GameManager.Instance.ShowInfo("You've got a new animal in your group!");
            // Adults and children count toward different mission tasks. A recruited child is also
            // removed from MakeChildAbility's list of grown children.
            if (ally.GetAbility<ChildAbility>() == null) {
                Mission.Progress(TaskType.FindFemale, 1);
                LANRIDORFlurry.Instance.pSetEventStr("New ally");
            } else {
                makeChildAbility.RemoveGrownChild(ally.GetAbility<ChildAbility>());
                Mission.Progress(TaskType.GetChildToAGroup, 1);
                LANRIDORFlurry.Instance.pSetEventStr("Child is in group");
            }
        }
    }
    /// <summary>
    /// Returns true for every ally-tagged object, even an ineligible one. Only living non-allies
    /// whose ChildAbility is missing or inactive become activators, and the latest one becomes the
    /// candidate. The target needs AllyAbility and Health.
    /// </summary>
    public override bool CheckItem(GameObject item) {
        if (item.CompareTag("ally")) {
            Animal animal = item.GetComponent<Animal>();
            if (animal != null) {
                var allyAbility = animal.GetAbility<AllyAbility>();
                var childAbility = animal.GetAbility<ChildAbility>();
                Health health = animal.GetAbility<Health>();
                if (!allyAbility.isAlly && health.Value > 0) {
                    if (childAbility == null || !childAbility.gameObject.activeSelf) {
                        AddActivator(item);
                        this.ally = allyAbility;
                    }
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// After the departing object is removed, the first remaining activator that is still not an
    /// ally becomes the new candidate. The cast assumes every activator is a GameObject.
    /// </summary>
    public override void UncheckItem(GameObject item) {
        if (item.CompareTag("ally")) {
            RemoveActivator(item);
            ally = null;
            foreach (var activator in activators) {
                var allyAbility = ((GameObject)activator).GetComponent<Animal>().GetAbility<AllyAbility>();
                if (allyAbility != null && !allyAbility.isAlly) {
                    ally = allyAbility;
                    break;
                }
            }
        }
    }
}
