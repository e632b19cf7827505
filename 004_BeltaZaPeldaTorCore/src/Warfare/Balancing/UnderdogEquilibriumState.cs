/*
 * A snapshot of pilot balance between the two factions: each side's count and share, the underdog,
 * and the war-point, salvage, turret-shield and escort bonuses. Parity has equal 0.5 shares with
 * every bonus off.
 */
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Balancing;

public readonly record struct UnderdogEquilibriumState(
    int DirectoratePilots,
    int SyndicatePilots,
    float DirectorateRatio,
    float SyndicateRatio,
    ZoneFaction UnderdogFaction,
    float WarPointMultiplier,
    float ScrapSalvageMultiplier,
    float OutpostTurretShieldMultiplier,
    int MercenaryEscortWings,
    bool IsUnderdogActive)
{
    /// <summary>Default balanced parity state.</summary>
    public static readonly UnderdogEquilibriumState Parity = new(0, 0, 0.5f, 0.5f, ZoneFaction.Neutral, 1.0f, 1.0f, 1.0f, 0, false);
}
