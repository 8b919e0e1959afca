/*
 * Activates itself at start and refills endurance to its maximum on use, taking the cooldown and
 * button timer from cooldownPerLevel, which needs one entry for each level.
 */
using UnityEngine;

public class RoarAbility : ActiveAbility
{
    private Endurance endurance;
    [SerializeField] private btnCd buttonCooldown;
    [SerializeField] private float[] cooldownPerLevel;

    protected override void Start()
    {
        base.Start();
        endurance = animal.GetAbility<Endurance>();
        AddActivator(this);
    }

    public override void UpdateLevel()
    {
        base.UpdateLevel();
        coolDown = cooldownPerLevel[level];
    }

    public override void Act()
    {
        base.Act();
        buttonCooldown.SetTimer(cooldownPerLevel[level]);
        endurance.Value = endurance.maxValue;
    }
}
