/*
 * Holds the bonuses one faction receives while it is behind, along with its tier and an on flag.
 */
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Balancing;

public readonly record struct UnderdogCompensationPackage(
    ZoneFaction BeneficiaryFaction,
    UnderdogTensionTier Tier,
    float PointDefenseDamageMultiplier,
    float ShieldRegenerationMultiplier,
    int AutomatedDroneEscortWings,
    float ScrapSalvageMultiplier,
    bool IsActive)
{
    /// <summary>
    /// The neutral, inactive package: every multiplier is 1.0 and no drone wings are granted.
    /// </summary>
    public static readonly UnderdogCompensationPackage Baseline = new(
        ZoneFaction.Neutral,
        UnderdogTensionTier.Parity,
        1.0f,
        1.0f,
        0,
        1.0f,
        false);
}
