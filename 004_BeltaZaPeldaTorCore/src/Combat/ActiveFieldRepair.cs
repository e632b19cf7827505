/*
 * Immutable timed repair effect with per-second shield and hull rates.
 */
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat;

public readonly record struct ActiveFieldRepair(
    uint ItemId,
    RepairKind Kind,
    float ShieldPerSecond,
    float HullPerSecond,
    float RemainingSeconds)
{
    /// <summary>
    /// Zero or negative remaining time counts as inactive.
    /// </summary>
    public bool IsActive => RemainingSeconds > 0f;
}
