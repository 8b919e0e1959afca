/// <summary>
/// What a mission task counts; None is used to refresh the task text without progress.
/// </summary>
public enum TaskType {
    None,
    Eat,
    KillPeacefulAnimal,
    KillPredator,
    KillBoss,
    FindFemale,
    GetChildToAGroup,
    MoveFemaleToHome,
    MakeAChild,
    GrowAChild,
    Grow
}
