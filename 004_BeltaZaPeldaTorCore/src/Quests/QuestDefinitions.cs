namespace BeltaZa.PeldaTor.Core.Quests;

/// <summary>
/// Categories of quests and license trials.
/// </summary>
public enum QuestKind
{
    /// <summary>
    /// None is the default value, meaning no quest kind.
    /// </summary>
    None,
    LicenseTrial,
    EliminationBounty,
    WaypointRecon,
    EscortConvoy,
    CourierDelivery
}

/// <summary>
/// Lifecycle state of a quest.
/// </summary>
public enum QuestStatus
{
    /// <summary>
    /// NotStarted is the default value for a new quest.
    /// </summary>
    NotStarted,
    Active,
    Completed,
    Failed,
    /// <summary>
    /// Every objective is done and the reward waits to be claimed.
    /// </summary>
    ObjectivesMet,
    TurnedIn
}
