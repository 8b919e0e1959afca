/*
 * Tests flying, climbing and hunting for several kinds of movement. Build resets the engine and
 * builds a level, either a flyer or one with the given move type, then lets the player settle;
 * Airborne also takes off, and Climb walks the player up the rock. Input comes from
 * CrossPlatformInputManager axes and from Level.Tap and Level.Hold on UI buttons; positions,
 * angles, animator flags and endurance are checked after set spans of Engine.Run. Errors captures
 * standard error for a block of code, so tests elsewhere can assert that a run logged no
 * exception.
 */
using System;
using System.IO;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class FlightTests {
    static void Axis(string name, float value) { CrossPlatformInputManager.SetAxis(name, value); }

    static Level Build(bool flyer, Type move = null) {
        Engine.Reset();
        Level level = Level.Build(flyer, move);
        // Lets the player settle on the ground after its first fall.
        Engine.Run(0.5f);
        return level;
    }

    /// <summary>Takes off with the Fly button and waits out the take-off.</summary>
    static Level Airborne(Type move = null) {
        // A null move type means the default flyer; any other type builds a non-flyer with that
        // movement.
        Level level = Build(move == null, move);
        Assert.True(level.Tap("Fly"));
        Engine.Run(1.1f);
        return level;
    }

    /// <summary>Puts the player 2 units west of the rock, facing it, and walks it up the rock.</summary>
    static Transform Climb(Level level) {
        Transform t = level.player.transform;
        t.position = new Vector3(9, 0, 0);
        // A 90 degree yaw faces +x, toward the rock.
        t.rotation = Quaternion.Euler(0, 90, 0);
        Axis("Vertical", 1);
        Engine.Run(0.4f);
        // Still on the ground after 0.4 s, so Fall is hidden; after 2 s in all the player must be
        // above 1, clinging with gravity off and Fall shown.
        Assert.False(level.buttons["Fall"].gameObject.activeSelf);
        Engine.Run(1.6f);
        Assert.True(t.position.y > 1);
        Assert.True(level.buttons["Fall"].gameObject.activeSelf);
        Assert.False(level.player.rb.useGravity);
        Axis("Vertical", 0);
        return t;
    }

    static float Endurance(Level level) { return level.player.GetAbility<Endurance>().Value; }

    /// <summary>What the game logs to standard error while it runs, exceptions included.</summary>
    internal static string Errors(Action run) {
        // If run throws, finally still puts the old writer back and the exception goes on to the
        // caller, so the captured text is only returned when run completes.
        TextWriter error = Console.Error;
        var log = new StringWriter();
        Console.SetError(log);
        try {
            run();
        } finally {
            Console.SetError(error);
        }
        return log.ToString();
    }

    [Fact]
    public void FlyerTakesOffFliesAndLands() {
        Level level = Airborne();
        Transform t = level.player.transform;
        Animator animator = level.player.animator;
        // Take-off puts the player at about 5 units up with gravity off.
        Assert.Equal(5, t.position.y, 0);
        Assert.False(level.player.rb.useGravity);
        Assert.True(animator.GetBool("takeoff") && animator.GetBool("isFlying"));
        // The fly icon turns 180 degrees while flying; on the ground it reads 0, as the other
        // flyer test checks.
        Assert.Equal(180, level.player.GetAbility<FlyLandToggle>().flyButtonIcon.eulerAngles.z, 1);
        Axis("Horizontal", 1);
        Engine.Run(0.5f);
        // Half a second of full right input turns the player 45 degrees, so the turn rate is 90
        // degrees a second.
        Assert.Equal(45, t.eulerAngles.y, 0);
        Axis("Horizontal", 0);
        level.Hold("Forward", true);
        Axis("Vertical", 1);
        Engine.Run(0.5f);
        // Holding Forward with Vertical up for 0.5 s covers 3 units across the ground and 2.5
        // upward (5 to 7.5), that is 6 and 5 units a second; endurance reads 85 afterwards.
        Assert.Equal(3, new Vector2(t.position.x, t.position.z).magnitude, 1);
        Assert.Equal(7.5f, t.position.y, 1);
        Assert.Equal(85, Endurance(level), 1);
        level.Hold("Forward", false);
        Axis("Vertical", 0);
        level.Tap("Fly");
        Engine.Run(0.5f);
        Assert.True(level.player.rb.useGravity);
        Assert.False(animator.GetBool("isFlying"));
        Engine.Run(1);
        Assert.Equal(0, t.position.y, 1);
        Axis("Vertical", 1);
        Vector3 from = t.position;
        Engine.Run(1);
        // Walking after landing covers about 2 units a second.
        Assert.Equal(2, (t.position - from).magnitude, 1);
    }

    [Theory]
    [InlineData(null)]
    [InlineData(typeof(FlyAndMoveWallAbility))]
    public void FlyButtonIsDisabledOnTheGroundBelowTheThreshold(Type move) {
        Level level = Build(move == null, move);
        // At 20 endurance take-off is refused; a second later endurance has recovered enough for
        // the tap to work.
        level.player.GetAbility<Endurance>().Value = 20;
        Engine.Run(0.02f);
        Assert.False(level.Tap("Fly"));
        Engine.Run(1);
        Assert.True(level.Tap("Fly"));
    }

    [Theory]
    [InlineData(null, true)]
    [InlineData(null, false)]
    [InlineData(typeof(FlyAndMoveWallAbility), true)]
    [InlineData(typeof(FlyAndMoveWallAbility), false)]
    public void FlightEndsWhenEnduranceRunsOutOrOnTheGround(Type move, bool exhausted) {
        Level level = Airborne(move);
        if (exhausted) {
            // Half a point of endurance is used up within 0.1 s of flying forward, ending the
            // flight.
            level.player.GetAbility<Endurance>().Value = 0.5f;
            level.Hold("Forward", true);
            Axis("Vertical", 1);
            Engine.Run(0.1f);
        } else {
            // The other case flies down at full rate for 1.2 s to reach the ground from about 5
            // up, which also ends the flight.
            Axis("Vertical", -1);
            Engine.Run(1.2f);
        }
        Assert.False(level.player.animator.GetBool("isFlying"));
        Axis("Vertical", 0);
        Engine.Run(1.2f);
        Assert.Equal(0, level.player.transform.position.y, 1);
    }

    [Theory]
    [InlineData(null)]
    [InlineData(typeof(FlyAndMoveWallAbility))]
    public void ClimbingInFlightStopsAtMaxHeight(Type move) {
        Level level = Airborne(move);
        // Climbing at 5 units a second for 0.2 s would reach 30.5 from 29.5; the height is held at
        // 30.
        level.player.transform.position = new Vector3(0, 29.5f, 0);
        Axis("Vertical", 1);
        Engine.Run(0.2f);
        Assert.Equal(30, level.player.transform.position.y, 3);
    }

    [Theory]
    [InlineData(null)]
    [InlineData(typeof(FlyAndMoveWallAbility))]
    public void AFlyerWithoutEnduranceFliesAhead(Type move) {
        Level level = Airborne(move);
        // Clears the endurance field on whichever move ability is in use, so flight has to carry
        // on without it and without throwing.
        Level.Set(move == null ? level.player.GetAbility<FlyMoveAbility1>() : level.player.GetAbility<FlyAndMoveWallAbility>(), "endurance", null);
        level.Hold("Forward", true);
        Assert.DoesNotContain("Exception", Errors(() => Engine.Run(0.5f)));
        Assert.True(level.player.transform.position.z > 0.9f);
    }

    [Fact]
    public void WallMoveClimbsTheRockAndFallDropsItToTheGround() {
        Level level = Build(true);
        Transform t = Climb(level);
        // Climbing spends endurance.
        Assert.True(Endurance(level) < 100);
        Assert.True(level.Tap("Fall"));
        Engine.Run(1);
        Assert.Equal(0, t.position.y, 1);
        // Walking forward after the fall leads straight back up the rock.
        Axis("Vertical", 1);
        Engine.Run(1);
        Assert.True(t.position.y > 1);
    }

    [Fact]
    public void WallMoveGoesOverTheTopOfTheRockAndWalksOnIt() {
        Level level = Build(true);
        Transform t = Climb(level);
        Axis("Vertical", 1);
        // Four and a half seconds of climbing take the player over the top, where it stands at the
        // rock's height of 10 with Fall hidden again.
        Engine.Run(4.5f);
        Axis("Vertical", 0);
        Engine.Run(1);
        Assert.Equal(10, t.position.y, 0.05);
        Assert.InRange(t.position.x, 11, 13);
        Assert.False(level.buttons["Fall"].gameObject.activeSelf);
    }

    [Fact]
    public void BackingOffTheRocksFootAfterAFallWalksOnTheGround() {
        Level level = Build(true);
        Transform t = Climb(level);
        level.Tap("Fall");
        Engine.Run(1);
        Axis("Vertical", -1);
        // Backing off for 4 s must leave the player on the ground west of the rock, not climbing
        // it again.
        Engine.Run(4);
        Assert.Equal(0, t.position.y, 0.05);
        Assert.True(t.position.x < 10);
    }

    [Fact]
    public void OtherFlyerTakesOffAndLandsThroughFlyAbility() {
        Level level = Airborne(typeof(FlyAndMoveWallAbility));
        Transform t = level.player.transform;
        Assert.Equal(5, t.position.y, 0);
        Assert.False(level.player.rb.useGravity);
        level.Hold("Forward", true);
        Engine.Run(0.5f);
        // This flyer moves forward at 2 units a second: z reaches 1 after 0.5 s and 2 after
        // another 0.5 s of walking.
        Assert.Equal(1, t.position.z, 1);
        level.Hold("Forward", false);
        level.Tap("Fly");
        Engine.Run(0.3f);
        Assert.True(level.player.rb.useGravity);
        Engine.Run(1);
        Assert.Equal(0, t.position.y, 1);
        // After landing, gravity is off again on this flyer.
        Assert.False(level.player.rb.useGravity);
        Assert.Equal(0, level.player.GetAbility<FlyAbility>().flyButtonIcon.eulerAngles.z, 1);
        Axis("Vertical", 1);
        Engine.Run(0.5f);
        Assert.Equal(2, t.position.z, 1);
    }

    [Theory]
    [InlineData(typeof(FlyAndMoveWallAbility))]
    [InlineData(typeof(WallMoveAbility1))]
    public void FallFromTheRockEndsOnTouchingIt(Type move) {
        Level level = Build(false, move);
        Transform t = Climb(level);
        float height = t.position.y;
        Assert.True(level.Tap("Fall"));
        Engine.Run(0.5f);
        Assert.False(level.player.rb.useGravity);
        // The fall stops on touching the rock, so less than half a unit of height is lost and
        // gravity stays off.
        Assert.True(t.position.y > height - 0.5f);
    }

    [Fact]
    public void SimpleFlightModeMovesFreelyAndWalksWhenOff() {
        Level level = Build(false, typeof(FlyMoveAbility));
        Transform t = level.player.transform;
        Assert.True(level.Tap("Fly"));
        Axis("Horizontal", 1);
        Axis("Vertical", 1);
        Engine.Run(0.5f);
        // Horizontal drives x and Vertical drives height here; the normalised input (1, 1) / 1.41
        // is about 0.71 per axis, times 2 units a second for 0.5 s, so about 0.71 each with no
        // forward movement.
        Assert.Equal(0.71f, t.position.x, 2);
        Assert.Equal(0.71f, t.position.y, 2);
        Assert.Equal(0, t.position.z, 2);
        Assert.Equal(0, t.eulerAngles.y, 1);
        level.Tap("Fly");
        Engine.Run(1);
        Assert.Equal(0, t.position.y, 1);
        // After landing the player has turned to a yaw of 64.
        Assert.Equal(64, t.eulerAngles.y, 0);
    }

    [Fact]
    public void ClimberTakesAllThreeAxes() {
        Level level = Build(false, typeof(WallMoveAbility1));
        Axis("Height", 0.5f);
        Axis("Horizontal", 1);
        Engine.Run(1);
        // Height takes a share of the normalised input, so the turn is 90 * 1 / |(1, 0, 0.5)|.
        Assert.Equal(80.5f, level.player.transform.eulerAngles.y, 0);
    }

    [Fact]
    public void HuntKillsSwoopsAtAndGrabsThePrey() {
        Level level = Airborne();
        GameObject shine = level.prey.GetAbility<ShineAbility>().shine;
        // Hunt is refused until a prey is targeted.
        Assert.False(level.Tap("Hunt"));
        level.Hold("Forward", true);
        Engine.Run(1);
        level.Hold("Forward", false);
        // One second forward brings the prey into the hunt trigger, which lights its shine.
        Assert.True(shine.activeSelf);
        float endurance = Endurance(level);
        Assert.True(level.Tap("Hunt"));
        // A hunt costs 5 endurance and kills the prey at once.
        Assert.Equal(endurance - 5, Endurance(level), 2);
        Assert.Equal(0, level.prey.GetAbility<Health>().Value);
        float distance = Vector3.Distance(level.player.transform.position, level.prey.transform.position);
        Engine.Run(0.4f);
        // Within 0.4 s the player closes more than half the distance, grabs the body as food and
        // cannot hunt it again.
        Assert.True(Vector3.Distance(level.player.transform.position, level.prey.transform.position) < distance / 2);
        Assert.Same(level.prey.GetComponent<Food>(), level.player.GetAbility<GrabAbility>().foodInMouth);
        Assert.False(level.Tap("Hunt"));
    }

    [Fact]
    public void AfterAKillTheHuntTurnsToTheNextLivePrey() {
        Level level = Airborne();
        FlyHuntAttackAbility hunt = level.player.GetAbility<FlyHuntAttackAbility>();
        level.prey.transform.position = new Vector3(-1, 5, 5);
        // A second prey beside the first gives the hunt a live target after the first kill.
        UnityEngine.Object.Instantiate(level.prey, new Vector3(1, 5, 5), Quaternion.identity);
        Engine.Run(0.04f);
        Animal first = hunt.targetedFly;
        Assert.True(level.Tap("Hunt"));
        Engine.Run(0.4f);

        Animal next = hunt.targetedFly;
        // After the kill the target must move to the other, live prey, which the second hunt also
        // kills.
        Assert.NotSame(first, next);
        Assert.True(level.Tap("Hunt"));
        Assert.Equal(0, next.GetAbility<Health>().Value);
    }

    [Fact]
    public void PreyLeavingTheHuntTriggerStopsShiningAndTheNextIsTargeted() {
        Level level = Build(true);
        FlyHuntAttackAbility hunt = level.player.GetAbility<FlyHuntAttackAbility>();
        Animal first = level.prey, second = UnityEngine.Object.Instantiate(first, new Vector3(0, 1, 30), Quaternion.identity);
        // Each move runs 0.04 s so the trigger enter and exit handlers have a frame to fire.
        void Move(Animal bird, float z) { bird.transform.position = new Vector3(0, 1, z); Engine.Run(0.04f); }
        bool Shines(Animal bird) => bird.GetAbility<ShineAbility>().shine.activeSelf;
        Move(first, 4);
        Move(second, 5);
        // With both inside, the one that came in later is targeted.
        Assert.Same(second, hunt.targetedFly);
        Move(second, 30);
        // When the target leaves, its shine goes out and the target falls back to the prey still
        // inside.
        Assert.Same(first, hunt.targetedFly);
        Assert.False(Shines(second));
        Move(second, 5);
        Move(first, 30);
        Assert.False(Shines(first));
        Assert.Same(second, hunt.targetedFly);
        Move(second, 30);
        // With no prey left inside there is no target, and Hunt is refused.
        Assert.Null(hunt.targetedFly);
        Assert.False(level.Tap("Hunt"));
    }

    [Fact]
    public void HuntTriggerGrowsWithTheHuntLevel() {
        Engine.Reset();
        // Sets 50 money before the build so that the upgrade tap below can succeed.
        PlayerPrefs.SetInt("money", 50);
        Level level = Level.Build(true);
        Engine.Run(0.2f);
        BoxCollider box = level.player.GetAbility<FlyHuntAttackAbility>().huntTrigger.GetComponent<BoxCollider>();
        Assert.Equal(new Vector3(4, 4, 8), box.size);
        level.Tap("Abilities");
        Engine.Run(0.02f);
        Assert.True(level.Tap("UpgradeFlyHuntAttackAbility"));
        // One upgrade raises the box from (4, 4, 8) to (5, 5, 10); the centre moves to z 5, half
        // the new depth of 10.
        Assert.Equal(new Vector3(5, 5, 10), box.size);
        Assert.Equal(new Vector3(0, 1, 5), box.center);
    }
}
