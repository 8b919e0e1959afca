/*
 * Spawns an enemy once at start, keeps it hidden, and brings it in after the animal has stayed on
 * the ground away from home for timeForSummon seconds. Act records the landing time from
 * FlyLandToggle.isGrounded and treats any sleep-ability activator as being near home. SummonEnemy
 * revives the enemy if it is dead, places it behind and above the main camera and sets the player
 * as its pathfinding target. Taking off again resets both flags, so the next landing can summon
 * again.
 */
using UnityEngine;

public class EnemySummonerAbility : PassiveAbility
{
    FlyLandToggle flyLandAbility;
    bool isGroundedFlag = false;

    bool isSpawnedFlag = false;

    bool isPlayerNearToHome;

    float timeWhenWeSit = 0;

    [SerializeField]
    GameObject enemy;

    Animal enemyAnimal;

    Health enemyHealth;

    [SerializeField]
    GameObject enemyPrefab;

    PathFindAbility enemyPathFindAbility;

    SleepAbility sleepAbility;

    // 15s sitting
    float timeForSummon = 15f;

    protected override void Start ()
    {
        if (inMenu) {
            this.enabled = false;

        }

        base.Awake ();
        flyLandAbility = this.GetAbility<FlyLandToggle> ();
        sleepAbility = this.GetAbility<SleepAbility> ();

        // Created far away and disabled, so the same instance is reused on every summon.
        enemy = GameObject.Instantiate (enemyPrefab, new Vector3 (500, 500, 500), Quaternion.identity);
        enemyAnimal = enemy.GetComponent<Animal> ();
        enemyHealth = enemyAnimal.GetAbility<Health> ();
        enemy.SetActive (false);
    }

    public override void Act ()
    {
        base.Act ();

        if (sleepAbility.GetActivatorsCount () > 0) {
            isPlayerNearToHome = true;
        } else {
            isPlayerNearToHome = false;
        }


        if (!isPlayerNearToHome) {
            if (flyLandAbility.isGrounded) {
                if (!isGroundedFlag) {
                    timeWhenWeSit = Time.time;

                    isGroundedFlag = true;
                } else {
                    // With timeForSummon at 15, a landing at time 100 summons on the first Act
                    // after 115. A timeScale at or below 0.1 holds the summon back, and
                    // isSpawnedFlag limits it to once per landing.
                    if (Time.timeScale > 0.1f && timeWhenWeSit + timeForSummon < Time.time && !isSpawnedFlag) {
                        SummonEnemy ();

                    }
                }
            } else {
                if (isGroundedFlag) {
                    isGroundedFlag = false;
                    isSpawnedFlag = false;
                }
            }
        }

    }

    public void SummonEnemy ()
    {
        if (enemyHealth.Value <= 0) {
            enemyHealth.Resurrect ();
        }

        if (enemyPathFindAbility == null) {
            enemyPathFindAbility = enemy.GetComponent<Animal> ().GetAbility<PathFindAbility> ();
        }

        isSpawnedFlag = true;
        // Placed 15 units behind the camera's facing and 3 up, so it approaches from behind the
        // view.
        enemy.transform.position = Camera.main.transform.position - Camera.main.transform.forward * 15 + Vector3.up * 3;
        enemy.SetActive (true);
        enemyPathFindAbility.target = Player.Instance.transform;
    }
}
