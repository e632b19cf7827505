namespace BeltaZa.PeldaTor.Core.Persistence;

/// <summary>
/// Persistent snapshot of authoritative quest progress for a pilot.
/// </summary>
public readonly record struct PilotQuestProgressRecord(
    uint QuestId,
    byte QuestState,
    uint ObjectiveProgressCount,
    bool IsCompleted);
