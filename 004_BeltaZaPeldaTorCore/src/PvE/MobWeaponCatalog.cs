using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Weapons;

namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Deterministic catalog providing standardized weapon templates optimized for different
/// NPC chassis and domain operational planes.
/// </summary>
public static class MobWeaponCatalog
{
    /// <summary>
    /// NPC Pulse Blaster (ID 901) - Fast-firing thermal weapon optimized for aerial swarm drones.
    /// </summary>
    public static readonly StandardWeaponSpec DronePulseLaser = new StandardWeaponSpec(
        901u,
        "NPC Pulse Blaster",
        18.0f,
        150.0f,
        450.0f,
        650.0f,
        2.0f,
        0.5f,
        24.0f,
        20.0f,
        100.0f,
        2.0f,
        DamageKind.Thermal,
        0.35f,
        350.0f,
        600.0f,
        false,
        -0.2617994f,
        1.4835298f,
        1,
        0f,
        60.0f,
        0.0001f,
        9.81f,
        0.005f,
        0.045f,
        0.004f,
        0.08f,
        0.4f,
        0.15f);

    /// <summary>
    /// NPC Flak Cannon (ID 902) - Mid-range kinetic burst weapon optimized for ground combat chassis.
    /// </summary>
    public static readonly StandardWeaponSpec TurretFlakCannon = new StandardWeaponSpec(
        902u,
        "NPC Flak Cannon",
        38.0f,
        280.0f,
        520.0f,
        800.0f,
        2.5f,
        1.0f,
        30.0f,
        15.0f,
        100.0f,
        3.0f,
        DamageKind.Kinetic,
        0.40f,
        500.0f,
        900.0f,
        false,
        -0.2617994f,
        1.4835298f,
        1,
        0f,
        0f,
        0.0001f,
        9.81f,
        0.005f,
        0.045f,
        0.004f,
        0.08f,
        0.4f,
        0.15f);

    /// <summary>
    /// NPC Capital Barrage (ID 903) - High-yield heavy explosive weapon optimized for massive siege bosses.
    /// </summary>
    public static readonly StandardWeaponSpec BossHeavyBarrage = new StandardWeaponSpec(
        903u,
        "NPC Capital Barrage",
        75.0f,
        350.0f,
        480.0f,
        550.0f,
        3.0f,
        0.75f,
        32.0f,
        16.0f,
        100.0f,
        3.5f,
        DamageKind.Explosive,
        0.50f,
        800.0f,
        1400.0f,
        false,
        -0.2617994f,
        1.4835298f,
        1,
        0f,
        120.0f,
        0.0001f,
        9.81f,
        0.005f,
        0.045f,
        0.004f,
        0.08f,
        0.4f,
        0.15f);

    /// <summary>
    /// Selects the default weapon blueprint for a given mob archetype.
    /// </summary>
    public static StandardWeaponSpec GetWeaponForArchetype(MobArchetype archetype)
    {
        // The tank shares the turret's flak cannon. The drone, NPC pilot and any unknown archetype
        // fall back to the pulse blaster.
        return archetype switch
        {
            MobArchetype.GroundFlakTurret => TurretFlakCannon,
            MobArchetype.GroundSiegeTank => TurretFlakCannon,
            MobArchetype.AirCruiserBoss => BossHeavyBarrage,
            _ => DronePulseLaser
        };
    }
}
