using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Defines the distinct hull equipment archetypes.
/// </summary>
public readonly record struct HullItemSpec(
    uint ItemId,
    string Name,
    FrameRole AllowedFrameRole,
    float BaseDefenseRating,
    float EvasionModifier,
    float KineticResistance,
    float ThermalResistance,
    float ExplosiveResistance,
    float MaxCarryWeightKg)
{
    /// <summary>
    /// Returns whether this hull spec is compatible with a specific airframe class.
    /// </summary>
    public bool CanMountOn(FrameRole role) =>
        AllowedFrameRole == FrameRole.Universal || AllowedFrameRole == role;

    /// <summary>
    /// Factory defaults give the standard hull; callers may pass another id or name to make a
    /// variant with the same stats. Resistances are fractions, so 0.10 removes 10% of that damage
    /// type, and a negative evasion modifier is a penalty.
    /// </summary>
    public static HullItemSpec CreateInterceptorLightweightHull(
        uint itemId = 501,
        string name = "Talon Composite Aero-Plating")
    {
        // Interceptor hull trades defense for evasion: the lowest defense and carry weight of the
        // four, but the only one with +15% evasion.
        return new HullItemSpec(
            ItemId: itemId,
            Name: name,
            AllowedFrameRole: FrameRole.Interceptor,
            BaseDefenseRating: 140f,
            EvasionModifier: 0.15f,       // +15% evasion
            KineticResistance: 0.10f,     // 10% DR against kinetics
            ThermalResistance: 0.15f,     // 15% DR against energy/plasma
            ExplosiveResistance: 0.05f,   // 5% DR against missiles
            MaxCarryWeightKg: 1200f);
    }

    public static HullItemSpec CreateAssaultReinforcedSiegeHull(
        uint itemId = 502,
        string name = "Bastion Tungsten Siege Plating")
    {
        // The heaviest-armored hull: the highest defense rating and resistances in return for a
        // 10% evasion penalty.
        return new HullItemSpec(
            ItemId: itemId,
            Name: name,
            AllowedFrameRole: FrameRole.AssaultHybrid,
            BaseDefenseRating: 480f,
            EvasionModifier: -0.10f,      // -10% maneuverability penalty
            KineticResistance: 0.35f,     // 35% DR against bullets
            ThermalResistance: 0.25f,     // 25% DR against beams
            ExplosiveResistance: 0.30f,   // 30% DR against torpedoes
            MaxCarryWeightKg: 4500f);
    }

    public static HullItemSpec CreateBomberArmorPlatedHull(
        uint itemId = 503,
        string name = "Harbinger Armored Bay Hull")
    {
        // The bomber hull has the largest carry weight (6000 kg) to hold ordnance, with middling
        // resistances and a small evasion penalty.
        return new HullItemSpec(
            ItemId: itemId,
            Name: name,
            AllowedFrameRole: FrameRole.Bomber,
            BaseDefenseRating: 320f,
            EvasionModifier: -0.05f,      // -5% maneuverability penalty
            KineticResistance: 0.25f,     // 25% DR against tracking rounds
            ThermalResistance: 0.20f,     // 20% DR against thermal flares
            ExplosiveResistance: 0.25f,   // 25% DR against bomb fragmentation
            MaxCarryWeightKg: 6000f);
    }

    public static HullItemSpec CreateSupportNaniteInfusedHull(
        uint itemId = 504,
        string name = "Aegis Nanite-Infused Alloy Hull")
    {
        // The support hull leans toward thermal resistance (0.30, the highest of the four) and
        // keeps a small evasion bonus for VTOL handling.
        return new HullItemSpec(
            ItemId: itemId,
            Name: name,
            AllowedFrameRole: FrameRole.SupportVtol,
            BaseDefenseRating: 220f,
            EvasionModifier: 0.05f,       // +5% VTOL flight handling
            KineticResistance: 0.20f,     // 20% DR against debris
            ThermalResistance: 0.30f,     // 30% DR against plasma
            ExplosiveResistance: 0.15f,   // 15% DR against mines
            MaxCarryWeightKg: 2500f);
    }
}
