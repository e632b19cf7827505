using System.Numerics;
using System.Runtime.CompilerServices;
using BeltaZa.PeldaTor.Core.Combat;

namespace BeltaZa.PeldaTor.Core.Guidance;

/// <summary>
/// State of one projectile in flight: who fired it, where it is, its velocity, how long it has
/// left, its combat ratings, and whether it is still active; the damage kind and shield
/// penetration come from the weapon that fired it.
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
    bool IsActive,
    DamageKind DamageType = DamageKind.Kinetic,
    bool IsShieldPenetrating = false);
