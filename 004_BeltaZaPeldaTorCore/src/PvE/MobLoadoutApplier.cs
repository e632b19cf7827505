using System;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Items;

namespace BeltaZa.PeldaTor.Core.PvE;

/// <summary>
/// Stateless projection engine that translates abstract physical stats from equipped wearable modules
/// into concrete kinematic maneuver capabilities and combat survival thresholds for a PvE combat unit.
/// </summary>
public static class MobLoadoutApplier
{
    /// <summary>
    /// Computes the transformed kinematic flight profile and vitals vectors for an NPC frame
    /// by aggregating stats across all equipped modules.
    /// </summary>
    /// <param name="archetype">The target classification of the combat drone being instantiated.</param>
    /// <param name="eliteModifier">The elite modifier applied during procedural generation.</param>
    /// <param name="loadout">The matched procedural equipment loadout configuration.</param>
    /// <returns>A tuple containing the tuned <see cref="MobFlightProfile"/> and binding <see cref="FrameVitalsState"/> coordinates.</returns>
    public static (MobFlightProfile Profile, FrameVitalsState Vitals) Apply(
        MobArchetype archetype,
        in EliteSpawnModifier eliteModifier,
        in FrameLoadout loadout)
    {
        // All bonuses are summed once across the whole loadout and then added flat to the
        // archetype defaults.
        var stats = loadout.ComputeAggregateEquipmentStats();
        
        // Start from base archetype default templates
        var baseProfile = MobFlightProfile.ForArchetype(archetype);

        // 1. Compute projected kinematic maneuver thresholds
        var profile = baseProfile with
        {
            CruiseSpeedMps = baseProfile.CruiseSpeedMps + stats.BonusCruiseSpeed,
            MaxSpeedMps = baseProfile.MaxSpeedMps + stats.BonusAfterburnerSpeed,
            MaxTurnRateRadPerSec = baseProfile.MaxTurnRateRadPerSec + stats.BonusTurnRate
        };

        // 2. Compute combat survival thresholds
        var baseVitals = MobVitalsFactory.CreateVitals(archetype, eliteModifier);
        
        // Bonuses are added without a floor, so a negative shield or hull bonus could lower the
        // maximum below the base value.
        float newMaxShield = baseVitals.MaxShieldPoints + stats.BonusMaxShield;
        float newMaxHull = baseVitals.MaxHullIntegrity + stats.BonusMaxHull;

        // Current shield and hull are only ever lowered to fit a reduced maximum. A raised maximum
        // does not top up the current values, which stay at the base figures.
        var vitals = baseVitals with
        {
            MaxShieldPoints = newMaxShield,
            ShieldPoints = MathF.Min(baseVitals.ShieldPoints, newMaxShield),
            
            MaxHullIntegrity = newMaxHull,
            HullIntegrity = MathF.Min(baseVitals.HullIntegrity, newMaxHull),
            
            DefenseRating = baseVitals.DefenseRating + stats.BonusDefense,
            EvasionRating = baseVitals.EvasionRating + stats.BonusEvasion
        };

        return (profile, vitals);
    }

}
