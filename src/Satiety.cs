using UnityEngine;

public class Satiety : StatAbility
{
    Health health;

    public float lowingSpeed = .5f; // Points in seconds
    public float damageSpeed = 1; // Health points in second when satiety is .value .minValue

    protected override void Start()
    {
        base.Start();

        health = GetAbility<Health>();
    }

    public override void Act()
    {
        base.Act();

        Value -= lowingSpeed * refreshTime;

        // Health is damaged only while satiety sits exactly at zero.
        if (Value == 0)
        {
            health.ApplyDamage(damageSpeed * refreshTime, false);
        }
    }
}
