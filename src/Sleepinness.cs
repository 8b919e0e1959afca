/*
 * Sleepiness stat that drops by decreaseSpeed per second on each Act and calls
 * SleepAbility.ForcedSleep whenever it is at or below 5; Regen adds to it.
 */
using UnityEngine;

public class Sleepinness : StatAbility
{
    SleepAbility sleepAbility;

    public float decreaseSpeed = 0.3f;


    protected override void Start()
    {
        base.Start();

        sleepAbility = GetAbility<SleepAbility>();
    }

    public override void Act()
    {
        base.Act();

        Value -= decreaseSpeed * refreshTime;

        if (Value <= 5)
        {
            sleepAbility.ForcedSleep();
        }
    }

    public void Regen(float regen)
    {
        Value += regen;
    }
}
