/*
 * Holds one mission's task list and advances through it, and spawns bosses in every mode. In
 * mission mode Start can append a generated task, restores the current task index from PlayerPrefs
 * and activates that task. Task completion then calls NextTask, which saves the new index and
 * activates the next task. Past the last task, NextTask hands over to
 * MissionManager.NextLevelMission.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class Mission : MonoBehaviour {
    private static Mission instance;

    public bool generate;
    public List<Task> tasks;
    public int currentTask = 0;
    private GamePrefabs gamePrefabs;

    public static Mission Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<Mission>();
            }
            else {
                // Searches again when the cached mission is inactive, since MissionManager keeps
                // only the selected mission active.
                if (!instance.gameObject.activeInHierarchy) {
                    instance = FindObjectOfType<Mission>();
                }
            }
            return instance;
        }
    }

    public static bool Progress(TaskType progressType, int count) {
        if (!MissionManager.Instance.missionMode) {
            return false;
        }

        // Progress reported after the last task is dropped rather than indexing past the list.
        if ((Instance.currentTask < Instance.tasks.Count) && Instance.tasks[Instance.currentTask].SetProgress(progressType, count)) {
            return true;
        }
        else {
            return false;
        }
    }

    void Start() {
        if (MissionManager.Instance.missionMode) {
            gamePrefabs = GamePrefabs.Instance;

            if (generate) {
                Generate();
            }

            currentTask = PlayerPrefs.GetInt("Mission_" + name + "_progress");
            tasks[currentTask].Activate();
        }
        SpawnBosses();
    }

    public void Restart() {
        PlayerPrefs.SetInt("Mission_" + name + "_progress", 0);
        Debug.Log(name + " name");
    }

    void SpawnBosses() {
        List<Transform> points = new List<Transform>();

        // Picks five distinct spawn points, retrying on repeats, so bossSpawns needs at least five
        // distinct entries or this loop does not end.
        for (int i = 0; i < 5; i++) {
            Transform point = GamePointsManager.Instance.bossSpawns.RandomItem();
            while (points.Contains(point)) {
                point = GamePointsManager.Instance.bossSpawns.RandomItem();
            }
            points.Add(point);
            GameObject.Instantiate(GamePrefabs.Instance.bosses.RandomItem(), point.position, Quaternion.identity);
        }
    }

    void Generate() {
        int difficulty = PlayerPrefs.GetInt("difficulty", 1);

        TaskType oldTaskType = TaskType.None;
        TaskType taskType = TaskType.None;
        while (taskType == TaskType.None || taskType == oldTaskType) {
            taskType = MissionManager.Instance.availableTasks.RandomItem();
        }

        // Task difficulty is the integer square root of the saved difficulty, e.g. 10 gives 3.
        tasks.Add(new Task(taskType, (int)Mathf.Sqrt(difficulty)));

        oldTaskType = taskType;
    }

    public void NextTask() {
        if(currentTask >= tasks.Count)
        {
            Debug.Log("НЕЕЕ  ДДДОООЖЖЖЖННООО  БББЫЫЫТТТЬЬЬ  ");

            MissionManager.Instance.NextLevelMission();
            return;
        }

        PlayerPrefs.SetInt("Mission_" + name + "_progress", currentTask);
        tasks[currentTask].Activate();
    }
}
