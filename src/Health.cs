/*
 * Tracks an animal's hit points and handles damage, poison, regeneration, death and resurrection.
 * ApplyDamage scales damage by the current rise stage, fades the UI damage overlay for the player,
 * and calls Die when the value reaches zero. Die adds this component as a deactivator to each
 * ability in the animal's list, and Resurrect removes those again and refills health. A player
 * death reports a loss to the game manager; other deaths update allies and mission progress.
 */
using UnityEngine;
using System.Collections;
using System.Linq;

public class Health : StatAbility
{
    Coroutine damageFadeCoroutine;
    Coroutine poisonCoroutine;
    GetAllysAbility getAllysAbility;
    FlyLandToggle flyLandAbility;
    RiseAbillity riseAbillity;

    public AudioClip attackedSound;

    /// <summary>
    /// Real time of the player's last damage; it is not updated for other animals.
    /// </summary>
    public float lastDamage = 0;
    bool poisoned = false;
    float timeWhenPoisoned;
    float timeForPoison;
    float poisonTick;
    float poisonDmg;
    protected override void Start()
    {
        base.Start();

        riseAbillity = GetAbility<RiseAbillity>();
        getAllysAbility = GetAbility<GetAllysAbility>();
        flyLandAbility = GetAbility<FlyLandToggle>();
    }

    /// <summary>
    /// Undoes Die, freezing rotation only so the body can move again after a player death froze it
    /// completely.
    /// </summary>
    public void Resurrect()
    {
        animal.animator.SetBool("dead", false);
        animal.animator.SetTrigger("die");

        foreach (var ability in animal.abilities)
        {
            ability.RemoveDeactivator(this);
        }

        // cool stuff
        {
            Rigidbody rb = animal.GetComponent<Rigidbody>();
            rb.constraints = RigidbodyConstraints.FreezeRotationX
                            |RigidbodyConstraints.FreezeRotationY
                            |RigidbodyConstraints.FreezeRotationZ;
            rb.useGravity = true;
            if (flyLandAbility != null)
            {
                flyLandAbility.FlyOff();
            }
            Value = maxValue;
        }
    }

    // retruns true if animal is died after damaging
    public bool ApplyDamage(float damage, bool isAttack)
    {
        // While any deactivator is present, including those Die adds, damage is ignored and false
        // is returned.
        if (deactivators.Count < 1)
        {
            // A dead animal reports false, so only the hit that brings the value to zero reports a
            // death.
            if (Value == 0)
                return false;

            float degenDamage;
            if (riseAbillity != null)
            {
                // Example: if persentWorkStatOfBase is 2 at the selected stage, 10 damage becomes
                // 5; at the last stage, damage is cancelled entirely.
                degenDamage = 1 / riseAbillity.riseizable[riseAbillity.selected].persentWorkStatOfBase;
                if (riseAbillity.selected == riseAbillity.riseizable.Length - 1) degenDamage = 0;
            }
            else
                degenDamage = 1;

            Value -= damage * degenDamage;

            if (playerAbility)
            {
                if (getAllysAbility != null)
                {
                    if (isAttack == true)
                    {
                        if (Random.value < 0.1f)
                        {
                            getAllysAbility.allies.RandomItem();
                        }
                    }
                }

                lastDamage = Time.realtimeSinceStartup;
                // The overlay fade is skipped at the last rise stage, where no damage lands; each
                // hit starts its own fade on the same image.
                if (riseAbillity == null || riseAbillity.selected != riseAbillity.riseizable.Length - 1) StartCoroutine(DamageFadeCoroutine());
            }

            // Die runs and true is returned on the hit that takes the value to zero or below; the
            // attacked sound plays only if the animal survives.
            if (Value <= 0)
            {
                Die();
                return true;
            }

            if (isAttack && animal.audioSource != null && attackedSound != null)
            {
                animal.audioSource.PlayOneShot(attackedSound);
            }

            return false;
        }
        return false;
    }

    /// <summary>
    /// Poison does not stack: the running coroutine is stopped, and the new duration, tick delay
    /// and damage take over.
    /// </summary>
    public void PoisonDamage(float duration, float tick_delay, float dmg)
    {
        if (poisonCoroutine != null)
        {
            StopCoroutine(poisonCoroutine);
        }
        timeWhenPoisoned = Time.time;
        timeForPoison = duration;
        poisonTick = tick_delay;
        poisonDmg = dmg;

        poisoned = true;
        poisonCoroutine = StartCoroutine(Poison());
    }

    void PoisonEnded()
    {
        timeWhenPoisoned = 0f;
        timeForPoison = 0f;
        poisonTick = 0f;
        poisonDmg = 0f;
        poisoned = false;
    }

    IEnumerator Poison()
    {
        // Example: duration 5 and tick 2 give ceil(2.5) = 3 ticks, landing at 2, 4 and 6 seconds.
        int ticks = Mathf.CeilToInt(timeForPoison / poisonTick);
        for (int i = 0; i < ticks; i++)
        {
            yield return new WaitForSeconds(poisonTick);

            // Ticks count as attacks, so each one may also play attackedSound.
            ApplyDamage(poisonDmg, true);

            Object.Instantiate(GamePrefabs.Instance.poisonParticle, animal.transform.position, Quaternion.identity);

            Player.Instance.GetAbility<AttackAbility>().ShowEnemyHealth(Value / maxValue);
            
        }
        PoisonEnded();
    }

    public void Regen(float regen)
    {
        Value += regen;
    }

    void Die()
    {
        if (animal.mapMark != null && playerAbility == false)
            animal.mapMark.SetActive(false);

        animal.animator.SetBool("dead", true);
        animal.animator.SetTrigger("die");

        foreach (var ability in animal.abilities)
        {
            ability.AddDeactivator(this);
        }

        // cool stuff
        {

            Rigidbody rb = animal.GetComponent<Rigidbody>();
            rb.useGravity = true;

            // A player death freezes the body completely and reports a loss to the game manager.
            if (playerAbility)
            {
                // Freeze rotation if Player died
                rb.constraints = RigidbodyConstraints.FreezeAll;
                LANRIDORFlurry.Instance.pSetEventStr("Death");
                LANRIDOR.GameManager.Instance.Lose();
            }
            else
            {
                AllyAbility allyAbility = GetAbility<AllyAbility>();
                if (allyAbility != null)
                {
                    // If this is the ally the player currently holds, and the mission is on task 2
                    // or 3, the mission is reset and restarted.
                    if (allyAbility == Player.Instance.GetAbility<GetAllysAbility>().ally)
                    {
                        if (MissionManager.Instance.missionMode)
                        {
                            if (Mission.Instance.currentTask == 2 || Mission.Instance.currentTask == 3)
                            {
                                MissionManager.Instance.Reset();
                                MissionManager.Instance.Restart();
                            }
                        }
                    }

                    ChildAbility childAbility = GetAbility<ChildAbility>();

                    // Recruited allies are removed from the player's list, and the new count is
                    // saved under a mission key or a free-play key.
                    if (allyAbility.isAlly)
                    {
                        var getAllysAbility = Player.Instance.GetAbility<GetAllysAbility>();
                        getAllysAbility.allies.Remove(allyAbility);
                        getAllysAbility.alliesCount--;
                        if (MissionManager.Instance.missionMode)
                        {
                            PlayerPrefs.SetInt("mission_alliesCount", getAllysAbility.alliesCount);
                        }
                        else
                        {
                            PlayerPrefs.SetInt("alliesCount", getAllysAbility.alliesCount);
                        }
                    }
                    LANRIDORFlurry.Instance.pSetEventStr("Ally killed");
                }
                else
                {

                    // An animal with several of these abilities advances each matching kill task.
                    AgressiveAbility agressiveAbility = GetAbility<AgressiveAbility>();
                    if (agressiveAbility != null)
                    {
                        Mission.Progress(TaskType.KillPredator, 1);
                    }

                    PeacefulAbility peacefullAbility = GetAbility<PeacefulAbility>();
                    if (peacefullAbility != null)
                    {
                        Mission.Progress(TaskType.KillPeacefulAnimal, 1);
                    }

                    BossAbility bossAbility = GetAbility<BossAbility>();
                    if (bossAbility != null)
                    {
                        Mission.Progress(TaskType.KillBoss, 1);
                    }
                    animal.gameObject.layer = 24;
                }
            }
        }
    }

    IEnumerator DamageFadeCoroutine()
    {
        // The fade lasts 0.3 s with alpha = 1 - elapsed / 0.3; for example, at 0.15 s the alpha is
        // 0.5.
        float t = Time.time + .3f;
        Color fadeColor = Color.white;
        fadeColor.a = 1;
        while (t > Time.time && fadeColor.a > 0)
        {
            float startTime = t - .3f;
            float progress = (Time.time - startTime) / .3f;

            fadeColor.a = 1 - progress;
            UIController.Instance.damageFader.color = fadeColor;
            yield return null;
        }
        // Leaves the overlay fully transparent after the loop.
        UIController.Instance.damageFader.color = new Color(255, 0, 0, 0);
    }
}
