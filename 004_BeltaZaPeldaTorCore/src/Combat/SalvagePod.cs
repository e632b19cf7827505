using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Track physical auxiliary cargo salvage objects floated in space.
/// </summary>
public record struct SalvagePod(
    uint PodId,
    Vector3 Position,
    Vector3 Velocity,
    float RemainingLifetimeSeconds,
    ulong OwnerPilotId,
    uint ItemId,
    string ItemName,
    int Quantity,
    bool IsCollected = false)
{
    /// <summary>
    /// Lifetime at exactly zero already counts as expired, so a pod whose timer lands on 0 is
    /// removed the same tick rather than one tick later.
    /// </summary>
    public readonly bool IsExpired => RemainingLifetimeSeconds <= 0f;
}

/// <summary>
/// Snapshot of a pilot ship's tractor beam state used for salvage pickup.
/// </summary>
public readonly record struct TractorBeamState(
    Vector3 ShipPosition,
    Vector3 ShipVelocity,
    bool IsActive,
    ulong PilotId);
