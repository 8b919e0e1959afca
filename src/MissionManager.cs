/*
 * Controls mission mode, which mission is active and the mission-name label. Awake reads the mode
 * from PlayerPrefs and calls OpenRiseMission, which zeroes every mission's saved progress and task
 * progress and activates only the selected mission, so a freshly loaded scene starts that mission
 * at task 0. NextLevelMission and Reset restart the active mission from task 0. SetProgress,
 * called by Task, updates the labels and restarts a fade of the on-screen name.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MissionManager : MonoBehaviour {
    private static MissionManager instance;
    
    public TaskType[] availableTasks;
    public Mission currentMission;
    public Mission[] allMission;
    public int selectedMisionStack = 0;
    public Text missionName;
    public Text pauseMissionName;
    public Text anountKilledText;
    public GameObject arrow;
    public bool missionMode;
    private Coroutine missionInfoFadeCoroutine;

    #region Props
    public static MissionManager Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<MissionManager>();
            }
            return instance;
        }
    }

    void Awake() {
        missionMode = PlayerPrefs.GetInt("MissionsMode") == 1 ? true : false;
        if (!missionMode) {
            pauseMissionName.text = "Free play";
        }
       
        OpenRiseMission();
    }

    void Start() {
        AdsControl.Instance.lastFreeModeAds = Time.realtimeSinceStartup;
    }

    void Update() {
    }

    public void OpenRiseMission() {
        // The selected index comes from PlayerPrefs, defaults to 0 and must be within allMission.
        int selectMission = PlayerPrefs.GetInt("Riseizable_RiseAbillity_selected");
        for (int i = 0; i < allMission.Length; i++) {
            allMission[i].gameObject.SetActive(false);
            Mission mission = allMission[i].gameObject.GetComponent<Mission>();
            PlayerPrefs.SetInt("Mission_" + allMission[i].name + "_progress", 0);
            Debug.Log(allMission[i].name + " allMission[i].name");
            for (int a = 0; a < mission.tasks.Count; a++) {
                mission.tasks[a].ResetProgress();
            }
        }
        allMission[selectMission].gameObject.SetActive(true);
    }

    public void Restart() {
        if (missionMode) {
            Mission.Instance.Restart();
        }
    }

    public void NextLevelMission() {
        // Starts at 1, leaving task 0 to OpenRiseMission, which resets every mission's tasks
        // anyway.
        for (int i = 1; i < Mission.Instance.tasks.Count; i++) {
            Mission.Instance.tasks[i].ResetProgress();
        }
        OpenRiseMission();
        // Instance checks whether its cached mission is still active, so if the selection changed
        // it resolves to the newly activated mission; NextTask then activates task 0.
        Mission.Instance.currentTask = 0;
        Mission.Instance.NextTask();
    }

    public void Reset() {
        if (missionMode) {
            for (int i = 0; i < Mission.Instance.tasks.Count; i++) {
                Mission.Instance.tasks[i].ResetProgress();
            }
            Mission.Instance.currentTask = 0;
            Mission.Instance.NextTask();
        }
    }
    #endregion

    public void SetProgress(string _missionName, string _progress) {
        if (!missionMode) {
            return;
        }
        
        missionName.text = _missionName;
        pauseMissionName.text = _missionName;

        if (missionInfoFadeCoroutine != null) {
            StopCoroutine(missionInfoFadeCoroutine);
        }
        missionInfoFadeCoroutine = StartCoroutine(MissionInfoFadeCoroutine());
    }

    IEnumerator MissionInfoFadeCoroutine() {
        Color color = Color.white;
        missionName.color = color;
        yield return new WaitForSeconds(3f);

        // Keeps the name fully white for 3 seconds of scaled time, then fades alpha from 1 to 0
        // over one real-time second; half a second in, alpha is 0.5.
        float t = Time.realtimeSinceStartup;
        while (t + 1f > Time.realtimeSinceStartup) {
            color.a = t + 1f - Time.realtimeSinceStartup;
            missionName.color = color;
            yield return 0;
        }
        color.a = 0f;
        missionName.color = color;
    }
}
