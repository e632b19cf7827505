using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Weapons;

/// <summary>
/// Static allocation-free resolver distributing multi-launcher salvos across concurrent target locks.
/// </summary>
public static class SalvoDistributionResolver
{
    public const int MaxConcurrentTargets = 8;

    /// <summary>
    /// Distributes N missiles across multiple target locks with strictly zero allocations.
    /// </summary>
    public static void DistributeSalvo(int totalSalvoMissiles, int targetCount, Span<int> outAllocations)
    {
        // Zero or negative missiles or targets leave every slot at zero.
        if (targetCount <= 0 || totalSalvoMissiles <= 0)
        {
            outAllocations.Clear();
            return;
        }

        // Targets beyond the span's length receive nothing, so the span size limits how many locks
        // are served.
        int assignedTargets = Math.Min(targetCount, outAllocations.Length);
        if (assignedTargets <= 0)
        {
            return;
        }

        int baseMissilesPerTarget = totalSalvoMissiles / assignedTargets;
        // The remainder goes one each to the lowest indices; e.g. 7 missiles over 3 targets gives
        // 3, 2, 2.
        int remainderMissiles = totalSalvoMissiles % assignedTargets;

        for (int i = 0; i < assignedTargets; i++)
        {
            outAllocations[i] = baseMissilesPerTarget + (i < remainderMissiles ? 1 : 0);
        }

        for (int i = assignedTargets; i < outAllocations.Length; i++)
        {
            outAllocations[i] = 0;
        }
    }

    /// <summary>
    /// Scalar query evaluating allocated missiles for targetIndex dynamically.
    /// </summary>
    public static int CalculateTargetMissileCount(int totalSalvoMissiles, int targetCount, int targetIndex)
    {
        if (targetCount <= 0 || totalSalvoMissiles <= 0 || targetIndex < 0 || targetIndex >= targetCount)
        {
            return 0;
        }

        // Matches DistributeSalvo only when targetCount fits the span, since this overload never
        // clamps the count.
        int baseMissilesPerTarget = totalSalvoMissiles / targetCount;
        int remainderMissiles = totalSalvoMissiles % targetCount;

        return baseMissilesPerTarget + (targetIndex < remainderMissiles ? 1 : 0);
    }
}
