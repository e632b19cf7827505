using System.Numerics;

namespace BeltaZa.Framework.Netcode.LagCompensation;

/// <summary>
/// A zero-allocation, cache-line friendly historical snapshot capturing an entity's position,
/// hitbox orientation, and bounding sphere radius at a specific simulation tick.
/// </summary>
public readonly record struct HistoricalHitboxSnapshot(
    uint EntityId,
    uint Tick,
    Vector3 Position,
    Quaternion Orientation,
    float HitRadiusMeters,
    Vector3 Forward,
    Vector3 LinearVelocity = default); // Linear velocity for sub-tick extrapolation
