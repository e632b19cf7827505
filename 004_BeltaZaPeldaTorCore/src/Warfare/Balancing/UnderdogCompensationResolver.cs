/*
 * Turns each faction's zone and pilot counts into one UnderdogCompensationPackage. Each side
 * scores two points per zone plus its pilot count clamped to 0–10. A score gap of 2 or less
 * returns the Baseline package. Otherwise the lower scorer becomes the underdog, the gap picks a
 * tier, and each tier maps to fixed point-defense, shield, drone and salvage values. Nothing is
 * kept between calls.
 */
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Balancing;

/// <summary>
/// Evaluates faction territory control and pilot population density to resolve active 
/// SATSIM server-wide balancing mechanics.
/// Zero heap allocations, completely pure logic.
/// </summary>
public static class UnderdogCompensationResolver
{
    /// <summary>
    /// Resolves the dynamic compensation package.
    /// </summary>
    public static UnderdogCompensationPackage ResolvePackage(int directorateZones, int syndicateZones, int directoratePilots, int syndicatePilots)
    {
        // Pilots add at most 10, so zones weigh more: 4 zones and 25 pilots give 8 + 10 = 18, and
        // negative pilot counts add nothing.
        int directorateScore = (directorateZones * 2) + Math.Clamp(directoratePilots, 0, 10);
        int syndicateScore = (syndicateZones * 2) + Math.Clamp(syndicatePilots, 0, 10);

        // 1. No compensation at natural equilibrium (delta <= 2)
        if (Math.Abs(directorateScore - syndicateScore) <= 2)
        {
            return UnderdogCompensationPackage.Baseline;
        }

        // Equal scores never get here, because a gap of zero already returned Baseline.
        ZoneFaction underdog = directorateScore < syndicateScore ? ZoneFaction.BeltaZaDirectorate : ZoneFaction.SovereignSyndicate;
        // The gap is at least 3 here; for example, scores 18 and 11 give 7, which lands in
        // SevereDeficit (5–7).
        int deficit = Math.Abs(directorateScore - syndicateScore);

        // Tiered multipliers based on deficit magnitude
        UnderdogTensionTier tier = deficit switch
        {
            >= 8 => UnderdogTensionTier.CriticalCollapse,
            >= 5 => UnderdogTensionTier.SevereDeficit,
            _ => UnderdogTensionTier.MinorDeficit
        };

        // Tier is one of the three deficit tiers at this point, so the fallback arms here and
        // below are never used.
        float pdDamageMult = tier switch
        {
            UnderdogTensionTier.MinorDeficit => 1.25f,
            UnderdogTensionTier.SevereDeficit => 1.50f,
            UnderdogTensionTier.CriticalCollapse => 1.85f,
            _ => 1.0f
        };

        float shieldRegenMult = tier switch
        {
            UnderdogTensionTier.MinorDeficit => 1.15f,
            UnderdogTensionTier.SevereDeficit => 1.35f,
            UnderdogTensionTier.CriticalCollapse => 1.60f,
            _ => 1.0f
        };

        int droneEscort = tier switch
        {
            UnderdogTensionTier.MinorDeficit => 1,
            UnderdogTensionTier.SevereDeficit => 2,
            UnderdogTensionTier.CriticalCollapse => 3,
            _ => 0
        };

        float salvageBoost = tier switch
        {
            UnderdogTensionTier.MinorDeficit => 1.25f,
            UnderdogTensionTier.SevereDeficit => 1.50f,
            UnderdogTensionTier.CriticalCollapse => 2.0f,
            _ => 1.0f
        };

        return new UnderdogCompensationPackage(
            underdog,
            tier,
            pdDamageMult,
            shieldRegenMult,
            droneEscort,
            salvageBoost,
            IsActive: true);
    }
}
