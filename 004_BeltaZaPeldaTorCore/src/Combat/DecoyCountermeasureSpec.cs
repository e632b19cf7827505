namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Immutable definition of an active countermeasure chaff cloud (decoy flare) module.
/// Absolute zero array eager pre-allocations. Pure integer keys (SpecId) replace strings.
/// </summary>
public readonly record struct DecoyCountermeasureSpec(
    uint SpecId,
    string Name,
    float CloudDurationSeconds = 3.0f,
    float SeductionRadiusMeters = 150.0f,
    float ThermalRadarCrossSectionMultiplier = 10.0f,
    float CooldownSeconds = 12.0f)
{
    /// <summary>Canonical military-standard Radar Decoy Foil Dispenser (AL-100).</summary>
    public static DecoyCountermeasureSpec CreateDefaultFoil() =>
        new DecoyCountermeasureSpec(
            SpecId: 701,
            Name: "AL-100 Radar Decoy Foil Dispenser",
            CloudDurationSeconds: 3.0f,
            SeductionRadiusMeters: 150.0f,
            ThermalRadarCrossSectionMultiplier: 10.0f,
            CooldownSeconds: 12.0f);

    /// <summary>Advanced Thermal Flare / Pyrotechnique countermeasure (MG-200).</summary>
    public static DecoyCountermeasureSpec CreateThermalFlares() =>
        new DecoyCountermeasureSpec(
            SpecId: 702,
            Name: "MG-200 Thermal Flare Pod",
            CloudDurationSeconds: 3.5f,
            SeductionRadiusMeters: 180.0f,
            ThermalRadarCrossSectionMultiplier: 14.0f,
            CooldownSeconds: 10.0f);
}
