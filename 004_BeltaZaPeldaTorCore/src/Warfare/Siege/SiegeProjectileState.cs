using System.Numerics;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Siege;

/// <summary>
/// Immutable zero-heap siege artillery, bomber strike, CAS gunship, or kinetic impactor projectile state.
/// </summary>
/// <param name="ProjectileId">Unique monotonic projectile identifier.</param>
/// <param name="FiringFaction">Faction that launched this siege projectile.</param>
/// <param name="Kind">Kind of siege ordnance.</param>
/// <param name="CurrentPosition">Current global world coordinates (meters).</param>
/// <param name="Velocity">Physical velocity vector (meters per second).</param>
/// <param name="TargetCoordinates">Target global world coordinates (meters).</param>
/// <param name="BlastRadiusMeters">Blast damage radius upon impact (meters).</param>
/// <param name="DirectDamage">Direct hull damage amount (pts).</param>
/// <param name="IsDetonated">Whether the projectile has impacted target and detonated.</param>
public readonly record struct SiegeProjectileState(
    uint ProjectileId,
    ZoneFaction FiringFaction,
    SiegeOrdnanceKind Kind,
    Vector3 CurrentPosition,
    Vector3 Velocity,
    Vector3 TargetCoordinates,
    float BlastRadiusMeters,
    float DirectDamage,
    bool IsDetonated)
{
    /// <summary>
    /// Gets whether projectile has arrived at target coordinates (distance below blast radius threshold).
    /// </summary>
    public bool HasReachedTarget => Vector3.Distance(CurrentPosition, TargetCoordinates) <= BlastRadiusMeters * 0.5f;
}
