/*
 * Advances active quest slots in place. A time step ages each active quest and fails it once its
 * time limit runs out. Kill, position and delivery events update matching objectives, then move
 * the slot to ObjectivesMet once all of them are complete. Every method writes through refs into
 * the caller's slot array and skips slots that are not Active, so failed, met or free slots stay
 * unchanged.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.PvE;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Npc;

namespace BeltaZa.PeldaTor.Core.Quests;

/// <summary>
/// Internal engine driving step time simulations and objective state changes on the slot array.
/// </summary>
internal static class QuestProgressAdvancer
{
    public static void StepTick(ActiveQuestSlot[] slots, float dt)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            // Taking a ref writes the change back into the array, whereas a copy of the struct
            // would lose it.
            ref var slot = ref slots[i];
            if (slot.Status != QuestStatus.Active)
            {
                continue;
            }

            slot.ElapsedTimeSeconds += dt;
            // A limit of zero or less means untimed. For example, with a limit of 60, elapsed 59.9
            // and dt 0.2, elapsed becomes 60.1 and the slot fails this tick.
            if (slot.Definition.TimeLimitSeconds > 0f && slot.ElapsedTimeSeconds >= slot.Definition.TimeLimitSeconds)
            {
                slot.Status = QuestStatus.Failed;
            }
        }
    }

    public static void RecordMobKill(ActiveQuestSlot[] slots, MobArchetype archetype, EliteModifierKind eliteKind)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            ref var slot = ref slots[i];
            if (slot.Status != QuestStatus.Active)
            {
                continue;
            }

            for (int j = 0; j < slot.ObjectiveCount; j++)
            {
                // Kill events reach every active quest whatever its kind, and the evaluator
                // decides per quest kind whether the kill counts.
                slot.Objectives[j] = QuestObjectiveEvaluator.EvaluateMobKill(slot.Objectives[j], slot.Definition, archetype, eliteKind);
            }

            EvaluateCompletion(ref slot);
        }
    }

    public static void RecordPositionUpdate(ActiveQuestSlot[] slots, Vector3 pilotPosition)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            ref var slot = ref slots[i];
            if (slot.Status != QuestStatus.Active || slot.Definition.Kind != QuestKind.WaypointRecon)
            {
                continue;
            }

            for (int j = 0; j < slot.ObjectiveCount; j++)
            {
                slot.Objectives[j] = slot.Objectives[j].WithWaypointCheck(pilotPosition);
            }

            EvaluateCompletion(ref slot);
        }
    }

    public static void RecordCourierDelivery(ActiveQuestSlot[] slots, ItemId itemId, int count, TraderId traderId)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            ref var slot = ref slots[i];
            if (slot.Status != QuestStatus.Active || slot.Definition.Kind != QuestKind.CourierDelivery)
            {
                continue;
            }

            for (int j = 0; j < slot.ObjectiveCount; j++)
            {
                slot.Objectives[j] = slot.Objectives[j].WithDeliveryCheck(itemId, count, traderId);
            }

            EvaluateCompletion(ref slot);
        }
    }

    private static void EvaluateCompletion(ref ActiveQuestSlot slot)
    {
        // Only the first ObjectiveCount entries are checked, because entries past it may hold
        // objectives left from an earlier quest; Reset does not clear them. A slot with no
        // objectives never reaches ObjectivesMet.
        if (QuestObjectiveEvaluator.AreAllObjectivesCompleted(slot.Objectives.AsSpan(0, slot.ObjectiveCount), slot.ObjectiveCount))
        {
            slot.Status = QuestStatus.ObjectivesMet;
        }
    }
}
