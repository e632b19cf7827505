using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Crafting;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Npc;
using BeltaZa.PeldaTor.Core.PvE;
using BeltaZa.PeldaTor.Core.Progression;
using System.Collections.Immutable;
using System.Runtime.InteropServices;

namespace BeltaZa.PeldaTor.Core.Quests;

/// <summary>
/// Catalog of procedural quests.
/// </summary>
public static class QuestCatalog
{
    private static readonly InventoryItemData TitaniumOre = InventoryItemData.CreateMineral(FactoryCraftingResolver.TitaniumOreItemId, "Titanium Ore", 0.2f);
    private static readonly InventoryItemData HyperAlloyScrap = InventoryItemData.CreateMineral(FactoryCraftingResolver.HyperAlloyItemId, "Hyper-Alloy Scrap", 0.3f);
    private static readonly InventoryItemData PlasmaCore = InventoryItemData.CreateMineral(FactoryCraftingResolver.EnergyCoreItemId, "Plasma Energy Core", 0.8f);

    /// <summary>
    /// Quest order here is the search order used by TryGetQuest; quest ids must stay unique or
    /// later duplicates are never found.
    /// </summary>
    public static ImmutableArray<QuestDefinition> AllQuests { get; } = ImmutableCollectionsMarshal.AsImmutableArray(new QuestDefinition[]
    {
        // Quest 1: Trial of the Talon (Level 1)
        new QuestDefinition(
            QuestId: 101,
            Title: "Trial of the Talon",
            Description: "Demonstrate basic gunnery competence by eliminating 3 combat simulation drones in the cradle.",
            Kind: QuestKind.LicenseTrial,
            RequiredPilotRank: 1,
            TargetZoneId: 0,
            RequiredReputation: 0,
            Objectives: ImmutableCollectionsMarshal.AsImmutableArray(new[]
            {
                QuestObjective.CreateCounter("Eliminate combat simulation drones", 3)
            }),
            RewardExp: 250,
            RewardCredits: 500,
            RewardItem: TitaniumOre,
            IssuerTraderId: NpcCatalog.LyraFactionLiaison.NpcId
        ),

        // Quest 2: Drakes in the Mist (Level 2)
        new QuestDefinition(
            QuestId: 102,
            Title: "Drakes in the Mist",
            Description: "Neutralize 5 hostile aerial swarm drones patrolling contested airspace.",
            Kind: QuestKind.EliminationBounty,
            RequiredPilotRank: 2,
            TargetZoneId: 0,
            RequiredReputation: 1,
            Objectives: ImmutableCollectionsMarshal.AsImmutableArray(new[]
            {
                QuestObjective.CreateCounter("Destroy Swarm Drones", 5)
            }),
            RewardExp: 500,
            RewardCredits: 1200,
            RewardItem: HyperAlloyScrap,
            IssuerTraderId: NpcCatalog.ThorneBountyBroker.NpcId
        ),

        // Quest 3: Golden Menace (Level 3)
        new QuestDefinition(
            QuestId: 103,
            Title: "Golden Menace",
            Description: "Locate and eliminate a heavily shielded Shiny Gold Elite drone.",
            Kind: QuestKind.EliminationBounty,
            RequiredPilotRank: 3,
            TargetZoneId: 0,
            RequiredReputation: 1,
            Objectives: ImmutableCollectionsMarshal.AsImmutableArray(new[]
            {
                QuestObjective.CreateCounter("Destroy Shiny Gold Elite", 1)
            }),
            RewardExp: 1000,
            RewardCredits: 2500,
            RewardItem: PlasmaCore,
            IssuerTraderId: NpcCatalog.ThorneBountyBroker.NpcId
        ),

        // Quest 4: Warp Corridor Recon (Level 1)
        new QuestDefinition(
            QuestId: 104,
            Title: "Warp Corridor Recon",
            Description: "Fly through 3 strategic reconnaissance navigation waypoints in high orbit.",
            Kind: QuestKind.WaypointRecon,
            RequiredPilotRank: 1,
            TargetZoneId: 0,
            RequiredReputation: 0,
            Objectives: ImmutableCollectionsMarshal.AsImmutableArray(new[]
            {
                QuestObjective.CreateWaypoint("Checkpoint Alpha", new Vector3(0f, 60f, -400f), radius: 50f),
                QuestObjective.CreateWaypoint("Checkpoint Beta", new Vector3(150f, 80f, -800f), radius: 50f),
                QuestObjective.CreateWaypoint("Checkpoint Gamma", new Vector3(-150f, 100f, -1200f), radius: 50f)
            }),
            RewardExp: 400,
            RewardCredits: 800,
            RewardItem: null,
            IssuerTraderId: NpcCatalog.ThorneBountyBroker.NpcId
        )
    });

    /// <summary>
    /// Attempts to retrieve a quest definition by its unique identifier.
    /// </summary>
    public static bool TryGetQuest(uint questId, out QuestDefinition quest)
    {
        // Linear scan over the fixed, small catalog; returns the first match.
        foreach (var q in AllQuests)
        {
            if (q.QuestId == questId)
            {
                quest = q;
                return true;
            }
        }

        // On a miss the out value is the default definition, so callers must check the return
        // value before using it.
        quest = default;
        return false;
    }
}

/// <summary>
/// Rule-based tracker that evaluates active objective progress, hooks into PvE kills
/// and location updates, and issues rewards via the player's progression coordinator.
/// Quests run side by side in the slots of a QuestSlotRegistry; the single-quest members
/// (CurrentQuest, Status, Objectives, TryClaimReward without an id) act on the tracked quest:
/// the pinned one while it holds a slot, otherwise the first quest in slot order.
/// </summary>
public sealed class QuestCoordinator
{
    private readonly QuestSlotRegistry _registry = new();
    /// <summary>
    /// Ids of quests whose reward has been claimed; their slots are freed on the claim.
    /// </summary>
    private readonly HashSet<uint> _completedQuestIds = new();
    private uint _pinnedQuestId;

    /// <summary>
    /// Gets the quest definition currently being tracked, or default if no quest is active.
    /// </summary>
    public QuestDefinition CurrentQuest
    {
        get
        {
            int index = FindTrackedSlotIndex();
            return index < 0 ? default : _registry.GetSlotRef(index).Definition;
        }
    }

    /// <summary>
    /// Gets the current execution status of the tracked quest; NotStarted when none is held.
    /// </summary>
    public QuestStatus Status
    {
        get
        {
            int index = FindTrackedSlotIndex();
            return index < 0 ? QuestStatus.NotStarted : _registry.GetSlotRef(index).Status;
        }
    }

    /// <summary>
    /// Gets a value indicating whether a quest is currently active.
    /// </summary>
    public bool HasActiveQuest => Status == QuestStatus.Active;

    /// <summary>
    /// Gets a value indicating whether the tracked quest has completed all goals and reward is unclaimed.
    /// </summary>
    public bool IsReadyToClaim
    {
        get
        {
            int index = FindTrackedSlotIndex();
            return index >= 0 && _registry.GetSlotRef(index).IsReadyToClaim;
        }
    }

    /// <summary>
    /// Gets a read-only span of the tracked quest's objectives.
    /// </summary>
    public ReadOnlySpan<QuestObjective> Objectives
    {
        get
        {
            int index = FindTrackedSlotIndex();
            if (index < 0)
            {
                return ReadOnlySpan<QuestObjective>.Empty;
            }

            ref var slot = ref _registry.GetSlotRef(index);
            return slot.Objectives.AsSpan(0, slot.ObjectiveCount);
        }
    }

    /// <summary>
    /// Number of quests holding a slot (active, objectives met, or failed and not yet abandoned).
    /// </summary>
    public int ActiveQuestsCount => _registry.ActiveCount;

    /// <summary>
    /// Quests holding a slot, in display order: key 0 is the tracked quest, the others follow in
    /// slot order. Each value carries the quest's live objective progress in Objectives.
    /// </summary>
    public IReadOnlyDictionary<int, QuestDefinition> ActiveQuests
    {
        get
        {
            var view = new Dictionary<int, QuestDefinition>(QuestSlotRegistry.MaxActiveQuests);
            int tracked = FindTrackedSlotIndex();
            if (tracked < 0)
            {
                return view;
            }

            view[0] = CreateProgressSnapshot(in _registry.GetSlotRef(tracked));
            var slots = _registry.GetRawSlots();
            for (int i = 0; i < slots.Length; i++)
            {
                if (i != tracked && slots[i].IsAllocated)
                {
                    view[view.Count] = CreateProgressSnapshot(in slots[i]);
                }
            }

            return view;
        }
    }

    /// <summary>
    /// True while the quest holds a slot, whatever its progress.
    /// </summary>
    public bool IsQuestActive(uint questId) => _registry.FindSlotIndex(questId) >= 0;

    /// <summary>
    /// True once the quest's reward has been claimed.
    /// </summary>
    public bool IsQuestCompleted(uint questId) => _completedQuestIds.Contains(questId);

    /// <summary>
    /// Reads the quest held in a slot (0 to 7). The definition carries the live objective
    /// progress. An empty or out-of-range slot returns false.
    /// </summary>
    public bool TryGetActiveQuest(int slotIndex, out QuestDefinition quest, out QuestStatus status, out bool isReadyToClaim)
    {
        if ((uint)slotIndex >= QuestSlotRegistry.MaxActiveQuests || !_registry.GetSlotRef(slotIndex).IsAllocated)
        {
            quest = default;
            status = QuestStatus.NotStarted;
            isReadyToClaim = false;
            return false;
        }

        ref var slot = ref _registry.GetSlotRef(slotIndex);
        quest = CreateProgressSnapshot(in slot);
        status = slot.Status;
        isReadyToClaim = slot.IsReadyToClaim;
        return true;
    }

    /// <summary>
    /// Accepts and activates a quest by identifier in a free slot, creating fresh objective states.
    /// A quest already held, or a full registry, refuses the accept.
    /// </summary>
    public bool TryAcceptQuest(uint questId)
    {
        if (!QuestCatalog.TryGetQuest(questId, out var quest))
        {
            return false;
        }

        if (_registry.FindSlotIndex(questId) >= 0)
        {
            return false;
        }

        int freeSlot = _registry.FindFreeSlotIndex();
        if (freeSlot < 0)
        {
            return false;
        }

        // Objectives are copied into the slot's own array so progress updates never touch the
        // shared catalog entries.
        _registry.Allocate(freeSlot, in quest);
        return true;
    }

    /// <summary>
    /// Makes a held quest the tracked one; a quest that holds no slot cannot be pinned.
    /// </summary>
    public bool PinQuest(uint questId)
    {
        if (_registry.FindSlotIndex(questId) < 0)
        {
            return false;
        }

        _pinnedQuestId = questId;
        return true;
    }

    /// <summary>
    /// Drops a held quest and its progress, freeing its slot. An unclaimed reward is lost.
    /// </summary>
    public bool TryAbandonQuest(uint questId)
    {
        int index = _registry.FindSlotIndex(questId);
        if (index < 0)
        {
            return false;
        }

        _registry.GetSlotRef(index).Reset();
        return true;
    }

    /// <summary>
    /// Ticks quest timers and evaluates time limit failure conditions.
    /// </summary>
    public void StepTick(float dt) => QuestProgressAdvancer.StepTick(_registry.GetRawSlots(), dt);

    /// <summary>
    /// Reacts to an authoritative PvE mob death to update counter-kill objectives.
    /// </summary>
    public void RecordMobKill(MobArchetype archetype, EliteModifierKind eliteKind) =>
        QuestProgressAdvancer.RecordMobKill(_registry.GetRawSlots(), archetype, eliteKind);

    /// <summary>
    /// Records pilot position updates to evaluate waypoint intercept objectives.
    /// </summary>
    public void RecordPositionUpdate(Vector3 pilotPosition) =>
        QuestProgressAdvancer.RecordPositionUpdate(_registry.GetRawSlots(), pilotPosition);

    /// <summary>
    /// Attempts to confer the tracked quest's milestone rewards (EXP, cargo) to the player's profile.
    /// </summary>
    public bool TryClaimReward(PilotRpgCoordinator rpgCoordinator)
    {
        ArgumentNullException.ThrowIfNull(rpgCoordinator);

        int index = FindTrackedSlotIndex();
        return index >= 0 && ClaimSlot(index, rpgCoordinator);
    }

    /// <summary>
    /// Attempts to confer the given quest's milestone rewards (EXP, cargo) to the player's profile.
    /// </summary>
    public bool TryClaimReward(uint questId, PilotRpgCoordinator rpgCoordinator)
    {
        ArgumentNullException.ThrowIfNull(rpgCoordinator);

        int index = _registry.FindSlotIndex(questId);
        return index >= 0 && ClaimSlot(index, rpgCoordinator);
    }

    private bool ClaimSlot(int slotIndex, PilotRpgCoordinator rpgCoordinator)
    {
        ref var slot = ref _registry.GetSlotRef(slotIndex);
        // Only a quest whose objectives are all met and whose reward is unclaimed pays out.
        if (!slot.IsReadyToClaim) return false;

        var quest = slot.Definition;

        // Grant EXP
        rpgCoordinator.AddExperience(quest.RewardExp, out _);

        // Grant credits
        rpgCoordinator.Credits += quest.RewardCredits;

        // Grant Item reward
        if (quest.RewardItem.HasValue)
        {
            // The add result is discarded; the reward is marked claimed even if the item does not
            // fit.
            rpgCoordinator.Inventory.TryAddItem(quest.RewardItem.Value, 1, out _);
        }

        // The claimed quest is recorded and its slot freed, so a second call cannot grant the
        // reward twice.
        _completedQuestIds.Add(quest.QuestId);
        slot.Reset();
        return true;
    }

    /// <summary>
    /// The pinned quest while it holds a slot, otherwise the first held quest in slot order; -1
    /// when no quest is held.
    /// </summary>
    private int FindTrackedSlotIndex()
    {
        int pinned = _registry.FindSlotIndex(_pinnedQuestId);
        if (pinned >= 0)
        {
            return pinned;
        }

        var slots = _registry.GetRawSlots();
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].IsAllocated)
            {
                return i;
            }
        }

        return -1;
    }

    private static QuestDefinition CreateProgressSnapshot(in ActiveQuestSlot slot) =>
        slot.Definition with { Objectives = ImmutableArray.Create(slot.Objectives, 0, slot.ObjectiveCount) };
}
