using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Represents an impact event resulting from a combat collision between an entity and a projectile.
/// </summary>
public readonly record struct CombatCollisionImpact(
    uint TargetEntityId,
    int TargetIndex,
    uint AttackerEntityId,
    uint OrdnanceId,
    Vector3 ImpactPosition,
    DamageResolutionResult DamageResult,
    bool IsMissile);
