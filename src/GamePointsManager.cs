/*
 * Keeps the boss spawn transforms that Mission picks from, and finds its scene instance lazily,
 * also in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GamePointsManager : MonoBehaviour {
    private static GamePointsManager instance;
    public Transform[] bossSpawns;

    public static GamePointsManager Instance {
        get {
            if (instance == null)
                instance = FindObjectOfType<GamePointsManager>();
            return instance;
        }
    }
}
