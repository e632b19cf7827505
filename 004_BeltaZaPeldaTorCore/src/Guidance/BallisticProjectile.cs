using System.Numerics;
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Guidance;

/// <summary>
/// State of one projectile in flight: who fired it, where it is, its velocity, how long it has
/// left, its combat ratings, and whether it is still active.
/// </summary>
public readonly record struct BallisticProjectile(
    uint ProjectileId,
    uint ShooterEntityId,
    Vector3 Position,
    Vector3 Velocity,
    float RemainingLifetimeSeconds,
    float Damage,
    float PierceRating,
    float AccuracyRating,
    bool IsActive);
