/*
 * Immutable snapshot of an in-flight area shell: caster, motion, aim point, blast and collision
 * radii, peak damage, lifetime.
 */
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat;

public readonly record struct AoeOrdnanceShell(
    uint ShellId,
    uint CasterEntityId,
    Vector3 Position,
    Vector3 Velocity,
    Vector3 DesignatedTarget,
    float BlastRadiusMeters,
    float MaxDamage,
    float OrdnanceCollisionRadius,
    float RemainingLifetimeSeconds,
    bool IsActive);
