/// <summary>
/// Marks prey that FlyHuntAttackAbility can hunt in flight.
/// </summary>
public class FlyHuntableEnemy : Ability {
}
