using System.Collections.Immutable;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Npc;

namespace BeltaZa.PeldaTor.Core.Quests;

/// <summary>
/// Represents an immutable, structured mission descriptor containing rule tables and objective data.
/// Adheres strictly to pure struct-based isolation patterns, avoiding engine types.
/// </summary>
public readonly record struct QuestDefinition(
    uint QuestId,
    string Title,
    string Description,
    QuestKind Kind,
    uint RequiredPilotRank,
    uint TargetZoneId,
    ImmutableArray<QuestObjective> Objectives,
    uint RewardExp,
    uint RewardCredits,
    InventoryItemData? RewardItem = null,
    float TimeLimitSeconds = 0.0f,
    uint RequiredReputation = 0u,
    TraderId IssuerTraderId = default,
    TraderId TurnInTraderId = default,
    bool IsRepeatable = false);
