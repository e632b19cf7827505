/*
 * Holds eight quest slots, each with a four-entry objective buffer created once in the constructor
 * and reused by Allocate. Callers look a slot up by quest id or find a free one, then allocate
 * into it. The raw array and slot refs expose the same storage that the progress advancer mutates.
 */
using System;

namespace BeltaZa.PeldaTor.Core.Quests;

/// <summary>
/// Pre-allocated, fixed memory layout registry storing concurrent active quest slots, with no allocations after construction.
/// </summary>
internal sealed class QuestSlotRegistry
{
    public const int MaxActiveQuests = 8;
    private const int MaxObjectivesPerQuest = 4;

    private readonly ActiveQuestSlot[] _slots = new ActiveQuestSlot[MaxActiveQuests];

    public QuestSlotRegistry()
    {
        for (int i = 0; i < MaxActiveQuests; i++)
        {
            _slots[i].Objectives = new QuestObjective[MaxObjectivesPerQuest];
        }
    }

    public ActiveQuestSlot[] GetRawSlots() => _slots;

    public int ActiveCount
    {
        get
        {
            int count = 0;
            for (int i = 0; i < MaxActiveQuests; i++)
            {
                if (_slots[i].IsAllocated)
                {
                    count++;
                }
            }
            return count;
        }
    }

    public ref ActiveQuestSlot GetSlotRef(int index)
    {
        return ref _slots[index];
    }

    public int FindSlotIndex(uint questId)
    {
        for (int i = 0; i < MaxActiveQuests; i++)
        {
            if (_slots[i].IsAllocated && _slots[i].Definition.QuestId == questId)
            {
                return i;
            }
        }
        return -1;
    }

    public int FindFreeSlotIndex()
    {
        for (int i = 0; i < MaxActiveQuests; i++)
        {
            // A TurnedIn slot still counts as allocated but is treated as free here, so a finished
            // quest can be overwritten. Until then, FindSlotIndex and ActiveCount still see it.
            if (!_slots[i].IsAllocated || _slots[i].Status == QuestStatus.TurnedIn)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the id of the first Active quest in slot order, or 0 when none is active.
    /// </summary>
    public uint FindNextActiveQuestId()
    {
        for (int i = 0; i < MaxActiveQuests; i++)
        {
            if (_slots[i].IsAllocated && _slots[i].Status == QuestStatus.Active)
            {
                return _slots[i].Definition.QuestId;
            }
        }
        return 0u;
    }

    public void Allocate(int slotIndex, in QuestDefinition quest)
    {
        ref var slot = ref _slots[slotIndex];
        slot.Definition = quest;
        slot.Status = QuestStatus.Active;
        slot.ElapsedTimeSeconds = 0f;
        slot.RewardClaimed = false;
        // Objectives beyond four are dropped, so a quest defining six gets ObjectiveCount 4, and
        // buffer entries past the count keep older data.
        slot.ObjectiveCount = Math.Min(quest.Objectives.Length, MaxObjectivesPerQuest);
        for (int j = 0; j < slot.ObjectiveCount; j++)
        {
            slot.Objectives[j] = quest.Objectives[j];
        }
    }
}
