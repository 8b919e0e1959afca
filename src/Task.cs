/*
 * One mission step with a goal type, a required count and a running count. Activate makes the
 * required count at least 1 and refreshes the display. SetProgress adds reports of the matching
 * type and shows progress through MissionManager. Once the count is reached it pays 50 money,
 * shows the loseMission popup and counts the completion in PlayerPrefs, then moves on to the next
 * task or, for Grow, the next mission level.
 */
using UnityEngine;

[System.Serializable]
public class Task {
    public string name;

    private bool completed;
    
    public TaskType type;
    public int difficulty;
    public GameObject targetObject;
    public int neededProgress=1;
    [SerializeField]
    private int progress;
    public bool Completed {
        get {
            return completed;
        }
    }

    public Task(TaskType _type, int _difficulty) {
        difficulty = _difficulty;
        type = _type;
        switch (type) {
            case TaskType.Eat:
                // Random.Range with ints excludes the maximum, so difficulty 3 needs 1 or 2;
                // difficulty 1 gives 1.
                neededProgress = UnityEngine.Random.Range(1, difficulty);
                name = "Eat " + neededProgress + " times";
                break;
            case TaskType.KillPeacefulAnimal:
                neededProgress = UnityEngine.Random.Range(1, difficulty);
                name = "Kill " + neededProgress + " peaceful animals";
                break;
            case TaskType.KillPredator:
                neededProgress = UnityEngine.Random.Range(1, difficulty);
                name = "Kill " + neededProgress + " predators";
                break;
            case TaskType.KillBoss:
                name = "Kill boss";
                neededProgress = 1;
                break;
        }
    }

    public void ResetProgress() {
        progress = 0;
    }

    public bool SetProgress(TaskType progressType, int count) {
        if (type == progressType) {
            progress += count;
        }
        MissionManager.Instance.SetProgress(name, progress + "/" + neededProgress);
        if (progress >= neededProgress) {
            LANRIDOR.GameManager.Instance.AddMoney(50);
            GBNHZshow.Instance.Show("loseMission");
            int adsCount = PlayerPrefs.GetInt("tasksCountAds") + 1;
            PlayerPrefs.SetInt("tasksCountAds", adsCount);
            if (type == TaskType.Grow) {
                MissionManager.Instance.NextLevelMission();
            }
            else {
                Mission.Instance.currentTask++;
                Mission.Instance.NextTask();
            }
            return true;
        }
        else {
            return false;
        }
    }

    public Task Activate() {
        if (neededProgress < 1) {
            neededProgress = 1;
        }
        SpawnObjects();
        // A zero report of type None changes nothing but shows the current count, and completes
        // the task at once if it already meets the target.
        SetProgress(TaskType.None, 0);
        return this;
    }

    void SpawnObjects() {
    }
}
