/*
 * Covers feeding, drinking, sleeping and carrying food. Build resets the engine, may switch
 * missions mode on, builds a walking level, places the player and runs one short frame; tests then
 * walk with the Vertical axis, tap buttons and check stats, UI, positions and food objects. A
 * destroyed Food compares equal to null through UnityEngine.Object's == operator, which is how the
 * tests see that a meal is used up. Shown reads activeInHierarchy, so a button under a hidden
 * parent also counts as not shown.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class FeedingTests {
    Level level;

    /// <summary>
    /// The player is placed before the first frame runs, so triggers are set up from that spot.
    /// </summary>
    void Build(float x = 0, float z = 0, bool missions = false) {
        Engine.Reset();
        // Only ever sets the pref to 1; the false case relies on the value that is already stored.
        if (missions) PlayerPrefs.SetInt("MissionsMode", 1);
        level = Level.Build(false);
        level.player.transform.position = new Vector3(x, 0, z);
        Engine.Run(0.02f);
    }

    static void Walk(float speed, float seconds) {
        // Walk leaves the axis at 0, so later frames do not keep moving the player.
        CrossPlatformInputManager.SetAxis("Vertical", speed);
        Engine.Run(seconds);
        CrossPlatformInputManager.SetAxis("Vertical", 0);
    }

    T Ab<T>() where T : Ability => level.player.GetAbility<T>();

    bool Shown(string button) => level.buttons[button].gameObject.activeInHierarchy;

    [Fact]
    public void EatingTheMeatFillsTheStatsPaysAndUsesItUp() {
        Build();
        Food meat = level.food[0];
        // The three stats start at 50, so the gains from half a meal show up in the ranges below.
        Ab<Health>().Value = Ab<Satiety>().Value = Ab<PoisonStat>().Value = 50;
        Walk(1, 1);
        Assert.True(level.Tap("Eat"));
        Engine.Run(1);
        Assert.True(level.ui.progressPanel.activeSelf);
        Assert.Equal(meat.progress, level.ui.progressBar.FillAmount);
        // About half the meal after 1 s; the ranges allow for the frame steps.
        Assert.InRange(meat.progress, 0.45f, 0.55f);
        Assert.InRange(Ab<Health>().Value, 59, 65);
        Assert.InRange(Ab<Satiety>().Value, 59, 74);
        Assert.InRange(Ab<PoisonStat>().Value, 55, 59);
        Engine.Run(1.2f);
        Assert.True(meat == null);
        // The finished meat pays 20 and its Eat button goes away.
        Assert.Equal("20", level.gameManager.moneyText.text);
        Assert.False(Shown("Eat"));
    }

    [Theory]
    [InlineData(4, -7.5f, false, "50", 0)]
    [InlineData(0, 2, true, "70", 1)]
    public void HoneyPaysItsRewardAndMissionModeAdvancesTheEatTask(float x, float z, bool missions, string money, int task) {
        Build(x, z, missions);
        Assert.True(level.Tap("Eat"));
        Engine.Run(2.2f);
        Assert.Equal(money, level.gameManager.moneyText.text);
        Assert.Equal(task, Mission.Instance.currentTask);
    }

    [Fact]
    public void PartlyEatenFoodCarriesOnFromItsProgress() {
        Build(0, 2);
        Food meat = level.food[0];
        level.Tap("Eat");
        Engine.Run(0.5f);
        // Backing off for a second takes the player out of reach and hides Eat, while the eaten
        // share stays on the meat.
        Walk(-1, 1);
        float progress = meat.progress;
        Assert.InRange(progress, 0.4f, 0.55f);
        Assert.False(Shown("Eat"));
        Walk(1, 0.3f);
        Assert.True(level.Tap("Eat"));
        // The bar is 100 wide when full, so its width must be the saved progress times 100.
        Assert.Equal(progress * 100, level.ui.progressBar.bar.rectTransform.sizeDelta.x, 3);
        // Only the other half is left, so 1.2 s is enough to finish the meat.
        Engine.Run(1.2f);
        Assert.True(meat == null);
    }

    [Theory]
    [InlineData(50, 60)]
    [InlineData(95, 100)]
    public void DrinkingAddsATenthOfThirstUpToTheMaximumAndHoldsMovementBack(float before, float after) {
        Build(-6, 0);
        Thirst thirst = Ab<Thirst>();
        thirst.Value = before;
        Assert.True(level.Tap("Drink"));
        Assert.Equal(after, thirst.Value);
        Assert.True(level.player.animator.GetBool("drink"));
        Walk(1, 1);
        // A free walk covers about 2 units in a second, so ending near z 1 shows that the drink
        // held movement back for part of that second.
        Assert.InRange(level.player.transform.position.z, 0.9f, 1.1f);
    }

    [Fact]
    public void SleepingAtTheDenFadesOutStopsTimeAndWakesRested() {
        Build(0, -9.5f);
        Ab<Health>().Value = Ab<Sleepinness>().Value = 40;
        Assert.True(level.Tap("Sleep"));
        // Sleeping moves the player into the den at (0, 1, -12).
        Assert.Equal(new Vector3(0, 1, -12), level.player.transform.position);
        Engine.Run(1.6f);
        Assert.Equal(0, Time.timeScale);
        // After 1.6 s the screen is faded out and time is stopped.
        Assert.Equal(1, level.ui.fader.color.a);
        Assert.False(Shown("Jump"));
        Engine.Run(7.5f);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, level.ui.fader.color.a);
        Assert.Equal(100, Ab<Sleepinness>().Value, 0);
        Assert.Equal(100, Ab<Health>().Value);
        Assert.True(Shown("Jump") && Shown("Sleep"));
        // After waking, SuperAttack is still not offered while Jump and Sleep are.
        Assert.False(Shown("SuperAttack"));
    }

    [Fact]
    public void LeavingOneOfTwoDensLeavesSleepToTheOther() {
        Build(0, -9.5f);
        // A second den at z -8 also covers the player at z -9.5.
        GameObject second = Object.Instantiate(level.home, new Vector3(0, 0, -8), Quaternion.identity);
        Engine.Run(0.1f);
        // Taking the first den away must not hide Sleep while the second still covers the player.
        level.home.transform.position = new Vector3(0, 0, -30);
        Engine.Run(0.1f);
        Assert.True(Shown("Sleep"));
        second.transform.position = new Vector3(0, 0, 30);
        Engine.Run(0.1f);
        Assert.False(Shown("Sleep"));
    }

    [Fact]
    public void LowSleepinessPutsTheAnimalToSleepWhereItIs() {
        Build();
        Ab<Health>().Value = 40;
        // Just above 5, so within the first second of running it drops far enough to put the
        // animal to sleep where it stands.
        Ab<Sleepinness>().Value = 5.1f;
        Engine.Run(1);
        Assert.False(Shown("Jump"));
        Engine.Run(8);
        // After 9 s, sleepiness is about 35 and health is full, with the player at the same spot.
        Assert.InRange(Ab<Sleepinness>().Value, 34.5f, 35);
        Assert.Equal(100, Ab<Health>().Value);
        Assert.Equal(Vector3.zero, level.player.transform.position);
        Assert.True(Shown("Jump"));
        Assert.False(Shown("Sleep"));
    }

    [Fact]
    public void GrabbingCarriesTheMeatInTheMouthUntilItIsDropped() {
        Build(0, 2);
        Food meat = level.food[0];
        AttackAbility attack = Ab<AttackAbility>();
        Assert.True(level.Tap("Grab"));
        Walk(1, 1);
        // The meat rides in the mouth, 0.5 up and in front of the player at z 5.1, as a trigger so
        // it does not push against the body.
        Assert.Equal(new Vector3(0, 0.5f, 5.1f), meat.transform.position);
        Assert.True(meat.GetComponent<BoxCollider>().isTrigger);
        // Carrying food puts GrabAbility among the attack's deactivators, and dropping it takes it
        // out again.
        Assert.Contains(Ab<GrabAbility>(), attack.deactivators);
        Assert.True(level.Tap("Grab"));
        Engine.Run(0.5f);
        // Dropped, the meat falls to the ground and becomes solid again.
        Assert.Equal(new Vector3(0, 0, 5.1f), meat.transform.position);
        Assert.False(meat.GetComponent<BoxCollider>().isTrigger);
        Assert.Empty(attack.deactivators);
    }

    [Fact]
    public void AFoodEatenInReachIsSkippedWhenTheGrabTargetLeaves() {
        Build(0, 2);
        Food target = level.food[1], other = level.food[3];
        Assert.True(level.Tap("Eat"));
        Engine.Run(2.4f);
        // The first meal is eaten, leaving a destroyed entry for the grab logic to step over.
        Assert.True(level.food[0] == null);
        level.ghost.transform.position = new Vector3(0, 0, -8);
        target.transform.position = new Vector3(-1, 0.5f, 4);
        Engine.Run(0.1f);
        other.transform.position = new Vector3(1, 0.5f, 4);
        Engine.Run(0.1f);
        // The target is moved far out of reach in one jump, and the next frames must not throw
        // while the target list changes.
        target.transform.position = new Vector3(-40, 0.5f, 4);
        Assert.DoesNotContain("Exception", FlightTests.Errors(() => Engine.Run(0.1f)));
        Assert.True(level.Tap("Grab"));
        // The grab then takes the food still in reach.
        Assert.Same(other, Ab<GrabAbility>().foodInMouth);
    }

    [Fact]
    public void AnotherAnimalCarriesFoodWithNoButtonToShow() {
        Build();
        Bot she = level.female;
        // A GrabAbility is put together by hand on the female bot; it has no button, and the
        // frames after the grab must run without it.
        GrabAbility grab = new GameObject("GrabAbility").AddComponent<GrabAbility>();
        grab.transform.SetParent(she.transform);
        grab.animal = she;
        grab.triggerCollider = she.GetComponentInChildren<PlayerTriggerCollider>();
        grab.mouth = she.transform;
        // Put within reach of the female so that Act finds it.
        level.food[0].transform.position = new Vector3(-5, 0, -3.5f);
        Engine.Run(0.1f);
        grab.Act();
        Assert.Same(level.food[0], grab.foodInMouth);
        Assert.DoesNotContain("Exception", FlightTests.Errors(() => Engine.Run(0.1f)));
    }

    [Theory]
    [InlineData(3, false)]
    [InlineData(1, true)]
    public void FoodBiggerThanThePlayerOrCantBeGrabedIsNotTaken(float size, bool cantBeGrabed) {
        Build();
        level.food[0].size = size;
        level.food[0].cantBeGrabed = cantBeGrabed;
        Walk(1, 1);
        // The food can still be eaten, so only the grab is refused.
        Assert.True(Shown("Eat"));
        Assert.False(level.Tap("Grab"));
    }

    [Fact]
    public void AKilledDeerBecomesFoodToCarryAndEat() {
        Build(6, 5.8f);
        Bot deer = level.peaceful;
        // At 10 health one plain hit of 10 kills the deer, which then carries the food tag.
        deer.GetAbility<Health>().Value = 10;
        Assert.True(level.Tap("Attack"));
        Engine.Run(0.1f);
        Assert.Equal("food", deer.tag);
        Assert.True(level.Tap("Grab"));
        Engine.Run(0.1f);
        // Grabbed, the deer's body is parented to the player's mouth.
        Assert.Equal(Ab<GrabAbility>().mouth, deer.transform.parent);
        // Dropped first, then eaten like any food; it pays 20 once used up.
        Assert.True(level.Tap("Grab"));
        Assert.True(level.Tap("Eat"));
        Engine.Run(2.4f);
        Assert.True(deer == null);
        Assert.Equal("20", level.gameManager.moneyText.text);
    }

    [Fact]
    public void FoodBroughtBesideAKilledDeerStaysTheMeal() {
        Build(6, 5.8f);
        level.peaceful.GetAbility<Health>().Value = 10;
        Assert.True(level.Tap("Attack"));
        Engine.Run(0.1f);
        Food meat = level.food[0];
        // The meat is moved beside the dead deer; the eat target must stay on the meat.
        meat.transform.position = new Vector3(4.8f, 0, 6.5f);
        Engine.Run(0.1f);
        Assert.Same(meat, Ab<EatAbility>().food);
    }
}
