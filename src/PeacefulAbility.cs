/// <summary>
/// Marks a peaceful animal: its death counts for KillPeacefulAnimal tasks. Chasing or becoming an
/// ally deactivates it.
/// </summary>
public class PeacefulAbility : Ability {
}
