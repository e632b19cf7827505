using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Simulation;

/// <summary>
/// Deterministically maps and assigns high-frequency simulation operations across temporal
/// sub-slices within a single 60Hz fixed tick. Distributes agent AI, radar scanning, and
/// projectile step operations to keep heavy ticks jitter-free at high entity counts.
/// </summary>
public static class StaggeredTickScheduler
{
    /// <summary>Number of 4 ms sub-slices a 16.67 ms fixed tick is partitioned into.</summary>
    public const int SubSliceCount = 4;

    /// <summary>
    /// Deterministically checks if a performance update for 
    /// an entity with the given unique identifier should run during the specified sub-slice.
    /// </summary>
    /// <param name="entityId">Unique 32-bit identifier of the agent or missile.</param>
    /// <param name="sliceIndex">Current sub-slice index (0 to 3).</param>
    /// <returns>True if the entity's operations belong to this sub-slice.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static bool BelongsToSubSlice(uint entityId, SubTickSliceIndex sliceIndex)
    {
        // Only the low two bits select the slice, so IDs spread evenly only if the low bits vary.
        // For example, ID 6 is 0b110 and runs in slice 2.
        return (entityId & 3U) == (uint)sliceIndex;
    }

    /// <summary>
    /// Computes the assigned sub-slice index for a given entity ID.
    /// </summary>
    /// <param name="entityId">Unique 32-bit identifier of the agent or missile.</param>
    /// <returns>Assigned sub-slice index (0 to 3).</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static SubTickSliceIndex GetAssignedSubSlice(uint entityId)
    {
        return (SubTickSliceIndex)(entityId & 3U);
    }

    /// <summary>
    /// Computes the scaled delta-time interval for an operation stepping during a 4 ms sub-slice.
    /// </summary>
    /// <param name="tickDeltaTimeSeconds">Canonical 16.67 ms fixed tick duration.</param>
    /// <returns>Sub-slice delta-time interval (tickDeltaTimeSeconds * 0.25).</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static float GetSubSliceDeltaTime(float tickDeltaTimeSeconds)
    {
        // With a 1/60 s tick, this gives about 0.00417 s per slice.
        return tickDeltaTimeSeconds * 0.25f;
    }

    /// <summary>
    /// Computes the next sub-slice index, wrapping from 3 back to 0.
    /// </summary>
    /// <param name="current">Current sub-slice index.</param>
    /// <returns>Next wrapped sub-slice index.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static SubTickSliceIndex NextSlice(SubTickSliceIndex current)
    {
        // Masking with 3 wraps 3 back to 0 without a branch. This is valid only because
        // SubSliceCount is 4, a power of two.
        return (SubTickSliceIndex)(((int)current + 1) & 3);
    }
}
