/*
 * Exercises combat on a freshly built Level: each test resets the engine, seeds Random with 1,
 * stores the MissionsMode pref, builds the level and runs it for a short while before acting.
 * Actions go through Level.Tap, time moves on through Engine.Run or Engine.Step, and results are
 * read from abilities fetched by type on the player or on an animal. Engine and Level are reached
 * through static calls, and the assembly runs its tests one at a time, so each test starts from
 * Engine.Reset rather than from anything a previous test left behind.
 */
using System.Linq;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class CombatTests {
    static Level Begin(bool flyer = false, int missionsMode = 0) {
        Engine.Reset();
        // A fixed seed makes the random parts of Level.Build come out the same on every run, so
        // positions and picks the asserts depend on repeat.
        Random.InitState(1);
        // Written before Level.Build so the build sees the mode; 0 is the free mode and 1 turns on
        // mission tasks, as the kill-task theory uses it.
        PlayerPrefs.SetInt("MissionsMode", missionsMode);
        Level level = Level.Build(flyer);
        Engine.Run(0.1f);
        return level;
    }

    /// <summary>Puts the animal just ahead of the player, inside its reach.</summary>
    static Health Near(Level level, Animal animal) {
        animal.transform.position = level.player.transform.position + new Vector3(0, 0, 2.5f);
        Engine.Run(0.1f);
        return animal.GetAbility<Health>();
    }

    /// <summary>
    /// Shorthand for an ability on the player.
    /// </summary>
    static T Of<T>(Level level) where T : Ability => level.player.GetAbility<T>();

    [Fact]
    public void AttackHurtsAnEnemyInReachAgainOnlyAfterItsCooldown() {
        Level level = Begin();
        // With nothing in reach the first tap reports failure, so the later true result comes from
        // moving the deer in.
        Assert.False(level.Tap("Attack"));
        Health deer = Near(level, level.peaceful);

        Assert.True(level.Tap("Attack"));
        // This second tap falls inside the cooldown, so the deer stays at 20 and not 10.
        level.Tap("Attack");
        // The deer starts at 30 and one hit takes 10; the enemy bar then shows 20 / 30 = 2/3.
        Assert.Equal(20, deer.Value);
        Assert.Equal(2 / 3f, Of<AttackAbility>(level).enemyHealthBar.FillAmount, 3);
        // Waiting 1.05 s lets the cooldown lapse, so the next tap lands and takes the deer from 20
        // to 10.
        Engine.Run(1.05f);
        level.Tap("Attack");
        Assert.Equal(10, deer.Value);
    }

    [Fact]
    public void SuperAttackSpendsEnduranceOnTwoAndAHalfTimesTheDamage() {
        Level level = Begin();
        Health deer = Near(level, level.peaceful);

        Assert.True(level.Tap("SuperAttack"));

        // 2.5 times the plain hit of 10 is 25, so the deer drops from 30 to 5, and the attack
        // costs 25 of the player's 100 endurance.
        Assert.Equal(5, deer.Value);
        Assert.Equal(75, Of<Endurance>(level).Value);
        // A kill by the super attack leaves nothing to attack.
        level.Tap("SuperAttack");
        Engine.Run(0.04f);
        // The || stops at the first success, so all three taps must fail for the assert to pass.
        Assert.False(level.Tap("Attack") || level.Tap("SuperAttack") || level.Tap("Poison"));
    }

    [Fact]
    public void SuperAttackWithoutEnoughEnduranceDoesNothing() {
        Level level = Begin();
        Health deer = Near(level, level.peaceful);
        // One below the 25 the super attack costs, so neither the deer's 30 nor the endurance may
        // change.
        Of<Endurance>(level).Value = 24;

        level.Tap("SuperAttack");

        Assert.Equal(30, deer.Value);
        Assert.Equal(24, Of<Endurance>(level).Value);
    }

    [Theory]
    [InlineData("SuperAttack")]
    [InlineData("Poison")]
    public void AMealEatenInReachDoesNotStopTheNextAttack(string button) {
        Level level = Begin();
        // Walking forward for a second brings the player to the meal, and 2.5 s of eating finishes
        // it before the deer is moved in.
        CrossPlatformInputManager.SetAxis("Vertical", 1);
        Engine.Run(1);
        CrossPlatformInputManager.SetAxis("Vertical", 0);
        level.Tap("Eat");
        Engine.Run(2.5f);
        Health deer = Near(level, level.peaceful);

        level.Tap(button);
        Engine.Run(1.05f);

        // A meal that is gone leaves a null entry in the trigger's collided list; the test
        // requires that entry to be there, so the attack that follows has to run with it.
        Assert.True(level.player.GetComponentInChildren<PlayerTriggerCollider>().collidedObjects.Exists(o => o == null));
        Assert.True(deer.Value < 30);
    }

    [Fact]
    public void PoisonTicksTheLevelsDamageWithAParticleEachTick() {
        Level level = Begin();
        Health deer = Near(level, level.peaceful);

        Assert.True(level.Tap("Poison"));
        // Poison costs 10 endurance (100 to 90) and 25 of the poison stat (100 to 75).
        Assert.Equal(90, Of<Endurance>(level).Value);
        Assert.Equal(75, Of<PoisonStat>(level).Value);
        Engine.Run(2.05f);

        // Two ticks in 2.05 s take 2 each, 30 to 26, and each tick spawns one particle clone.
        Assert.Equal(26, deer.Value);
        Assert.Equal(2, Object.FindObjectsOfType<Transform>().Count(t => t.name == "PoisonParticle(Clone)"));
    }

    [Fact]
    public void ANewPoisonReplacesTheRunningOne() {
        Health deer = Begin().peaceful.GetAbility<Health>();

        // The deer ends at 24, 6 below its 30, after the second poison takes over from the first
        // partway through.
        deer.PoisonDamage(3, 1, 5);
        Engine.Run(1.5f);
        deer.PoisonDamage(1, 1, 1);
        Engine.Run(2.2f);

        Assert.Equal(24, deer.Value);
    }

    [Fact]
    public void RoarRefillsEnduranceAndCoolsDownForTheLevelsTime() {
        Level level = Begin();
        Of<Endurance>(level).Value = 10;

        Assert.True(level.Tap("Roar"));

        // Endurance goes from 10 back to 100, and the cooldown label reads the level's 30 right
        // after the roar.
        Assert.Equal(100, Of<Endurance>(level).Value);
        Assert.False(level.Tap("Roar"));
        Assert.Equal("30", level.buttons["Roar"].GetComponentInChildren<btnCd>().timerText.text);
    }

    [Fact]
    public void AnAggressiveAnimalChasesThePlayerAndBitesInReach() {
        Level level = Begin();
        // The predator starts 6 units west of the player; after 2.5 s it has to be within 3 units
        // and have bitten once, 100 to 95.
        level.predator.transform.position = new Vector3(-6, 0, 0);

        Engine.Run(2.5f);

        Assert.Same(level.player.transform, level.predator.pathFindAbility.target);
        Assert.True(level.predator.transform.position.magnitude < 3);
        Assert.Equal(95, Of<Health>(level).Value);
    }

    [Fact]
    public void AChaseEndsOnceThePlayerIsLetItGoRadiusFromWhereItBegan() {
        Level level = Begin();
        Bot lynx = level.predator;
        var chase = lynx.GetAbility<AgressiveAbility>();
        lynx.transform.position = new Vector3(0, 0, 19);
        Engine.Run(0.1f);
        // Placed first at z 19 and then moved out to z 60; by then the chase has to be running, so
        // the end of the chase below is due to the player's move.
        lynx.transform.position = new Vector3(0, 0, 60);
        Engine.Run(0.1f);
        Assert.True(chase.activated);

        level.player.transform.position = new Vector3(0, 0, -17);
        Engine.Run(0.1f);

        Assert.False(chase.activated);
        // Once the chase ends, the lynx's path target goes back to its own transform.
        Assert.Same(lynx.transform, lynx.pathFindAbility.target);
    }

    [Fact]
    public void AChaseNeverStartsOnASleepingPlayer() {
        Level level = Begin();
        // Sleep is offered only at the den, so the player is moved there first.
        level.player.transform.position = level.home.transform.position;
        Engine.Run(0.1f);
        Assert.True(level.Tap("Sleep"));

        level.predator.transform.position = level.home.transform.position + new Vector3(0, 0, 5);
        Engine.Run(0.5f);

        Assert.False(level.predator.GetAbility<AgressiveAbility>().activated);
    }

    [Fact]
    public void WaterDrownsThePlayerOneAContactAndKillsOtherAnimalsAtOnce() {
        Level level = Begin();
        Health health = Of<Health>(level), deer = level.peaceful.GetAbility<Health>();
        // Three health points, one lost per contact with the water: the first step takes 3 to 2,
        // the deer dies at once, and the next 0.04 s take the rest.
        health.Value = 3;
        level.player.transform.position = new Vector3(-7.4f, 0, 0);
        level.peaceful.transform.position = new Vector3(-10, 0, 2);

        Engine.Step(0.02f);
        Assert.Equal(2, health.Value);
        Assert.Equal(0, deer.Value);
        Engine.Run(0.04f);

        Assert.Equal(0, health.Value);
        Assert.Equal("You drowned!", level.gameManager.infoText.text);
        Assert.True(level.player.animator.GetBool("dead"));
        Assert.True(level.gameManager.losePanel.activeSelf);
        Assert.Equal(RigidbodyConstraints.FreezeAll, level.player.rb.constraints);
        // A drowned player is frozen in place and has every ability switched off.
        Assert.DoesNotContain(level.player.abilities, a => a.active);
    }

    [Fact]
    public void ResurrectionInFlightLandsWithEveryAbilityAFreeBodyAndFullHealth() {
        Level level = Begin(true);
        level.Tap("Fly");
        Engine.Run(0.5f);
        Health health = Of<Health>(level);
        // Damage far above the maximum kills the player in mid-flight.
        health.ApplyDamage(1000, true);

        health.Resurrect();
        Engine.Run(1.5f);

        Assert.Equal(health.maxValue, health.Value);
        Assert.False(level.player.animator.GetBool("dead"));
        Assert.Equal(RigidbodyConstraints.FreezeRotation, level.player.rb.constraints);
        Assert.Equal(0, level.player.transform.position.y, 1);
        Assert.True(Of<WallMoveAbility>(level).active);
        // Health must not stay in any deactivator list, or abilities it turned off at death would
        // stay off after resurrection; the Roar tap checks this.
        Assert.All(level.player.abilities, a => Assert.DoesNotContain(health, a.deactivators));
        Assert.True(level.Tap("Roar"));
    }

    [Theory]
    [InlineData(0, 0.5f)]
    [InlineData(1, 0)]
    public void AHitFlashesTheDamageFaderClearIn03SecondsBeforeTheLastStage(int stage, float halfway) {
        Level level = Begin();
        // Stage 0 still shows alpha near 0.5 after 0.16 s, while stage 1 is already near 0; by
        // 0.32 s both are at 0.
        Of<RiseAbillity>(level).selected = stage;

        Of<Health>(level).ApplyDamage(1, true);
        Engine.Run(0.16f);
        Assert.Equal(halfway, level.ui.damageFader.color.a, 1);
        Engine.Run(0.16f);

        Assert.Equal(0, level.ui.damageFader.color.a);
    }

    /// <summary>The flyer, with the pursuer's rest count of 15 s shortened to one second.</summary>
    static Level Flyer() {
        Level level = Begin(true);
        // Writes the private field through the Level.Set helper, so the pursuer shows up after
        // about one second.
        Level.Set(Of<EnemySummonerAbility>(level), "timeForSummon", 1f);
        return level;
    }

    [Fact]
    public void APursuerComesFromBehindTheCameraAfterARestOnTheGround() {
        Level level = Flyer();
        Engine.Run(0.9f);
        // At 0.9 s no pursuer exists; by 1.1 s one has spawned.
        Assert.Null(Object.FindObjectOfType<SpecialBot>());

        Engine.Run(0.2f);

        SpecialBot pursuer = Object.FindObjectOfType<SpecialBot>();
        Transform eye = Camera.main.transform;
        // The spawn point is 15 units behind the camera and 3 up, within 0.5 units.
        Assert.True(Vector3.Distance(eye.position - eye.forward * 15 + Vector3.up * 3, pursuer.transform.position) < 0.5f);
        Assert.Same(level.player.transform, pursuer.pathFindAbility.target);
        // The pursuer is kept out of the bot manager's list and gets no map mark.
        Assert.DoesNotContain(pursuer, level.botManager.bots);
        Assert.Null(pursuer.mapMark);
    }

    [Fact]
    public void TakingOffRestartsTheCountAndADeadPursuerIsBroughtBack() {
        Level level = Flyer();
        Engine.Run(1.1f);
        Health pursuer = Object.FindObjectOfType<SpecialBot>().GetAbility<Health>();
        // The pursuer is killed before take-off, so the full health at the end can only come from
        // it being brought back.
        pursuer.ApplyDamage(1000, true);

        level.Tap("Fly");
        Engine.Run(1);
        level.Tap("Fly");
        while (Of<FlyLandToggle>(level).falling) Engine.Step(0.02f);
        Engine.Run(0.9f);
        // After 0.9 s on the ground the pursuer is still dead; at 1.1 s it is back at full health.
        Assert.Equal(0, pursuer.Value);
        Engine.Run(0.2f);

        Assert.Equal(pursuer.maxValue, pursuer.Value);
    }

    [Fact]
    public void FiveBossesAppearAtFiveDifferentSpawnsWithRedMarks() {
        Level level = Begin();

        Animal[] bosses = Object.FindObjectsOfType<BossAbility>().Select(b => b.animal).ToArray();

        // Each boss is matched to the spawn within 0.1 units of it; sorted, the indices must be 0
        // to 4, so a boss off every spawn (index -1) or two bosses on the same spawn fail the
        // check.
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, bosses.Select(b => System.Array.FindIndex(level.points.bossSpawns, s => Vector3.Distance(s.position, b.transform.position) < 0.1f)).OrderBy(i => i));
        Assert.All(bosses, b => Assert.Equal(Color.red, b.mapMark.GetComponentInChildren<Renderer>().material.color));
        Assert.All(bosses, b => Assert.Same(level.gameManager.mapMarksContainer, b.mapMark.transform.parent));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(7)]
    [InlineData(8)]
    public void AKillAdvancesItsKillTaskAndLeavesTheBodyOnLayer24WithItsMarkOff(int task) {
        Level level = Begin(false, 1);
        Mission.Instance.currentTask = task;
        // Task 1 uses the deer, task 7 the predator and task 8 a boss, each killed with damage far
        // above its health.
        Animal prey = task == 1 ? level.peaceful : task == 7 ? level.predator : Object.FindObjectOfType<BossAbility>().animal;

        prey.GetAbility<Health>().ApplyDamage(1000, true);

        Assert.Equal(task + 1, Mission.Instance.currentTask);
        Assert.Equal(24, prey.gameObject.layer);
        // Passes whether the mark was removed or only hidden.
        Assert.False(prey.mapMark != null && prey.mapMark.activeSelf);
    }
}
