using System.Numerics;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Npc;

namespace BeltaZa.PeldaTor.Core.Quests;

/// <summary>
/// Represents an individual objective node (e.g., kill counter or arrival trigger waypoint).
/// Strictly uses standard value-system vectors, free of MonoGame dependencies.
/// </summary>
public readonly record struct QuestObjective(
    string Description,
    int CurrentCount,
    int TargetCount,
    bool IsCompleted,
    Vector3? TargetWaypoint = null,
    float CompletionRadius = 50.0f,
    ItemId? DeliveryItemId = null,
    TraderId? DeliveryTraderId = null)
{
    /// <summary>
    /// Creates a counter-based target (e.g., slay N enemies).
    /// </summary>
    public static QuestObjective CreateCounter(string description, int targetCount) => new(
        Description: description,
        CurrentCount: 0,
        TargetCount: targetCount,
        IsCompleted: false);

    /// <summary>
    /// Creates a spatial navigation trigger (e.g., travel to sector waypoint coordinates).
    /// </summary>
    public static QuestObjective CreateWaypoint(string description, Vector3 waypoint, float radius = 50.0f) => new(
        Description: description,
        CurrentCount: 0,
        TargetCount: 1,
        IsCompleted: false,
        TargetWaypoint: waypoint,
        CompletionRadius: radius);

    /// <summary>
    /// Returns a copy of this objective with the current count incremented, clamped to target count.
    /// </summary>
    public QuestObjective WithIncrement(int delta = 1)
    {
        // A completed objective is returned unchanged, so later increments never move the count
        // past the target.
        if (IsCompleted)
        {
            return this;
        }

        // A negative delta lowers the count and a zero delta can complete an objective whose
        // target is zero or less.
        int nextCount = CurrentCount + delta;
        bool completed = nextCount >= TargetCount;

        // Completion clamps the count to the target, e.g. 4 of 5 plus a delta of 3 gives 5 of 5,
        // not 7.
        return this with
        {
            CurrentCount = completed ? TargetCount : nextCount,
            IsCompleted = completed
        };
    }

    /// <summary>
    /// Evaluates whether the specified pilot coordinates satisfy the waypoint radial proximity threshold.
    /// </summary>
    public QuestObjective WithWaypointCheck(Vector3 pilotPosition)
    {
        // Counter objectives have no waypoint and are never completed by position.
        if (IsCompleted || !TargetWaypoint.HasValue)
        {
            return this;
        }

        float distance = Vector3.Distance(pilotPosition, TargetWaypoint.Value);
        // The boundary counts as arrival: a pilot exactly 50 units away meets the default radius.
        if (distance <= CompletionRadius)
        {
            return this with
            {
                CurrentCount = 1,
                IsCompleted = true
            };
        }

        return this;
    }

    /// <summary>
    /// Counts a delivery of count units toward a courier objective when the item matches and, if
    /// the objective names a trader, the delivery went to that trader.
    /// </summary>
    public QuestObjective WithDeliveryCheck(ItemId itemId, int count, TraderId traderId)
    {
        // Objectives without a delivery item are never advanced by deliveries.
        if (IsCompleted || !DeliveryItemId.HasValue || DeliveryItemId.Value != itemId || count <= 0)
        {
            return this;
        }

        if (DeliveryTraderId.HasValue && DeliveryTraderId.Value != traderId)
        {
            return this;
        }

        return WithIncrement(count);
    }
}
