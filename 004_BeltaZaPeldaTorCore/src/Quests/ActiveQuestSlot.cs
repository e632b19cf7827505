using System.Numerics;
using BeltaZa.PeldaTor.Core.PvE;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Npc;

namespace BeltaZa.PeldaTor.Core.Quests;

/// <summary>
/// Mutable value container representing an active, initialized quest.
/// </summary>
internal struct ActiveQuestSlot
{
    public QuestDefinition Definition;
    public QuestObjective[] Objectives;
    public int ObjectiveCount;
    public QuestStatus Status;
    public float ElapsedTimeSeconds;
    public bool RewardClaimed;

    /// <summary>
    /// A slot counts as allocated only with a nonzero quest id and a status other than NotStarted.
    /// Reset therefore frees it.
    /// </summary>
    public readonly bool IsAllocated => Definition.QuestId != 0u && Status != QuestStatus.NotStarted;

    public readonly bool IsReadyToClaim => Status == QuestStatus.ObjectivesMet && !RewardClaimed;

    /// <summary>
    /// The Objectives array is kept for reuse. Setting ObjectiveCount to 0 hides old entries
    /// without clearing them.
    /// </summary>
    public void Reset()
    {
        Definition = default;
        ObjectiveCount = 0;
        Status = QuestStatus.NotStarted;
        ElapsedTimeSeconds = 0f;
        RewardClaimed = false;
    }
}
