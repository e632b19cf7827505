using System.Numerics;

namespace BeltaZa.Framework.Netcode.Interpolation;

/// <summary>
/// Represents the locally re-simulated, smoothed-out visual state of an entity extrapolated
/// from past server snapshots to bypass network latency gaps.
/// </summary>
public readonly record struct InterpolatedEntityState(
    uint EntityId,
    Vector3 Position,
    Quaternion Orientation,
    Vector3 LinearVelocity,
    float SpeedMetersPerSec,
    float ShieldPoints,
    float HullIntegrity,
    bool IsExtrapolated);
