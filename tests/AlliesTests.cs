/*
 * Plays a built level's allies and young through helpers that stack. Go teleports the player and
 * runs a tenth of a second. Recruit goes to (-4, -4) and taps Group. Birth recruits, goes to (0,
 * -11), taps MakeChild and waits 6.2 s. The asserts read PlayerPrefs counters, the mission's
 * currentTask, the info text, path targets and distances from Gap, some after Relaunch has rebuilt
 * the level from the saved prefs.
 */
using System.IO;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;
using Object = UnityEngine.Object;

public class AlliesTests {
    static Level Launch(int missions = 0) {
        Engine.Reset();
        // MissionsMode is written after Reset and before Build; the tests that pass 1 then check
        // Mission.Instance and the mission_ counters.
        PlayerPrefs.SetInt("MissionsMode", missions);
        Level level = Level.Build(false);
        Engine.Step(0.02f);
        return level;
    }

    /// <summary>Quits and starts again with the saved PlayerPrefs, as play does.</summary>
    static Level Relaunch() {
        // The temporary file only carries the prefs across Reset and is deleted once LoadPrefs has
        // read it back.
        string path = Path.GetTempFileName();
        Engine.SavePrefs(path);
        Engine.Reset();
        Engine.LoadPrefs(path);
        File.Delete(path);
        Level level = Level.Build(false);
        Engine.Run(0.1f);
        return level;
    }

    static void Go(Level level, float x, float z) {
        level.player.transform.position = new Vector3(x, 0, z);
        Engine.Run(0.1f);
    }

    static float Gap(Component a, Component b) {
        return Vector3.Distance(a.transform.position, b.transform.position);
    }

    static AllyAbility Recruit(Level level) {
        Go(level, -4, -4);
        Assert.True(level.Tap("Group"));
        return level.female.GetAbility<AllyAbility>();
    }

    static ChildAbility[] Birth(Level level) {
        Recruit(level);
        Go(level, 0, -11);
        Assert.True(level.Tap("MakeChild"));
        Engine.Run(6.2f);
        // In this stub FindObjectsOfType sees components on active objects only, so young that are
        // switched off are not returned.
        return Object.FindObjectsOfType<ChildAbility>();
    }

    /// <summary>
    /// Each round drops a copy of the first entry of level.food 1.2 units in front of the player,
    /// and both Grab taps must succeed, with a tenth of a second run after each step.
    /// </summary>
    static void Feed(Level level, int times) {
        Transform player = level.player.transform;
        for (int i = 0; i < times; i++) {
            Object.Instantiate(level.food[0].gameObject, player.position + player.forward * 1.2f, Quaternion.identity);
            Engine.Run(0.1f);
            Assert.True(level.Tap("Grab"));
            Engine.Run(0.1f);
            Assert.True(level.Tap("Grab"));
            Engine.Run(0.1f);
        }
    }

    static void Walk(float seconds) {
        // Vertical at 1 holds forward input for the given time; it is set back to 0 so later runs
        // don't keep walking.
        CrossPlatformInputManager.SetAxis("Vertical", 1);
        Engine.Run(seconds);
        CrossPlatformInputManager.SetAxis("Vertical", 0);
    }

    [Fact]
    public void GroupTapMakesTheFemaleAFollowingAlly() {
        Level level = Launch();
        AllyAbility she = Recruit(level);

        Assert.True(she.isAlly);
        Assert.False(level.female.GetAbility<PeacefulAbility>().active);
        Assert.DoesNotContain(level.female, level.botManager.bots);
        // Outside mission mode the recruit is counted in alliesCount.
        Assert.Equal(1, PlayerPrefs.GetInt("alliesCount"));
        Assert.Equal("You've got a new animal in your group!", level.gameManager.infoText.text);
        Walk(3);
        // After three seconds of walking she is still within 2.5 units, so she has followed.
        Assert.InRange(Gap(level.female, level.player), 0, 2.5f);
    }

    [Fact]
    public void AnotherCandidateTakesOverWhenOneLeavesAndAFullGroupIsTurnedAway() {
        Level level = Launch();
        // A second candidate near (-4, -4); once the first one found is moved 20 units away, the
        // Group tap must take the other.
        Object.Instantiate(level.gamePrefabs.allys[0], new Vector3(-3, 0, -5), Quaternion.identity);
        Go(level, -4, -4);
        GetAllysAbility group = level.player.GetAbility<GetAllysAbility>();
        Animal first = group.ally.animal;
        first.transform.position += Vector3.back * 20;
        Engine.Run(0.1f);

        Assert.True(level.Tap("Group"));
        Assert.NotEqual(first, Assert.Single(group.allies).animal);
        first.transform.position -= Vector3.back * 20;
        Engine.Run(0.1f);
        // Back in range with one member already in the group, the second tap gets the shop message
        // and the first candidate stays out.
        Assert.True(level.Tap("Group"));
        Assert.Equal("Upgrade your group ability in shop to get more animals!", level.gameManager.infoText.text);
        Assert.False(first.GetAbility<AllyAbility>().isAlly);
        Assert.Single(group.allies);
    }

    [Fact]
    public void MissionsKeepTheirOwnCountAndLosingTheFemaleBeforeHomeRestartsTheMission() {
        Level level = Launch(1);
        // Task 2 is set by hand; recruiting moves it to 3 and counts in mission_alliesCount
        // instead of alliesCount.
        Mission.Instance.currentTask = 2;
        AllyAbility she = Recruit(level);

        Assert.Equal(3, Mission.Instance.currentTask);
        Assert.Equal(1, PlayerPrefs.GetInt("mission_alliesCount"));
        Assert.Equal(0, PlayerPrefs.GetInt("alliesCount"));
        // Putting her at the water's position loses her before home; the mission falls back to
        // task 0 and its count to 0.
        she.animal.transform.position = level.water.transform.position;
        Engine.Run(0.1f);
        Assert.Equal(0, Mission.Instance.currentTask);
        Assert.Equal(0, PlayerPrefs.GetInt("mission_alliesCount"));
    }

    [Fact]
    public void SavedGroupComesBackBesideThePlayerAndFollows() {
        Recruit(Launch());
        Level level = Relaunch();

        AllyAbility ally = Assert.Single(level.player.GetAbility<GetAllysAbility>().allies);
        Assert.True(ally.isAlly);
        Assert.Equal(Animal.Side.Ally, ally.animal.side);
        // Right after the relaunch the restored ally stands within 1 unit of the player.
        Assert.InRange(Gap(ally.animal, level.player), 0, 1);
        Walk(3);
        Assert.InRange(Gap(ally.animal, level.player), 0, 2.5f);
    }

    [Fact]
    public void AllyFightsAChasingPredatorThenFollowsAgain() {
        Level level = Launch();
        level.ghost.gameObject.SetActive(false); // the female fights alone
        AllyAbility she = Recruit(level);
        Health lynx = level.predator.GetAbility<Health>();
        lynx.Value = 10; // two of her bites
        level.predator.transform.position = new Vector3(-4, 0, 4);
        Engine.Run(1);

        // One second after the lynx is put at (-4, 0, 4), her path target is the lynx.
        Assert.Equal(level.predator.transform, she.GetAbility<PathFindAbility>().target);
        Engine.Run(4);
        Assert.Equal(0, lynx.Value);
        // With the lynx at 0 health, moving the player to (6, -4) makes the player her target
        // again.
        Go(level, 6, -4);
        Assert.Equal(level.player.transform, she.GetAbility<PathFindAbility>().target);
    }

    [Fact]
    public void DeadAllyLeavesTheGroup() {
        Level level = Launch();
        AllyAbility she = Recruit(level);
        she.animal.transform.position = level.water.transform.position;
        Engine.Run(0.1f);

        Assert.Empty(level.player.GetAbility<GetAllysAbility>().allies);
        Assert.Equal(0, PlayerPrefs.GetInt("alliesCount"));
    }

    [Fact]
    public void BirthAtHomeBringsYoungAndSendsTheFemaleHome() {
        Level level = Launch();
        ChildAbility[] young = Birth(level);

        // Two young lie within 0.5 of home, the group is empty, the female heads home, money reads
        // 100 and the count has moved from alliesCount to childsCount.
        Assert.Equal(2, young.Length);
        foreach (ChildAbility child in young) Assert.InRange(Gap(child.animal, level.home.transform), 0, 0.5f);
        Assert.Empty(level.player.GetAbility<GetAllysAbility>().allies);
        Assert.Equal(level.home.transform, level.female.GetAbility<PathFindAbility>().target);
        Assert.Equal(100, PlayerPrefs.GetInt("money"));
        Assert.Equal("Feed your childs 4 times", level.gameManager.infoText.text);
        Assert.True(level.player.GetAbility<MakeChildAbility>().childsTimerBar.gameObject.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("alliesCount"));
        Assert.Equal(2, PlayerPrefs.GetInt("childsCount"));
    }

    [Fact]
    public void FourthFeedingGrowsOneYoungThatThenJoinsTheGroup() {
        Level level = Launch(1);
        // Task 4 is set by hand; the birth moves it to 5, and straight after it a Group tap fails.
        Mission.Instance.currentTask = 4;
        ChildAbility[] young = Birth(level);
        Assert.Equal(5, Mission.Instance.currentTask);
        Assert.False(level.Tap("Group"));
        int money = PlayerPrefs.GetInt("money");
        Engine.Run(1);
        Feed(level, 1);
        // One feeding a second after the birth leaves the second young's childsBirthTime within
        // 0.3 s of now.
        Assert.InRange(Time.time - young[1].childsBirthTime, 0, 0.3f);
        Feed(level, 3);

        // With four feedings in all, the first young is switched off at full scale, the second has
        // 0 health, money is 450 above the reading taken before feeding, and the task is 6.
        Assert.False(young[0].gameObject.activeSelf);
        Assert.Equal(Vector3.one, young[0].animal.transform.localScale);
        Assert.Equal(0, young[1].animal.GetAbility<Health>().Value);
        Assert.Equal(money + 400 + 50, PlayerPrefs.GetInt("money"));
        Assert.Equal(6, Mission.Instance.currentTask);
        Go(level, 0, -20);
        Go(level, 2, -12);
        // After going to (0, -20) and then (2, -12), Group takes the first young as an ally and
        // the task reaches 7.
        Assert.True(level.Tap("Group"));
        Assert.True(young[0].GetAbility<AllyAbility>().isAlly);
        Assert.Equal(7, Mission.Instance.currentTask);
    }

    [Fact]
    public void FoodIsFedOnlyWhileYoungAreInReach() {
        Level level = Launch();
        Animal cub = Birth(level)[0].animal;
        // The player goes to (10, -25) and the cub is put one unit to its right, so the first
        // feeding happens with the cub in reach.
        Go(level, 10, -25);
        cub.transform.position = level.player.transform.position + Vector3.right;
        Engine.Run(0.1f);
        Feed(level, 1);
        // With the cub moved to (30, 0, -30), the next food must stay lying within 3 units of the
        // player.
        cub.transform.position = new Vector3(30, 0, -30);
        Engine.Run(0.1f);

        Feed(level, 1);
        Assert.Contains(Object.FindObjectsOfType<Food>(), food => Gap(food, level.player) < 3);
    }

    [Fact]
    public void TheMotherIsTheFemaleNotAGrownYoungOfTheGroup() {
        // The level starts with one saved young and the group ability at level 1, so the group
        // already holds that young.
        Level level = ShopTests.Build(("childsCount", 1), ("Ability_GetAllysAbility_skin0_level", 1));
        var allies = level.player.GetAbility<GetAllysAbility>().allies;
        AllyAbility young = allies[0];
        Recruit(level);
        Go(level, 0, -11);
        // With this seed a pick from the whole group takes the young.
        Random.InitState(1);
        Assert.True(level.Tap("MakeChild"));
        Engine.Run(6.2f);
        // Afterwards the group holds just the young, so the recruited female was the one taken
        // out.
        Assert.Equal(new[] { young }, allies);
    }

    [Fact]
    public void StarvingYoungAllDieAndTheMissionStartsOver() {
        Level level = Launch(1);
        // Passing true includes components on inactive objects in the search; starvingTime is set
        // to 2 s before any young exist.
        ChildAbility cub = level.gamePrefabs.childBot.GetComponentInChildren<ChildAbility>(true);
        Level.Set(cub, "starvingTime", 2f);
        Mission.Instance.currentTask = 4;
        ChildAbility[] young = Birth(level);
        Engine.Run(2);

        foreach (ChildAbility child in young) Assert.Equal(0, child.animal.GetAbility<Health>().Value);
        // The stub's == treats a destroyed object as null, so this holds once the female is
        // destroyed.
        Assert.True(level.female == null);
        Assert.Equal("All your childs starved to death.", level.gameManager.infoText.text);
        Assert.Equal(0, Mission.Instance.currentTask);
        Assert.Equal(0, PlayerPrefs.GetInt("mission_childsCount"));
    }

    [Fact]
    public void SavedYoungGrowUpAndJoinAndGrownOnesComeBackBesideThePlayer() {
        Birth(Launch());
        Level level = Relaunch();
        var allies = level.player.GetAbility<GetAllysAbility>().allies;
        // Both saved young return as group members that follow the player while their ChildAbility
        // objects stay switched off.
        Assert.Equal(2, allies.Count);
        foreach (AllyAbility ally in allies) {
            Assert.False(ally.GetAbility<ChildAbility>().gameObject.activeSelf);
            Assert.Equal(level.player.transform, ally.GetAbility<PathFindAbility>().target);
        }

        // Launch resets the engine again, so this second round starts from a new level.
        Level before = Launch();
        Birth(before);
        Feed(before, 4);
        level = Relaunch();
        Vector3 beside = level.player.transform.position + new Vector3(2, 0, 0);
        // Some AllyAbility that is not an ally must lie within 0.1 of the point 2 units along x
        // from the player, compared through XZ with that point.
        Assert.Contains(Object.FindObjectsOfType<AllyAbility>(), a => !a.isAlly && Vector3.Distance(a.animal.transform.position.XZ(beside), beside) < 0.1f);
    }

    [Fact]
    public void GhostPartnerFollowsAtTheFirstStageOnly() {
        Level level = Launch();
        // The ghost starts 1 to 1.5 units off the player on both x and z and is already an ally.
        Vector3 offset = level.ghost.transform.position - level.player.transform.position;
        Assert.InRange(offset.x, 1, 1.5f);
        Assert.InRange(offset.z, 1, 1.5f);
        Assert.True(level.ghost.GetAbility<AllyAbility>().isAlly);
        Walk(3);
        Assert.InRange(Gap(level.ghost, level.player), 0, 2.5f);

        // With 1000 money added, Rise and then BuyRise switch the ghost off, and it stays off
        // after a relaunch.
        level.gameManager.AddMoney(1000);
        level.Tap("Rise");
        Engine.Run(0.02f);
        Assert.True(level.Tap("BuyRise"));
        Assert.False(level.ghost.gameObject.activeSelf);
        Assert.False(Relaunch().ghost.gameObject.activeSelf);
    }
}
