using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Inventory;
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
    private static readonly InventoryItemData TitaniumOre = InventoryItemData.CreateMineral(401, "Titanium Ore", 0.2f);
    private static readonly InventoryItemData HyperAlloyScrap = InventoryItemData.CreateMineral(402, "Hyper-Alloy Scrap", 0.3f);
    private static readonly InventoryItemData PlasmaCore = InventoryItemData.CreateMineral(404, "Plasma Energy Core", 0.8f);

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
            RewardItem: TitaniumOre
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
            RewardItem: HyperAlloyScrap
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
            RewardItem: PlasmaCore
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
            RewardItem: null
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
/// </summary>
public sealed class QuestCoordinator
{
    private QuestDefinition _currentQuest;
    private QuestObjective[] _objectives = Array.Empty<QuestObjective>();
    private QuestStatus _status = QuestStatus.NotStarted;
    private float _elapsedTimeSeconds;
    private bool _rewardClaimed;

    /// <summary>
    /// Gets the quest definition currently being tracked, or default if no quest is active.
    /// </summary>
    public QuestDefinition CurrentQuest => _currentQuest;

    /// <summary>
    /// Gets the current execution status of the tracked quest.
    /// </summary>
    public QuestStatus Status => _status;

    /// <summary>
    /// Gets a value indicating whether a quest is currently active.
    /// </summary>
    public bool HasActiveQuest => _status == QuestStatus.Active;

    /// <summary>
    /// Gets a value indicating whether the active quest has completed all goals and reward is unclaimed.
    /// </summary>
    public bool IsReadyToClaim => _status == QuestStatus.Completed && !_rewardClaimed;

    /// <summary>
    /// Gets a read-only span of active quest objectives.
    /// </summary>
    public ReadOnlySpan<QuestObjective> Objectives => _objectives;

    /// <summary>
    /// Accepts and activates a quest by identifier, creating fresh objective states.
    /// </summary>
    public bool TryAcceptQuest(uint questId)
    {
        if (!QuestCatalog.TryGetQuest(questId, out var quest))
        {
            return false;
        }

        // Accepting replaces any quest in progress, discarding its progress and unclaimed reward.
        _currentQuest = quest;
        // Objectives are copied into a private array so progress updates never touch the shared
        // catalog entries.
        _objectives = quest.Objectives.AsSpan().ToArray();
        _status = QuestStatus.Active;
        _elapsedTimeSeconds = 0f;
        _rewardClaimed = false;
        return true;
    }

    /// <summary>
    /// Ticks quest timers and evaluates time limit failure conditions.
    /// </summary>
    public void StepTick(float dt)
    {
        if (_status != QuestStatus.Active) return;

        _elapsedTimeSeconds += dt;
        // A limit of zero or less means the quest has no time limit.
        if (_currentQuest.TimeLimitSeconds > 0f && _elapsedTimeSeconds >= _currentQuest.TimeLimitSeconds)
        {
            _status = QuestStatus.Failed;
        }
    }

    /// <summary>
    /// Reacts to an authoritative PvE mob death to update counter-kill objectives.
    /// </summary>
    public void RecordMobKill(MobArchetype archetype, EliteModifierKind eliteKind)
    {
        // Kills outside the Active state are ignored, so completed or failed quests cannot gain
        // progress.
        if (_status != QuestStatus.Active) return;

        for (int i = 0; i < _objectives.Length; i++)
        {
            if (_objectives[i].IsCompleted) continue;

            // Every incomplete objective of a matching quest is incremented by the same kill, not
            // just the first one.
            if (_currentQuest.Kind == QuestKind.EliminationBounty)
            {
                // Bounty kills are matched by hard-coded quest id; a new bounty quest gains no
                // progress unless added here.
                if (_currentQuest.QuestId == 103 && eliteKind == EliteModifierKind.ShinyGold)
                {
                    _objectives[i] = _objectives[i].WithIncrement(1);
                }
                else if (_currentQuest.QuestId == 102 && archetype == MobArchetype.SwarmDrone)
                {
                    _objectives[i] = _objectives[i].WithIncrement(1);
                }
            }
            else if (_currentQuest.Kind == QuestKind.LicenseTrial && archetype != MobArchetype.None)
            {
                _objectives[i] = _objectives[i].WithIncrement(1);
            }
        }

        EvaluateCompletion();
    }

    /// <summary>
    /// Records pilot position updates to evaluate waypoint intercept objectives.
    /// </summary>
    public void RecordPositionUpdate(Vector3 pilotPosition)
    {
        // Only waypoint quests react to position, and each unfinished checkpoint is tested
        // independently, so they may be reached in any order.
        if (_status != QuestStatus.Active || _currentQuest.Kind != QuestKind.WaypointRecon) return;

        for (int i = 0; i < _objectives.Length; i++)
        {
            if (!_objectives[i].IsCompleted)
            {
                _objectives[i] = _objectives[i].WithWaypointCheck(pilotPosition);
            }
        }

        EvaluateCompletion();
    }

    /// <summary>
    /// Attempts to confer milestone rewards (EXP, cargo) to the player's profile.
    /// </summary>
    public bool TryClaimReward(PilotRpgCoordinator rpgCoordinator)
    {
        ArgumentNullException.ThrowIfNull(rpgCoordinator);

        // The claimed flag keeps a second call from granting the reward twice.
        if (!IsReadyToClaim) return false;

        // Grant EXP
        rpgCoordinator.AddExperience(_currentQuest.RewardExp, out _);

        // Grant credits
        rpgCoordinator.Credits += _currentQuest.RewardCredits;

        // Grant Item reward
        if (_currentQuest.RewardItem.HasValue)
        {
            // The add result is discarded; the reward is marked claimed even if the item does not
            // fit.
            rpgCoordinator.Inventory.TryAddItem(_currentQuest.RewardItem.Value, 1, out _);
        }

        _rewardClaimed = true;
        return true;
    }

    private void EvaluateCompletion()
    {
        // A quest with no objectives never completes through this check.
        if (_objectives.Length == 0) return;

        for (int i = 0; i < _objectives.Length; i++)
        {
            if (!_objectives[i].IsCompleted)
            {
                return;
            }
        }

        // Completion is reached only once every objective reports done.
        _status = QuestStatus.Completed;
    }
}
