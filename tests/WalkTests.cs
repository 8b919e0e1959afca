/*
 * Runs one engine step with full forward input on a freshly built level, then checks that the
 * player moved forward along z by its speed and not sideways.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class WalkTests {
    [Fact]
    public void WalkingForwardMovesThePlayerByItsSpeed() {
        Engine.Reset();
        Level level = Level.Build(false);
        MoveAbility move = level.player.GetAbility<MoveAbility>();
        CrossPlatformInputManager.SetAxis("Vertical", 1);

        Engine.Run(1);

        Vector3 position = level.player.transform.position;
        // Precision 1 compares to one decimal place, so small floating-point drift still passes.
        Assert.Equal(move.moveSpeed * move.speedMultiplyer * 1, position.z, 1);
        Assert.Equal(0, position.x, 2);
    }
}
