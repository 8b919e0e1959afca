/*
 * Drives the player in a built level through CrossPlatformInputManager axes, button taps and
 * holds, and simulated time. It then checks position, rotation, animator parameters and the values
 * of the need, health and endurance abilities. Walking, sprinting and jumping read and write
 * endurance, and endurance changes MoveAbility.speedMultiplyer, so several cases check how these
 * abilities act on one another. The last cases cover the camera follow, map marks and the spawning
 * of level items from GamePrefabs point lists.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class MovementTests {
    /// <summary>The level after its first frame, when every Start has run.</summary>
    static Level Begin() {
        Engine.Reset();
        Level level = Level.Build(false);
        Engine.Run(0.02f);
        return level;
    }

    // Backward input is scaled by maxMoveBackSpeed; diagonal input is cut to unit length, so it neither moves nor
    // turns faster. The animator's moveForward eases toward the input at 12 a second; rotate follows the turn.
    [Theory]
    [InlineData(0, -1, -0.3f, 0)]
    [InlineData(1, 1, 0.7071f, 0.7071f)]
    public void WalkInputIsScaledBeforeMoving(float h, float v, float forward, float turn) {
        Level level = Begin();
        MoveAbility move = level.player.GetAbility<MoveAbility>();
        Animator animator = level.player.animator;
        CrossPlatformInputManager.SetAxis("Horizontal", h);
        CrossPlatformInputManager.SetAxis("Vertical", v);

        Engine.Run(0.02f);
        // After one 0.02 s frame moveForward has eased 12 × 0.02 = 0.24 of the way to the input;
        // in the backward case that is 0.24 × -0.3 = -0.072.
        Assert.Equal(forward * 0.24f, animator.GetFloat("moveForward"), 0.001);
        Engine.Run(0.48f);

        Transform t = level.player.transform;
        // Half a second has passed in all (0.02 + 0.48), so yaw is turn × rotateSpeed × 0.5 and
        // distance is |forward| × moveSpeed × 0.5. On the diagonal each component is 0.7071.
        Assert.Equal(turn * move.rotateSpeed * 0.5f, t.eulerAngles.y, 0.5);
        Assert.Equal(Mathf.Abs(forward) * move.moveSpeed * 0.5f, t.position.magnitude, 0.02);
        Assert.Equal(forward, animator.GetFloat("moveForward"), 0.01);
        Assert.Equal(turn, animator.GetFloat("rotate"), 0.001);
    }

    [Fact]
    public void NeedsFallWhileStandingAndTheBarsShowThem() {
        Level level = Begin();
        var satiety = level.player.GetAbility<Satiety>();
        var thirst = level.player.GetAbility<Thirst>();
        var sleepiness = level.player.GetAbility<Sleepinness>();

        // A second of standing lowers each need by one second of its own fall rate; health stays
        // at 100 while every need is above zero.
        Engine.Run(1);

        Assert.Equal(100 - satiety.lowingSpeed, satiety.Value, 0.05);
        Assert.Equal(100 - thirst.lowingSpeed, thirst.Value, 0.05);
        Assert.Equal(100 - sleepiness.decreaseSpeed, sleepiness.Value, 0.05);
        Assert.Equal(satiety.Value / satiety.maxValue, satiety.statBar.FillAmount, 0.0001);
        Assert.Equal(100, level.player.GetAbility<Health>().Value);
    }

    // Health falls by damageSpeed a second for a need at zero, and not for one above it.
    [Fact]
    public void HealthFallsOnlyForANeedAtZero() {
        Level level = Begin();
        var satiety = level.player.GetAbility<Satiety>();
        level.player.GetAbility<Thirst>().Value = 50;
        satiety.Value = 0;

        // Only satiety is at zero, since thirst is 50, so health drops by satiety's damageSpeed
        // alone.
        Engine.Run(1);

        Assert.Equal(0, satiety.Value);
        Assert.Equal(100 - satiety.damageSpeed, level.player.GetAbility<Health>().Value, 0.05);
    }

    [Fact]
    public void EnduranceRegeneratesLessTheFasterThePlayerWalks() {
        Level level = Begin();
        var endurance = level.player.GetAbility<Endurance>();
        endurance.Value = 50;

        // Standing half a second adds regenRate / 2.
        Engine.Run(0.5f);
        Assert.Equal(50 + endurance.regenRate / 2, endurance.Value, 0.05);
        CrossPlatformInputManager.SetAxis("Vertical", 0.5f);
        // At half input the next half second adds only regenRate / 4, half the standing rate.
        Engine.Run(0.5f);
        Assert.Equal(50 + endurance.regenRate * 3 / 4, endurance.Value, 0.05);
        CrossPlatformInputManager.SetAxis("Vertical", 1);
        // At full input nothing is added, so the total stays at 3/4 of regenRate.
        Engine.Run(0.5f);
        Assert.Equal(50 + endurance.regenRate * 3 / 4, endurance.Value, 0.05);
    }

    // Values stay within 0 and maxValue. OnLowValue (halving the speed) and OnNormalValue (doubling it back) fire
    // only when lowValue is crossed. Change is ignored while deactivated.
    [Fact]
    public void EnduranceClampsAndHalvesTheSpeedOnlyAcrossLowValue() {
        Level level = Begin();
        var endurance = level.player.GetAbility<Endurance>();
        MoveAbility move = level.player.GetAbility<MoveAbility>();

        // 130 and -5 are clamped into 0..100, and dropping to 0 halves the speed.
        endurance.Value = 130;
        Assert.Equal(100, endurance.Value);
        endurance.Value = -5;
        Assert.Equal(0, endurance.Value);
        Assert.Equal(0.5f, move.speedMultiplyer);
        // Going from 0 to 0.1 stays below lowValue, so the multiplier stays 0.5 rather than 0.25;
        // 60 is above it and brings back 1.
        endurance.Value = 0.1f;
        Assert.Equal(0.5f, move.speedMultiplyer);
        endurance.Value = 60;
        Assert.Equal(1, move.speedMultiplyer);

        // With the player as a deactivator, Change(-30) leaves 60; after removal the same call
        // takes it to 30.
        endurance.AddDeactivator(level.player);
        endurance.Change(-30);
        Assert.Equal(60, endurance.Value);
        endurance.RemoveDeactivator(level.player);
        endurance.Change(-30);
        Assert.Equal(30, endurance.Value);
    }

    [Fact]
    public void JumpSpendsEnduranceAndLeapsByTheLevelsMultiplier() {
        Engine.Reset();
        // The shop loads level 2 (multiplier 1.4); a short leap lands before the meat.
        PlayerPrefs.SetInt("Ability_JumpAbility_skin0_level", 2);
        Level level = Level.Build(false);
        var jump = level.player.GetAbility<JumpAbility>();
        jump.jumpLength = 1;
        Engine.Run(0.02f);

        Assert.True(level.Tap("Jump"));

        // The jump takes 10 from full endurance and sets the velocity at once: up jumpHeight × 1.4
        // and forward jumpLength × 1.4.
        Assert.Equal(90, level.player.GetAbility<Endurance>().Value);
        Assert.True(level.player.animator.GetBool("jump"));
        Vector3 velocity = level.player.rb.velocity;
        Assert.Equal(jump.jumpHeight * 1.4f, velocity.y, 0.001);
        Assert.Equal(jump.jumpLength * 1.4f, velocity.z, 0.001);
        Engine.Run(0.7f);
        // Still above 2 at 0.7 s; a second later it has landed at y 0 with z between 2 and 2.3,
        // and half a second more leaves z unchanged, so there is no slide after landing.
        Assert.True(level.player.transform.position.y > 2);
        Engine.Run(1);
        Assert.Equal(0, level.player.transform.position.y, 0.01);
        float z = level.player.transform.position.z;
        Assert.InRange(z, 2, 2.3);
        Engine.Run(0.5f);
        Assert.Equal(z, level.player.transform.position.z);
    }

    [Fact]
    public void TheRockStopsTheWolfAtItsFace() {
        Level level = Begin();
        // Facing +x (yaw 90) and walking for seven seconds, the wolf stops at x 10.5 on the
        // ground.
        level.player.transform.rotation = Quaternion.Euler(0, 90, 0);
        CrossPlatformInputManager.SetAxis("Vertical", 1);
        Engine.Run(7);
        Assert.Equal(10.5f, level.player.transform.position.x, 0.05);
        Assert.Equal(0, level.player.transform.position.y, 0.01);
    }

    [Fact]
    public void HoldingSprintSpeedsUpAndDrainsEndurance() {
        Level level = Begin();
        var sprint = level.player.GetAbility<SprintAbility>();
        MoveAbility move = level.player.GetAbility<MoveAbility>();
        CrossPlatformInputManager.SetAxis("Vertical", 1);

        // A second of sprinting at full input covers moveSpeed × 1.5. Endurance falls by exactly
        // enduranceDecrease, because walking at full input regenerates nothing.
        Assert.True(level.Hold("Sprint", true));
        Engine.Run(1);

        Assert.Equal(move.moveSpeed * 1.5f, level.player.transform.position.z, 0.05);
        Assert.Equal(100 - sprint.enduranceDecrease, level.player.GetAbility<Endurance>().Value, 0.05);
        // Trails last 2 s while sprinting and 0 once released; release also brings the multiplier
        // back to 1.
        Assert.Equal(2, sprint.leftTrail.time);
        level.Hold("Sprint", false);
        Assert.Equal(1, move.speedMultiplyer);
        Assert.Equal(0, sprint.rightTrail.time);
    }

    // Running out ends the sprint (the halving for low endurance stays) and the button stays disabled while
    // endurance is empty.
    [Fact]
    public void SprintEndsWhenEnduranceRunsOut() {
        Level level = Begin();
        var endurance = level.player.GetAbility<Endurance>();
        MoveAbility move = level.player.GetAbility<MoveAbility>();
        // With regeneration off, 1 endurance is used up within half a second of sprinting.
        endurance.regenRate = 0;
        endurance.Value = 1;

        Assert.True(level.Hold("Sprint", true));
        Engine.Run(0.5f);

        Assert.Equal(0, endurance.Value);
        // 0.5 is the low-endurance halving of 1, with the 1.5 sprint factor gone.
        Assert.Equal(0.5f, move.speedMultiplyer);
        Assert.False(level.Hold("Sprint", true));
        // Raising endurance to 50 crosses lowValue and restores 1; after a frame the button takes
        // holds again and the sprint gives 1.5.
        endurance.Value = 50;
        Engine.Run(0.02f);
        Assert.True(level.Hold("Sprint", true));
        Assert.Equal(1.5f, move.speedMultiplyer);
    }

    // The camera eases (5 a second) to the offset turned by the player's yaw and keeps its own pitch; a map mark
    // takes its animal's x, z and turn and keeps its own height.
    [Fact]
    public void CameraAndMapMarksFollowTheirAnimals() {
        Level level = Begin();
        Transform camera = level.follow.transform, player = level.player.transform;
        camera.rotation = Quaternion.Euler(20, 0, 0);
        player.rotation = Quaternion.Euler(0, 90, 0);
        // The wanted point (-6, 3, 0) is what a 90 degree yaw makes of the offset (0, 3, -6).
        Vector3 from = camera.position, wanted = new Vector3(-6, 3, 0);

        Engine.Run(0.02f);
        // One 0.02 s frame at 5 a second eases 5 × 0.02 = 0.1 of the way, hence the Lerp by 0.1.
        Assert.Equal(Vector3.Lerp(from, wanted, 0.1f).x, camera.position.x, 0.001);
        Engine.Run(2);
        Assert.Equal(0, (camera.position - wanted).magnitude, 0.01);
        Assert.Equal(90, camera.eulerAngles.y, 0.1);
        Assert.Equal(20, camera.eulerAngles.x, 0.1);

        Transform mark = level.female.mapMark.transform, female = level.female.transform;
        // The mark starts at height 7 to show that it keeps its height while x and z come from the
        // female.
        mark.position = new Vector3(0, 7, 0);
        female.position = new Vector3(3, 0, 4);
        female.rotation = Quaternion.Euler(0, 120, 0);
        Engine.Run(0.02f);
        Assert.Equal(new Vector3(3, 7, 4), mark.position);
        Assert.Equal(120, mark.eulerAngles.y, 0.1);
    }

    [Fact]
    public void LevelItemsSpawnAtEachPointUnderTheirContainers() {
        Engine.Reset();
        // Seeds the generator so the random yaw of each spawned item is repeatable.
        Random.InitState(1);
        Level level = Level.Build(false);

        foreach (GamePrefabs.GameItem item in level.gamePrefabs.items) {
            Assert.Equal(level.gamePrefabs.transform, item.container.parent);
            // points[0] gets no item: point i fills child i - 1, so each container holds one child
            // fewer than its points.
            Assert.Equal(item.points.Length - 1, item.container.childCount);
            for (int i = 1; i < item.points.Length; i++) {
                Transform spawned = item.container.GetChild(i - 1);
                Assert.Equal(item.points[i].position, spawned.position);
                Assert.Equal(item.tag, spawned.tag);
                // Only yaw is random; the x and z angles stay at 0.
                Assert.Equal(0, spawned.eulerAngles.x + spawned.eulerAngles.z, 0.01);
            }
        }
        Transform food = level.gamePrefabs.items[0].container;
        // The first two items of the first list get different yaws, showing that their random yaw
        // is applied.
        Assert.NotEqual(food.GetChild(0).eulerAngles.y, food.GetChild(1).eulerAngles.y);
    }

    // Without randomYRotation an item takes its point's turn; with an empty tag it keeps its prefab's.
    [Fact]
    public void AnItemKeepsItsPointsTurnAndThePrefabsTagUnlessSet() {
        Level level = Begin();
        // A point container with one child point turned 30 degrees.
        Transform points = new GameObject("Points").transform, point = new GameObject("Point").transform;
        point.SetParent(points);
        point.rotation = Quaternion.Euler(0, 30, 0);
        var item = new GamePrefabs.GameItem { name = "Meat", tag = "", items = new[] { level.food[0].gameObject }, pointsContainer = points, randomYRotation = false };

        // Spawn also works on a hand-made GameItem: it creates the container and one item at the
        // single child point.
        item.Spawn();

        Transform spawned = item.container.GetChild(0);
        Assert.Equal(30, spawned.eulerAngles.y, 0.01);
        Assert.Equal("food", spawned.tag);
    }
}
