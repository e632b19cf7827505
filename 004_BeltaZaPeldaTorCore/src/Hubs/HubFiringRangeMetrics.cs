namespace BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// Immutable evaluation data payload packaging combat calibration results.
/// </summary>
public readonly record struct HubFiringRangeResult(
    float PrimaryDps,
    float SecondarySalvoDamage,
    float CombinedBurstDps,
    float EffectiveSpreadDeg,
    float OverheatAccumulationPercent,
    uint HitsLanded,
    uint TotalShotsSimulated);

/// <summary>
/// Pure deterministic calculator calibrating weapon loadouts against static training dummies.
/// </summary>
public static class HubFiringRangeEvaluator
{
    /// <summary>
    /// Both the shot count and every per-second figure in the result are derived from this one
    /// window, so changing it rescales them all together.
    /// </summary>
    private const float CalibrationWindowSeconds = 5f;

    /// <summary>
    /// Executes instantaneous calibration of a player hull loadout against a static target dummy.
    /// </summary>
    public static HubFiringRangeResult EvaluateTestSalvo(
        float primaryBaseDamage,
        float primaryReattackSeconds,
        float secondaryMissileDamage,
        byte missilesPerSalvo,
        float weaponSpreadDeg,
        float heatPerShot,
        float targetArmorMitigation = 0.15f,
        float targetRangeMeters = 20f)
    {
        // 1. Damage multipliers accounting for target armor mitigation
        float safeReattack = MathF.Max(0.05f, primaryReattackSeconds);
        // Mitigation is held within [0, 0.85], so at least 15% of damage always gets through.
        float safeArmorMitigation = Math.Clamp(targetArmorMitigation, 0f, 0.85f);
        float effectiveMultiplier = 1.0f - safeArmorMitigation;

        // 2. Fire-Rate throughput governance
        // Shots fired in the standard 5s combat window: 5s / cooldown
        float safeSpread = MathF.Max(0f, weaponSpreadDeg);
        // Range is normalised to 20 m and never falls below 1, so targets closer than 20 m count
        // as 20 m; at 40 m the factor is 2.
        float safeRange = MathF.Max(1f, targetRangeMeters / 20f);

        // At least one shot is always counted, even when the cooldown exceeds the window. A 0.3 s
        // cooldown gives floor(5 / 0.3) = 16 shots, and the 0.05 s floor on cooldown caps this at
        // 100.
        uint shotsFired = (uint)Math.Max(1, (int)MathF.Floor(CalibrationWindowSeconds / safeReattack));

        // Deterministic lateral spread modulation closing into target silhouette
        float spreadFactor = MathF.Max(0.15f, 1.0f / (1.0f + (safeSpread * safeRange * 0.08f)));
        // With a 5° spread at 20 m the spread factor is 1 / 1.4 ≈ 0.714, so 16 shots give 11 hits.
        // Hits are held between 1 and the shots fired.
        uint hitsLanded = (uint)Math.Clamp((int)MathF.Round(shotsFired * spreadFactor), 1, (int)shotsFired);

        // 3. Primary DPS evaluation
        float adjustedPrimaryDamage = MathF.Max(0f, primaryBaseDamage) * effectiveMultiplier;
        // The primary DPS counts only the hits that land, averaged over the whole window.
        float primaryDps = ((float)hitsLanded * adjustedPrimaryDamage) / CalibrationWindowSeconds;

        // 4. Secondary launcher volley salvo yield
        float volleyBaseDamage = MathF.Max(0f, secondaryMissileDamage) * missilesPerSalvo;
        // The full salvo is treated as landing, with no spread applied. A zero missile count gives
        // zero secondary damage.
        float adjustedVolleyDamage = volleyBaseDamage * effectiveMultiplier;
        // The salvo is counted once per window, not once per reload.
        float secondaryDps = adjustedVolleyDamage / CalibrationWindowSeconds;

        // 5. Combined total DPS
        float combinedDps = primaryDps + secondaryDps;

        // 6. Thermal heat load sunk accumulating in the 5s window
        float heatSunkPerShot = MathF.Max(0f, heatPerShot);
        // Heat counts every shot fired, hits or not, and nothing is shed during the window.
        float totalHeatAccumulated = (float)shotsFired * heatSunkPerShot;
        // Heat is reported as a percentage capped at 100; 16 shots at 8 heat each (128) report as
        // 100.
        float clampedOverheat = Math.Clamp(totalHeatAccumulated, 0f, 100f);

        return new HubFiringRangeResult(
            PrimaryDps: primaryDps,
            SecondarySalvoDamage: adjustedVolleyDamage,
            CombinedBurstDps: combinedDps,
            EffectiveSpreadDeg: safeSpread,
            OverheatAccumulationPercent: clampedOverheat,
            HitsLanded: hitsLanded,
            TotalShotsSimulated: shotsFired);
    }
}
