using System;

namespace BeltaZa.PeldaTor.Core.Radar;

/// <summary>
/// Immutable snapshot representing the complete parallel tracking state of the player's radar subsystem across up to 8 concurrent target locks.
/// </summary>
/// <param name="OverallState">The overall lock state of the engagement.</param>
/// <param name="CooldownRemaining">The remaining cooldown time.</param>
/// <param name="ActiveTargetCount">The count of tracking slots currently containing an actively locked entity.</param>
/// <param name="FullyLockedTargetCount">The count of tracking slots that are fully locked.</param>
/// <param name="Slot0">Tracking slot 0.</param>
/// <param name="Slot1">Tracking slot 1.</param>
/// <param name="Slot2">Tracking slot 2.</param>
/// <param name="Slot3">Tracking slot 3.</param>
/// <param name="Slot4">Tracking slot 4.</param>
/// <param name="Slot5">Tracking slot 5.</param>
/// <param name="Slot6">Tracking slot 6.</param>
/// <param name="Slot7">Tracking slot 7.</param>
public readonly record struct MultiTargetLockState(
    RadarLockState OverallState,
    float CooldownRemaining,
    int ActiveTargetCount,
    int FullyLockedTargetCount,
    LockTargetSlot Slot0 = default,
    LockTargetSlot Slot1 = default,
    LockTargetSlot Slot2 = default,
    LockTargetSlot Slot3 = default,
    LockTargetSlot Slot4 = default,
    LockTargetSlot Slot5 = default,
    LockTargetSlot Slot6 = default,
    LockTargetSlot Slot7 = default)
{
    /// <summary>
    /// Gets a slot by its zero-based index; an index outside 0..7 yields an empty slot.
    /// </summary>
    public LockTargetSlot GetSlot(int index) => index switch
    {
        0 => Slot0,
        1 => Slot1,
        2 => Slot2,
        3 => Slot3,
        4 => Slot4,
        5 => Slot5,
        6 => Slot6,
        7 => Slot7,
        _ => LockTargetSlot.Empty
    };

    /// <summary>
    /// Returns a new state with the specified slot updated by its zero-based index.
    /// </summary>
    public MultiTargetLockState WithSlot(int index, in LockTargetSlot slot) => index switch
    {
        0 => this with { Slot0 = slot },
        1 => this with { Slot1 = slot },
        2 => this with { Slot2 = slot },
        3 => this with { Slot3 = slot },
        4 => this with { Slot4 = slot },
        5 => this with { Slot5 = slot },
        6 => this with { Slot6 = slot },
        7 => this with { Slot7 = slot },
        _ => this
    };

    /// <summary>
    /// Iteratively scans the 8 slots and copies active, non-empty targets into the destination span.
    /// </summary>
    /// <returns>The count of active entries copied into the destination span.</returns>
    public int CopyActiveSlotsTo(Span<LockTargetSlot> destination)
    {
        int copiedCount = 0;
        // All eight slots are scanned, stopping once destination is full.
        int maxIterate = 8;
        for (int i = 0; i < maxIterate && copiedCount < destination.Length; i++)
        {
            var slot = GetSlot(i);
            if (slot.IsActive)
            {
                // Active targets are packed to the front in slot order. For example, active slots
                // 1 and 4 land in destination[0] and destination[1]. The loop stops once
                // destination is full, so writes stay within destination.
                destination[copiedCount++] = slot;
            }
        }

        // Entries past the returned count are left untouched and may hold stale data.
        return copiedCount;
    }

    /// <summary>
    /// Gets the default initial cockpit tracking state where no targets are designated and all tracking slots are empty.
    /// </summary>
    public static MultiTargetLockState Initial => new(
        OverallState: RadarLockState.Idle,
        CooldownRemaining: 0f,
        ActiveTargetCount: 0,
        FullyLockedTargetCount: 0);
}
