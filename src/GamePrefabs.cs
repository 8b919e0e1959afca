/*
 * Spawns the scene's item sets on Awake and holds prefab references used elsewhere, such as the
 * bosses Mission spawns. Each GameItem takes the child transforms of its points container as spawn
 * points and, with spawnAll set, instantiates one of its prefabs at each point. Each spawned
 * object is parented to the entry's container, which is created under this object when unassigned.
 * It gets a random Y rotation or the point's own rotation, and it takes the entry's tag unless
 * that tag is empty.
 */
using UnityEngine;

public class GamePrefabs : MonoBehaviour {
    private static GamePrefabs instance;
    
    public GameItem[] items;
    public GameObject[] bots;
    public GameObject[] flyingBots;
    public GameObject[] allys;
    public GameObject[] bosses;
    public GameObject poisonParticle;
    public GameObject makeChildParticles;
    public GameObject egg;
    public GameObject childBot;
    public GameObject childGrowUpParticles;

    public GameObject mapMark;
    
    public static GamePrefabs Instance {
        get {
            if (instance == null) {
                instance = FindObjectOfType<GamePrefabs>();
            }
            return instance;
        }
    }

    void Awake() {
        foreach (GameItem item in items) {
            item.Spawn();
        }
    }


    [System.Serializable]
    public class GameItem {
        public string name;
        public string tag;
        public GameObject[] items;
        public Transform pointsContainer;
        public Transform container;
        public Transform[] points;
        public bool spawnAll = true;
        public bool randomSpawn;
        public int spawnCount;
        public bool randomYRotation = true;


        public void Spawn() {
            if (container == null) {
                container = new GameObject(name).transform;
                container.parent = GamePrefabs.Instance.transform;
            }
            if (pointsContainer != null) {
                points = pointsContainer.GetComponentsInChildren<Transform>();
                if (spawnAll) {
                    // Starts at 1 because GetComponentsInChildren also returns the points
                    // container's own transform, first in the array; with three child points,
                    // Length is 4 and indexes 1 to 3 spawn.
                    for (int i = 1; i < points.Length; i++) {
                        SpawnItem(points[i]);
                    }
                }
            }
        }

        void SpawnItem(Transform point) {
            Quaternion rotation = (randomYRotation ? QuaternionExtensions.RandomYRotation() : point.rotation);
            GameObject itemobj = Instantiate(items.RandomItem(), point.position, rotation);
            itemobj.transform.parent = container;
            if (!string.Equals(tag, string.Empty)) {
                itemobj.tag = tag;
            }
        }
    }
}
