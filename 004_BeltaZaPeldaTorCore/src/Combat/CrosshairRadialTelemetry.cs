using System;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Canonical, zero-pointer radial telemetry block representing cabin status bars for player hull telemetry.
/// Everything is distilled into absolute floating-point saturations or binary locks.
/// </summary>
/// <param name="ShieldRatio">Percentage of asphalt-grade plating alive [0.0, 1.0].</param>
/// <param name="HullHpRatio">Percentage of critical mechanical structural continuity intact [0.0, 1.0].</param>
/// <param name="PrimaryHeatRatio">Continuous percent heat translation feeding the HUD [0.0, 1.0].</param>
/// <param name="IsNearOverheatWarning">Flag activated when heat breaches 90% saturation.</param>
/// <param name="IsOverheatedLocked">Hard toggle indicating total trigger suspension under physical lock.</param>
public readonly record struct CrosshairRadialTelemetry(
    float ShieldRatio,
    float HullHpRatio,
    float PrimaryHeatRatio,
    bool IsNearOverheatWarning,
    bool IsOverheatedLocked,
    float SecondaryAmmoRatio,
    float SecondaryReloadFillRatio)
{
    /// <summary>Heat ceiling percentage boundary triggering UI contrast warning shifts.</summary>
    public const float OverheatWarningThreshold = 0.9f;

    /// <summary>Factory constructing telemetry snapshots from raw physical system values.</summary>
    public static CrosshairRadialTelemetry Create(
        float shieldRatio,
        float hullHpRatio,
        float primaryHeatRatio,
        bool isOverheatedLocked,
        float secondaryAmmoRatio = 1.0f,
        float secondaryReloadFillRatio = 1.0f)
    {
        // Every ratio is clamped to [0, 1] before use, so out-of-range physics values (for example
        // 1.3 shield or -0.2 heat) can never reach the HUD bars.
        float clampedShield = Math.Clamp(shieldRatio, 0f, 1f);
        float clampedHull = Math.Clamp(hullHpRatio, 0f, 1f);
        float clampedHeat = Math.Clamp(primaryHeatRatio, 0f, 1f);
        float clampedSecondaryAmmo = Math.Clamp(secondaryAmmoRatio, 0f, 1f);
        float clampedReloadFill = Math.Clamp(secondaryReloadFillRatio, 0f, 1f);

        // The warning uses the clamped heat, so a raw value above 1 still flags; 0.9 flags, 0.89
        // does not.
        bool nearWarning = clampedHeat >= OverheatWarningThreshold;

        // IsOverheatedLocked is passed through as given and is independent of the warning flag, so
        // a locked weapon can read below 0.9 heat.
        return new CrosshairRadialTelemetry(
            ShieldRatio: clampedShield,
            HullHpRatio: clampedHull,
            PrimaryHeatRatio: clampedHeat,
            IsNearOverheatWarning: nearWarning,
            IsOverheatedLocked: isOverheatedLocked,
            SecondaryAmmoRatio: clampedSecondaryAmmo,
            SecondaryReloadFillRatio: clampedReloadFill);
    }
}
