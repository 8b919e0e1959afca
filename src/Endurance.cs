/*
 * Endurance stat that regenerates on each Act, more slowly while moving vertically, and halves
 * move speed while its value is low.
 */
using UnityEngine;

public class Endurance : StatAbility
{
    MoveAbility moveAbility;
    AttackAbility attackAbility;

    public float regenRate = 10;

    protected override void Start()
    {
        moveAbility = GetAbility<MoveAbility>();
        attackAbility = GetAbility<AttackAbility>();

        base.Start();
    }

    public override void Act()
    {
        base.Act();

        float rate = regenRate;

        // Example: regenRate 10 and refreshTime 0.1 add 1 per Act; a vertical input of 0.3 adds
        // 0.5, and one of 0.6 adds nothing.
        float vDir = Mathf.Abs(moveAbility.moveDirection.y);
        if (vDir > 0)
        {
            if (vDir > 0.5f)
                rate = 0;
            else
                rate /= 2;
        }

        Value += rate * refreshTime;
    }

    public void Change(float change)
    {
        // Changes from sprint or special attacks are ignored while any deactivator is present.
        if(deactivators.Count < 1)
            Value += change;
    }

    protected override void OnLowValue()
    {
        base.OnLowValue();

        moveAbility.speedMultiplyer *= 0.5f;
    }

    protected override void OnNormalValue()
    {
        base.OnNormalValue();

        // Skips the doubling if Start has not yet looked up moveAbility.
        if (moveAbility != null)
            moveAbility.speedMultiplyer *= 2;
    }
}
