/*
 * Holds a fixed set of formation bonuses together with the geometry and the number of coherent
 * wingmen that earned them; every value is set once at construction, and the all-zero default
 * stands for no bonus.
 */
namespace BeltaZa.PeldaTor.Core.Squadrons;

/// <summary>
/// Bonuses a squadron earns from the wingmen that hold its formation; each bonus is a fraction
/// (0.10 = +10%). Neutral is what a leader with no coherent wingman gets.
/// </summary>
public readonly struct FormationResonanceModifiers
{
    /// <summary>
    /// Stores each argument unchanged, with no clamping or range check, so fractions outside 0..1
    /// or a negative count pass through as given.
    /// </summary>
    public FormationResonanceModifiers(
        TacticalFormationGeometry geometry,
        int coherentCount,
        float missileLockPressureBonus,
        float countermeasureEfficiencyBonus,
        float energyRegenBonus,
        float executionHitChanceBonus,
        float executionDmgBonus,
        float missileThreatSuppression,
        float gunAccuracyBonus)
    {
        Geometry = geometry;
        CoherentCount = coherentCount;
        MissileLockPressureBonus = missileLockPressureBonus;
        CountermeasureEfficiencyBonus = countermeasureEfficiencyBonus;
        EnergyRegenBonus = energyRegenBonus;
        ExecutionHitChanceBonus = executionHitChanceBonus;
        ExecutionDmgBonus = executionDmgBonus;
        MissileThreatSuppression = missileThreatSuppression;
        GunAccuracyBonus = gunAccuracyBonus;
    }

    /// <summary>
    /// Being default, it has CoherentCount 0, every bonus 0 (+0%) and Geometry set to the enum's
    /// zero value.
    /// </summary>
    public static FormationResonanceModifiers Neutral => default;

    public TacticalFormationGeometry Geometry { get; }
    public int CoherentCount { get; }
    public float MissileLockPressureBonus { get; }
    public float CountermeasureEfficiencyBonus { get; }
    public float EnergyRegenBonus { get; }
    public float ExecutionHitChanceBonus { get; }
    public float ExecutionDmgBonus { get; }
    public float MissileThreatSuppression { get; }
    public float GunAccuracyBonus { get; }
}
