/*
 * Sprint toggle that multiplies move speed and spends endurance. Enable multiplies each listed
 * MoveAbility's speedMultiplyer by the factor for the current level and starts the line and trail
 * effects. Disable divides by the same factor and stops the effects. Act drains endurance while
 * sprinting, and once endurance is at or below zero it disables the button and ends the sprint.
 */
using UnityEngine;
using UnityEngine.UI;

public class SprintAbility : PassiveAbility
{
    bool isSprintActivated = false;
    public Button button;
    public float[] perLevelSpeedMultipliers;

    [SerializeField]
    MoveAbility[] moveAbilitys;
    Endurance endurance;

    float startTime;

    public ParticleSystem leftLine;
    public ParticleSystem rightLine;

    public TrailRenderer leftTrail;
    public TrailRenderer rightTrail;

    public float enduranceDecrease = 5;

    protected override void Start()
    {
        base.Start();

        endurance = GetAbility<Endurance>();
    }

    public void Enable()
    {
        // Ignored while already sprinting, so the factor is never applied twice.
        if (isSprintActivated == false && endurance.Value > 0)
        {
            isSprintActivated = true;

            if (moveAbilitys.Length > 1)
            {
                for (int i = 0; i < moveAbilitys.Length; i++)
                {
                    // Example: factor 1.5 turns a multiplier of 1 into 1.5 and Disable divides it
                    // back, so level must stay the same between Enable and Disable.
                    moveAbilitys[i].speedMultiplyer *= perLevelSpeedMultipliers[level];
                }
            }
            else
            {
                moveAbilitys[0].speedMultiplyer *= perLevelSpeedMultipliers[level];
            }


            if (leftLine != null)
            {
                leftLine.Play();
            }
            if (rightLine != null)
            {
                rightLine.Play();
            }

            if (leftTrail != null)
            {
                // A trail time of 2 shows the trails; Disable sets it to 0 to hide them.
                leftTrail.time = 2;
            }

            if (rightTrail != null)
            {
                rightTrail.time = 2;
            }
        }
    }

    public void Disable()
    {
        if (isSprintActivated)
        {
            if (moveAbilitys.Length > 1)
            {
                for (int i = 0; i < moveAbilitys.Length; i++)
                {
                    moveAbilitys[i].speedMultiplyer /= perLevelSpeedMultipliers[level];
                }
            }
            else
            {
                moveAbilitys[0].speedMultiplyer /= perLevelSpeedMultipliers[level];
            }

            active = false;

            if (leftLine != null)
            {
                leftLine.Stop();
            }
            if (rightLine != null)
            {
                rightLine.Stop();
            }

            if (leftTrail != null)
            {
                leftTrail.time = 0;
            }

            if (rightTrail != null)
            {
                rightTrail.time = 0;
            }
        }
        isSprintActivated = false;
    }

    public override void Act()
    {
        base.Act();

        if(inMenu)
        {
            return;
        }

        // Example: enduranceDecrease 5 and refreshTime 0.1 drain 0.5 per Act; Endurance.Change
        // drops the drain while Endurance has deactivators.
        if (isSprintActivated)
            endurance.Change(-enduranceDecrease * refreshTime);
        // Also runs when not sprinting, so the button stays interactive only while endurance is
        // positive.
        if (endurance.Value <= 0)
        {
            button.interactable = false;
            Disable();
        }
        else
        {
            button.interactable = true;
        }
    }
}
