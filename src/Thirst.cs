/*
 * Thirst stat that falls by lowingSpeed per second and, while at exactly zero, damages health at
 * damageSpeed per second.
 */
using UnityEngine;

public class Thirst : StatAbility
{
    Health health;

    public float lowingSpeed = .5f; // Points in seconds
    public float damageSpeed = 1; // Health points in second when thirst is .value .minValue
    public float persentRecovery = .1f;

    protected override void Start()
    {
        base.Start();

        health = GetAbility<Health>();
    }

    public override void Act()
    {
        base.Act();

        Value -= lowingSpeed * refreshTime;

        if (Value == 0)
        {
            health.ApplyDamage(damageSpeed * refreshTime, false);
        }
    }

    public void ChangeAdd()
    {
        // Example: maxValue 100, persentRecovery 0.1 and Value 95 give 105, so the value is set to
        // the maximum instead.
        float tempAdd = Value + maxValue * persentRecovery;
        if (tempAdd > maxValue)
            UpdateToMaxValue();
        else
            Value = tempAdd;
    }
}
