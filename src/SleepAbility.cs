/*
 * Puts the animal to sleep, either at a Home trigger or when forced by low sleepiness. A Home
 * object in the player trigger makes the ability available. Act moves the animal onto the home and
 * sleeps with a very large sleepiness refill, while ForcedSleep sleeps in place with
 * forcedSleepRegen. The sleep coroutine disables the other abilities and pauses the game behind a
 * progress bar, then restores everything and refills health.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SleepAbility : ActiveAbility
{
    public Sprite sleepSprite;
    public float sleepTime = 5.0f; // seconds
    public float forcedSleepRegen = 30.0f;
    public PlayerTriggerCollider triggerCollider;

    Sleepinness sleepiness;
    Health health;
    GameObject home;

    List<Ability> disabledAbilities;

    protected override void Start()
    {
        base.Start();

        health = GetAbility<Health>();
        sleepiness = GetAbility<Sleepinness>();

        triggerCollider.itemCheckers.Add(this);

        gameObject.SetActive(false);
    }

    public override void Act()
    {
        base.Act();

        animal.transform.position = home.transform.position + Vector3.up * 1;

        LANRIDORFlurry.Instance.pSetEventStr("Sleep");
        StartCoroutine(SleepCoroutine(10000));
    }

    public override bool CheckItem(GameObject item)
    {
        if (item.CompareTag("Home"))
        {
            home = item;
            AddActivator(home);
            return true;
        }
        return false;
    }

    public override void UncheckItem(GameObject item)
    {
        if (item.CompareTag("Home"))
            RemoveActivator(item);
    }

    public void ForcedSleep()
    {
        AddActivator(this);
        LANRIDORFlurry.Instance.pSetEventStr("Forced sleep");
        StartCoroutine(SleepCoroutine(forcedSleepRegen));
    }

    IEnumerator SleepCoroutine(float sleepinnessRegen)
    {
        button.gameObject.SetActive(false);

        disabledAbilities = new List<Ability>();

        foreach (var ability in animal.abilities)
        {
            // Only abilities active now are recorded, so abilities disabled for other reasons are
            // not re-enabled at the end.
            if (ability != this && ability.gameObject.activeSelf)
            {
                disabledAbilities.Add(ability);
                ability.AddDeactivator(this);
            }
        }

        UIController.Instance.FadeTo(Color.black, 1);

        // This wait uses scaled time, so it has to come before timeScale is set to 0.
        yield return new WaitForSeconds(1.5f); // waiting for fade in



        Time.timeScale = 0; // Pause for sleep progress bar gamification

        UIController.Instance.ShowProgressBar(
            sleepSprite,
            0,
            1,
            5,       // time in seconds
            true);

        // wait 6 real seconds
        var startTime = Time.realtimeSinceStartup;
        // WaitForSeconds would never finish at timeScale 0, so real time is checked each frame
        // instead.
        while (startTime + 6 > Time.realtimeSinceStartup)
            yield return false;

        Time.timeScale = 1; // Unpause after sleep progress bar gamification

        UIController.Instance.FadeTo(Color.clear, 1);

        sleepiness.Regen(sleepinnessRegen);
        // Health is always refilled, whatever the sleepiness refill was.
        health.Value = health.maxValue;

        foreach (var ability in disabledAbilities)
            ability.RemoveDeactivator(this);

        RemoveActivator(this);
    }
}
