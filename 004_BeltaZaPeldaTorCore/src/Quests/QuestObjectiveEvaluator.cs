/*
 * Stateless rules that turn a mob kill into objective progress and decide whether a quest's
 * objectives are all done. The progress advancer applies the first to each objective of every
 * active quest and uses the second to mark completion.
 */
using System.Numerics;
using BeltaZa.PeldaTor.Core.PvE;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Npc;

namespace BeltaZa.PeldaTor.Core.Quests;

/// <summary>
/// Pure, stateless domain functions updating individual quest objectives.
/// </summary>
public static class QuestObjectiveEvaluator
{
    public static QuestObjective EvaluateMobKill(QuestObjective objective, in QuestDefinition quest, MobArchetype archetype, EliteModifierKind eliteKind)
    {
        // Completed objectives come back unchanged, so further kills never push them past
        // completion.
        if (objective.IsCompleted)
        {
            return objective;
        }

        if (quest.Kind == QuestKind.EliminationBounty)
        {
            // Bounty quests match by id: 103 counts only ShinyGold elites and 102 only SwarmDrone
            // kills. Other bounty ids gain nothing here.
            if (quest.QuestId == 103u && eliteKind == EliteModifierKind.ShinyGold)
            {
                return objective.WithIncrement(1);
            }
            if (quest.QuestId == 102u && archetype == MobArchetype.SwarmDrone)
            {
                return objective.WithIncrement(1);
            }
        }
        else if (quest.Kind == QuestKind.LicenseTrial && archetype != MobArchetype.None)
        {
            return objective.WithIncrement(1);
        }

        return objective;
    }

    /// <summary>
    /// True when the first count objectives are all completed; a quest with no objectives never
    /// completes.
    /// </summary>
    public static bool AreAllObjectivesCompleted(ReadOnlySpan<QuestObjective> objectives, int count)
    {
        // Clamping to the span length keeps a count larger than the array from reading past it. A
        // zero or negative count returns false.
        int checkedCount = Math.Min(count, objectives.Length);
        if (checkedCount <= 0)
        {
            return false;
        }

        for (int i = 0; i < checkedCount; i++)
        {
            if (!objectives[i].IsCompleted)
            {
                return false;
            }
        }

        return true;
    }
}
