using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Unified real-time HUD telemetry of the pilot's frame vitals.
/// Consolidates core shield/hull, fuel (specific energy), and SP resource metrics
/// alongside derived state flags to keep the console rendering allocation-free.
/// </summary>
public readonly record struct PilotVitalsTelemetry(
    float CurrentShield,
    float MaxShield,
    float ShieldRatio,
    float CurrentHull,
    float MaxHull,
    float HullRatio,
    float CurrentFuel,
    float MaxFuel,
    float FuelRatio,
    float CurrentSp,
    float MaxSp,
    float SpRatio,
    int CannonAmmoCurrent,
    int CannonAmmoMax,
    int MissileAmmoCurrent,
    int MissileAmmoMax,
    int ActiveBuffCount)
{
    /// <summary>
    /// Primary alert flag: True if frame hull is greater than zero (craft operative).
    /// </summary>
    public bool IsAlive => CurrentHull > 0.0f;

    /// <summary>
    /// True if shield capacity is completely exhausted.
    /// </summary>
    public bool IsShieldDepleted => CurrentShield <= 0.001f;

    /// <summary>
    /// True if specific energy (Fuel ratio) is dangerously low (below 20%).
    /// </summary>
    public bool IsFuelLow => FuelRatio < 0.2f;

    /// <summary>
    /// True if secondary capacitor (SP) is dangerously low (below 20%).
    /// </summary>
    public bool IsSpLow => SpRatio < 0.2f;

    /// <summary>
    /// Current cannon ammunition ratio (0.0 to 1.0).
    /// </summary>
    public float CannonAmmoRatio => CannonAmmoMax > 0
        ? System.Math.Clamp((float)CannonAmmoCurrent / CannonAmmoMax, 0.0f, 1.0f)
        : 0.0f;

    /// <summary>
    /// Current missile inventory ratio (0.0 to 1.0).
    /// </summary>
    public float MissileAmmoRatio => MissileAmmoMax > 0
        ? System.Math.Clamp((float)MissileAmmoCurrent / MissileAmmoMax, 0.0f, 1.0f)
        : 0.0f;

    /// <summary>
    /// Allocation-free factory method to construct real-time telemetry state from physics/gameplay values.
    /// Clamps ratios safely.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static PilotVitalsTelemetry Create(
        float currentShield, float maxShield,
        float currentHull, float maxHull,
        float currentFuel, float maxFuel,
        float currentSp, float maxSp,
        int cannonAmmoCurrent = 0, int cannonAmmoMax = 0,
        int missileAmmoCurrent = 0, int missileAmmoMax = 0,
        int activeBuffCount = 0)
    {
        // A zero or negative max gives a ratio of 0 instead of dividing by zero; clamping also
        // hides overheal or negative currents, e.g. 1200/1000 reads 1.0.
        float shieldRatio = maxShield > 0.0f ? System.Math.Clamp(currentShield / maxShield, 0.0f, 1.0f) : 0.0f;
        float hullRatio = maxHull > 0.0f ? System.Math.Clamp(currentHull / maxHull, 0.0f, 1.0f) : 0.0f;
        float fuelRatio = maxFuel > 0.0f ? System.Math.Clamp(currentFuel / maxFuel, 0.0f, 1.0f) : 0.0f;
        float spRatio = maxSp > 0.0f ? System.Math.Clamp(currentSp / maxSp, 0.0f, 1.0f) : 0.0f;

        return new PilotVitalsTelemetry(
            currentShield, maxShield, shieldRatio,
            currentHull, maxHull, hullRatio,
            currentFuel, maxFuel, fuelRatio,
            currentSp, maxSp, spRatio,
            cannonAmmoCurrent, cannonAmmoMax,
            missileAmmoCurrent, missileAmmoMax,
            activeBuffCount);
    }

    /// <summary>
    /// Direct factory method resolving real-time telemetry from an active FrameVitalsState stack-copy.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static PilotVitalsTelemetry FromState(
        in FrameVitalsState vitals,
        float specificEnergy,
        float maxSpecificEnergy,
        float sp,
        float maxSp,
        int cannonAmmo = 0, int maxCannonAmmo = 0,
        int missileAmmo = 0, int maxMissileAmmo = 0,
        int buffCount = 0)
    {
        // Same rule as Create: 30 of 200 energy gives 0.15, which IsFuelLow reports as low since
        // it is under 0.2.
        float fuelRatio = maxSpecificEnergy > 0.0f ? System.Math.Clamp(specificEnergy / maxSpecificEnergy, 0.0f, 1.0f) : 0.0f;
        float spRatio = maxSp > 0.0f ? System.Math.Clamp(sp / maxSp, 0.0f, 1.0f) : 0.0f;

        // Shield and hull ratios come straight from the vitals, so, unlike fuel and SP, they get
        // no clamp or zero-max guard here.
        return new PilotVitalsTelemetry(
            vitals.ShieldPoints, vitals.MaxShieldPoints, vitals.ShieldRatio,
            vitals.HullIntegrity, vitals.MaxHullIntegrity, vitals.HullRatio,
            specificEnergy, maxSpecificEnergy, fuelRatio,
            sp, maxSp, spRatio,
            cannonAmmo, maxCannonAmmo,
            missileAmmo, maxMissileAmmo,
            buffCount);
    }
}
