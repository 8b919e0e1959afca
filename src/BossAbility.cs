/// <summary>
/// Marks a boss: it gets a red map mark and its death counts for KillBoss tasks.
/// </summary>
public class BossAbility : Ability {
}
