namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Represents the operational domain or physical execution plane of a Mob Archetype.
/// Determines spawn bounds resolutions and collision check rules against terrain.
/// </summary>
public enum MobOperationalDomain
{
    /// <summary>
    /// Aerial combat operations (spawned above dynamic terrain ground elevation + minimum flight clearance margin).
    /// </summary>
    Aerial = 0,

    /// <summary>
    /// Ground combat operations (strictly bound to match runtime terrain ground surface contact elevation).
    /// </summary>
    Ground = 1
}

/// <summary>
/// Extension utilities for classifying NPC archetypes into discrete physical operational planes.
/// </summary>
public static class MobOperationalDomainExtensions
{
    /// <summary>
    /// Returns true if the archetype belongs to the ground combat plane (static turrets and chassis tanks).
    /// </summary>
    public static bool IsGroundUnit(this MobArchetype archetype)
    {
        // Only these two archetypes count as ground units. Every other value, including unknown
        // ones, is treated as aerial.
        return archetype switch
        {
            MobArchetype.GroundFlakTurret => true,
            MobArchetype.GroundSiegeTank => true,
            _ => false
        };
    }

    /// <summary>
    /// Returns true if the archetype belongs to the aerial combat plane.
    /// </summary>
    public static bool IsAerialUnit(this MobArchetype archetype)
    {
        // Aerial is defined as "not ground", so the two checks can never disagree or both be
        // false.
        return !IsGroundUnit(archetype);
    }

    /// <summary>
    /// Maps the mob archetype to its active runtime operational physics domain.
    /// </summary>
    public static MobOperationalDomain GetOperationalDomain(this MobArchetype archetype)
    {
        // This derives from IsGroundUnit, so the domain always agrees with the spawn and
        // validation rules that use the same test.
        return IsGroundUnit(archetype) ? MobOperationalDomain.Ground : MobOperationalDomain.Aerial;
    }
}
