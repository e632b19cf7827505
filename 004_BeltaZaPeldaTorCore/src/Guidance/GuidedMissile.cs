using System.Numerics;
using BeltaZa.PeldaTor.Core.Combat;

namespace BeltaZa.PeldaTor.Core.Guidance;

/// <summary>
/// Represents a tracking missile or smart ordnance projectile stored in a pre-allocated missile array.
/// Tracks target-guidance parameters, steering turn limits, and terminal proximity sensors (VT-style triggers).
/// </summary>
public readonly record struct GuidedMissile(
    uint MissileId,
    uint ShooterEntityId,
    uint TargetEntityId,
    Vector3 Position,
    Vector3 Velocity,
    float Speed,
    float MaxTurnRateRadPerSec,
    float ProximityFuseRadius,
    float Damage,
    float PierceRating,
    float AccuracyRating,
    float RemainingLifetimeSeconds,
    bool IsActive,
    bool IsSpoofed,
    DamageKind DamageType = DamageKind.Explosive,
    bool IsShieldPenetrating = false);
