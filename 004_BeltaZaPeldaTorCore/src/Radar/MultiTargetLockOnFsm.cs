using System;
using BeltaZa.PeldaTor.Core.Weapons;

namespace BeltaZa.PeldaTor.Core.Radar;

/// <summary>
/// Pure, stateless deterministic Finite State Machine driving multi-target radar acquisition, confirmation, and missile salvo allocation logic.
/// </summary>
/// <remarks>
/// This module works on an 8-slot target array and distributes missiles across the actively tracked targets.
/// </remarks>
public static class MultiTargetLockOnFsm
{
    /// <summary>
    /// Applies the missile distribution across the active target slots.
    /// </summary>
    /// <returns>The count of fully locked slots among the active ones.</returns>
    private static int ApplySalvoDistribution(int totalMissiles, Span<LockTargetSlot> slots, int activeCount)
    {
        // One allocation per active slot. The first activeCount entries of slots must be the
        // active targets, because allocations are applied by position.
        Span<int> allocations = stackalloc int[activeCount];
        SalvoDistributionResolver.DistributeSalvo(totalMissiles, activeCount, allocations);

        int fullyLockedCount = 0;
        for (int i = 0; i < activeCount; i++)
        {
            if (slots[i].IsFullyLocked)
            {
                fullyLockedCount++;
            }

            // The slot is replaced rather than mutated, since LockTargetSlot is a readonly record
            // struct.
            slots[i] = slots[i] with { AllocatedMissiles = allocations[i] };
        }

        return fullyLockedCount;
    }
}
