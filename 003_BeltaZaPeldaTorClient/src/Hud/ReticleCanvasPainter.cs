using System;
using System.Runtime.CompilerServices;
using Godot;

namespace BeltaZa.PeldaTor.Client.Hud;

/// <summary>
/// Stateless canvas drawing utility mapping <see cref="TacticalHudTelemetry"/> primitives
/// into a bespoke Retro-Futurist Cyan arc reticle frame.
/// </summary>
public static class ReticleCanvasPainter
{
    /// <summary>
    /// Invokes native <see cref="CanvasItem.DrawArc"/>, <see cref="CanvasItem.DrawLine"/>,
    /// and <see cref="CanvasItem.DrawCircle"/> routines on the supplied canvas control geometry.
    /// </summary>
    public static void DrawReticles(CanvasItem canvas, Vector2 viewportSize, in TacticalHudTelemetry telemetry)
    {
        // The viewport size is not checked; the center is always its midpoint.
        ArgumentNullException.ThrowIfNull(canvas, nameof(canvas));

        var center = viewportSize * 0.5f;

        // 1. Serpentine inner deadzone circle outline
        canvas.DrawArc(
            center,
            telemetry.InnerDeadzoneRadiusPixels,
            0.0f,
            Mathf.Tau,
            64,
            CyanDeadzoneColor,
            width: 1.5f,
            antialiased: true);

        // 2. Outer steering ring outline
        canvas.DrawArc(
            center,
            telemetry.OuterSteeringRingRadiusPixels,
            0.0f,
            Mathf.Tau,
            96,
            CyanMutedColor,
            width: 1.5f,
            antialiased: true);

        // 2.5. Auto-aim sticky cone boundary (if engaged)
        if (telemetry.AutoAimConeAngleRad > 0.001f)
        {
            // Approximate matching screen pixel projection for the cone angle
            float maxFovRad = 1.2217f; // 70 deg
            // The cone angle is scaled linearly against a 70° field of view mapped onto half the
            // viewport height; e.g. 0.2 rad on a 1080 px screen gives 0.2 / 1.2217 × 540 ≈ 88 px.
            float coneScreenRadius = (telemetry.AutoAimConeAngleRad / maxFovRad) * (viewportSize.Y * 0.5f);
            canvas.DrawArc(
                center,
                coneScreenRadius,
                0.0f,
                Mathf.Tau,
                64,
                new Color(0.0f, 0.941f, 1.0f, 0.20f), // muted cyan boundary
                width: 1.0f,
                antialiased: true);
        }

        // 2.8. Concentric Curved Micro Arcs Trackers
        DrawConcentricCurvedArcs(canvas, center, in telemetry);

        // 3. Small center dot/cross
        canvas.DrawLine(center + new Vector2(-6.0f, 0.0f), center + new Vector2(6.0f, 0.0f), CyanDeadzoneColor, 1.5f, antialiased: false);
        canvas.DrawLine(center + new Vector2(0.0f, -6.0f), center + new Vector2(0.0f, 6.0f), CyanDeadzoneColor, 1.5f, antialiased: false);

        // 4. Velocity Vector Pip (flight path marker)
        var pipScreen = center + new Vector2(
            telemetry.VelocityVectorPipNormalized.X * telemetry.OuterSteeringRingRadiusPixels,
            telemetry.VelocityVectorPipNormalized.Y * telemetry.OuterSteeringRingRadiusPixels);
        // The pip is drawn with a circle and three whiskers, left, right and up, with no bottom
        // whisker.
        canvas.DrawArc(pipScreen, 7.0f, 0.0f, Mathf.Tau, 24, CyanPrimaryColor, 1.5f, true);
        canvas.DrawLine(pipScreen + new Vector2(-12.0f, 0.0f), pipScreen + new Vector2(-7.0f, 0.0f), CyanPrimaryColor, 1.5f, false);
        canvas.DrawLine(pipScreen + new Vector2(7.0f, 0.0f), pipScreen + new Vector2(12.0f, 0.0f), CyanPrimaryColor, 1.5f, false);
        canvas.DrawLine(pipScreen + new Vector2(0.0f, -12.0f), pipScreen + new Vector2(0.0f, -7.0f), CyanPrimaryColor, 1.5f, false);

        // 5. Aim Reticle Marker (horned targeting brackets)
        var reticleScreen = new Vector2(telemetry.AimReticlePositionPixels.X, telemetry.AimReticlePositionPixels.Y);
        
        // Guidance line from center to aim reticle
        if (!telemetry.IsInsideInnerDeadzone)
        {
            // The guidance line shows only once the aim leaves the deadzone, and the reticle turns
            // amber then.
            canvas.DrawLine(center, reticleScreen, CyanMutedColor, 1.25f, antialiased: true);
        }

        DrawHornedReticle(canvas, reticleScreen, telemetry.IsInsideInnerDeadzone ? CyanPrimaryColor : AfterburnerAmberColor);

        // 6. Locked Target Indicator Frame (corner brackets around target)
        if (telemetry.HasLockedTargetOnScreen)
        {
            DrawMissileLockReticle(canvas, in telemetry);
        }

        // 7. Fusion Predictive Lead Pip
        if (telemetry.HasPredictiveLeadOnScreen)
        {
            DrawPredictiveLeadPip(canvas, in telemetry);
        }
    }

    private static void DrawPredictiveLeadPip(CanvasItem canvas, in TacticalHudTelemetry telemetry)
    {
        var leadScreen = new Vector2(
            telemetry.PredictiveLeadScreenPixels.X,
            telemetry.PredictiveLeadScreenPixels.Y);

        // Amber marks the guidance window, matching the lock brackets' colour.
        var color = telemetry.RadarLockState == Core.Radar.RadarLockState.Locked
            ? AfterburnerAmberColor
            : CyanPrimaryColor;

        // 1. Draw crisp diamond pip shape (12x12 diamond rhombus)
        canvas.DrawLine(leadScreen + new Vector2(0.0f, -6.0f), leadScreen + new Vector2(6.0f, 0.0f), color, 1.5f, false);
        canvas.DrawLine(leadScreen + new Vector2(6.0f, 0.0f), leadScreen + new Vector2(0.0f, 6.0f), color, 1.5f, false);
        canvas.DrawLine(leadScreen + new Vector2(0.0f, 6.0f), leadScreen + new Vector2(-6.0f, 0.0f), color, 1.5f, false);
        canvas.DrawLine(leadScreen + new Vector2(-6.0f, 0.0f), leadScreen + new Vector2(0.0f, -6.0f), color, 1.5f, false);

        // Center crosshair dot inside pip
        canvas.DrawCircle(leadScreen, 1.8f, color);

        // 2. Draw lead vector line extending from the locked target to the lead pip
        if (telemetry.HasLockedTargetOnScreen)
        {
            var lockedScreen = new Vector2(telemetry.LockedTargetScreenPixels.X, telemetry.LockedTargetScreenPixels.Y);
            // The link line reuses the pip colour at 0.35 alpha.
            canvas.DrawLine(lockedScreen, leadScreen, new Color(color.R, color.G, color.B, 0.35f), 1.0f, true);
        }
    }

    private static void DrawMissileLockReticle(CanvasItem canvas, in TacticalHudTelemetry telemetry)
    {
        var targetScreen = new Vector2(
            telemetry.LockedTargetScreenPixels.X,
            telemetry.LockedTargetScreenPixels.Y);

        bool isLocked = telemetry.RadarLockState == Core.Radar.RadarLockState.Locked;
        var lockColor = isLocked ? AfterburnerAmberColor : CyanPrimaryColor;

        // Target frame boundaries (±24 px bounding box brackets)
        float frame = 24.0f;
        
        // Corner 1: Top-Left
        canvas.DrawLine(targetScreen + new Vector2(-frame, -frame), targetScreen + new Vector2(-frame + 8f, -frame), lockColor, 2.0f, false);
        canvas.DrawLine(targetScreen + new Vector2(-frame, -frame), targetScreen + new Vector2(-frame, -frame + 8f), lockColor, 2.0f, false);

        // Corner 2: Top-Right
        canvas.DrawLine(targetScreen + new Vector2(frame, -frame), targetScreen + new Vector2(frame - 8f, -frame), lockColor, 2.0f, false);
        canvas.DrawLine(targetScreen + new Vector2(frame, -frame), targetScreen + new Vector2(frame, -frame + 8f), lockColor, 2.0f, false);

        // Corner 3: Bottom-Left
        canvas.DrawLine(targetScreen + new Vector2(-frame, frame), targetScreen + new Vector2(-frame + 8f, frame), lockColor, 2.0f, false);
        canvas.DrawLine(targetScreen + new Vector2(-frame, frame), targetScreen + new Vector2(-frame, frame - 8f), lockColor, 2.0f, false);

        // Corner 4: Bottom-Right
        canvas.DrawLine(targetScreen + new Vector2(frame, frame), targetScreen + new Vector2(frame - 8f, frame), lockColor, 2.0f, false);
        canvas.DrawLine(targetScreen + new Vector2(frame, frame), targetScreen + new Vector2(frame, frame - 8f), lockColor, 2.0f, false);

        // Indicator Text
        var font = ThemeDB.FallbackFont;
        if (isLocked)
        {
            // Estimate splits if multi-lock is acquired on this target
            var allocatedSplits = telemetry.AllocatedMissilesToCurrentTarget > 0
                ? telemetry.AllocatedMissilesToCurrentTarget
                : (telemetry.MultiLockState.ActiveTargetCount > 0 ? telemetry.MultiLockState.Slot0.AllocatedMissiles : 0);

            var splitSuffix = allocatedSplits > 0
                ? $" [x{allocatedSplits}]"
                : string.Empty;

            var lockText = $"LOCK{splitSuffix} // {telemetry.LockedTargetRangeMeters:F0}M";
            canvas.DrawString(
                font,
                targetScreen + new Vector2(-frame, frame + 24f),
                lockText,
                HorizontalAlignment.Left,
                -1f,
                11,
                AfterburnerAmberColor);
        }
        else if (telemetry.RadarLockState == Core.Radar.RadarLockState.Locking)
        {
            // Draw progress indicator ring
            canvas.DrawArc(
                targetScreen,
                28.0f,
                -Mathf.Pi * 0.5f,
                -Mathf.Pi * 0.5f + telemetry.RadarLockProgress * Mathf.Tau,
                24,
                CyanPrimaryColor,
                2.0f,
                false);
        }

        // 5. Locked Target Vitals Plate
        if (telemetry.HasLockedTargetVitals)
        {
            // The plate starts 4 px left of the bracket corner and 6 px below it; the hull bar
            // sits 5.5 px lower, leaving a 2 px gap under the 3.5 px shield bar.
            var plateOrigin = targetScreen + new Vector2(-frame - 4f, frame + 6f); // Below lock frame
            var plateSize = new Vector2(56f, 3.5f);

            // Background shield bar track
            canvas.DrawRect(
                new Rect2(plateOrigin, plateSize),
                new Color(0.04f, 0.08f, 0.14f, 0.85f),
                true);

            // Cyan shield fill
            float shieldRatio = Math.Clamp(telemetry.LockedTargetShieldRatio, 0.0f, 1.0f);
            // Very small ratios skip the fill rect so no sub-pixel sliver is drawn.
            if (shieldRatio > 0.001f)
            {
                canvas.DrawRect(
                    new Rect2(plateOrigin, new Vector2(plateSize.X * shieldRatio, plateSize.Y)),
                    CyanPrimaryColor,
                    true);
            }

            // Hull bar track (below shield bar)
            var hullOrigin = plateOrigin + new Vector2(0f, 5.5f);
            canvas.DrawRect(
                new Rect2(hullOrigin, plateSize),
                new Color(0.04f, 0.08f, 0.14f, 0.85f),
                true);

            // Hull health fill (color triggers on ratio interval breaks)
            float hullRatio = Math.Clamp(telemetry.LockedTargetHullRatio, 0.0f, 1.0f);
            // Strictly above 0.50 is green, above 0.25 amber, otherwise crimson; exactly 0.50 is
            // amber.
            var hullBarColor = hullRatio > 0.50f
                ? new Color(0.2f, 0.95f, 0.35f, 1f) // Green
                : (hullRatio > 0.25f
                    ? AfterburnerAmberColor // Amber
                    : new Color(1f, 0.25f, 0.25f, 1f)); // Crimson

            if (hullRatio > 0.001f)
            {
                canvas.DrawRect(
                    new Rect2(hullOrigin, new Vector2(plateSize.X * hullRatio, plateSize.Y)),
                    hullBarColor,
                    true);
            }

            // Optional contact name label if available
            if (!string.IsNullOrEmpty(telemetry.LockedTargetName))
            {
                // The prefix check ignores case, and the prefix stays in the drawn name text.
                var nameColor = telemetry.LockedTargetName.StartsWith("[SHINY]", System.StringComparison.OrdinalIgnoreCase)
                    ? new Color(1.0f, 0.85f, 0.2f, 1.0f) // Golden shimmer for Shiny
                    : CyanPrimaryColor;

                canvas.DrawString(
                    font,
                    targetScreen + new Vector2(-frame, -frame - 6f),
                    telemetry.LockedTargetName,
                    HorizontalAlignment.Left,
                    -1f,
                    10,
                    nameColor);
            }
        }
    }

    private static void DrawHornedReticle(CanvasItem canvas, Vector2 center, Color color)
    {
        // Horned targeting brackets (horizontal braces with corner tips)
        float size = 14.0f;
        float tip = 7.0f;

        // Left bracket
        canvas.DrawLine(center + new Vector2(-size, -size), center + new Vector2(-size + tip, -size), color, 2.0f, false);
        canvas.DrawLine(center + new Vector2(-size, -size), center + new Vector2(-size, -size + tip), color, 2.0f, false);

        // Right bracket
        canvas.DrawLine(center + new Vector2(size, -size), center + new Vector2(size - tip, -size), color, 2.0f, false);
        canvas.DrawLine(center + new Vector2(size, -size), center + new Vector2(size, -size + tip), color, 2.0f, false);

        // Bottom brackets (verticals run up past the center line)
        canvas.DrawLine(center + new Vector2(-size, size), center + new Vector2(-size + tip, size), color, 2.0f, false);
        // The bottom verticals stop at -tip, above the center, so they overlap the top verticals
        // between -14 and -7.
        canvas.DrawLine(center + new Vector2(-size, size), center + new Vector2(-size, -tip), color, 2.0f, false);

        canvas.DrawLine(center + new Vector2(size, size), center + new Vector2(size - tip, size), color, 2.0f, false);
        canvas.DrawLine(center + new Vector2(size, size), center + new Vector2(size, -tip), color, 2.0f, false);

        // Small crosshair dot in the exact center
        canvas.DrawCircle(center, 2.2f, color);
    }

    private static readonly Color CyanPrimaryColor = new(0.0f, 0.941f, 1.0f, 0.95f);
    private static readonly Color CyanMutedColor = new(0.0f, 0.941f, 1.0f, 0.28f);
    private static readonly Color CyanDeadzoneColor = new(0.0f, 0.941f, 1.0f, 0.42f);
    private static readonly Color AfterburnerAmberColor = new(1.0f, 0.72f, 0.18f, 0.95f);

    // Concentric micro-arc palette constants
    private static readonly Color ArcTrackMuted = new(0.04f, 0.08f, 0.14f, 0.40f);
    private static readonly Color HullNominalGreen = new(0.0f, 0.902f, 0.463f, 0.95f);
    private static readonly Color HullWarningAmber = new(1.0f, 0.569f, 0.0f, 0.95f);
    private static readonly Color HullCriticalCrimson = new(1.0f, 0.231f, 0.188f, 0.95f);
    private static readonly Color HeatAlertCrimson = new(1.0f, 0.090f, 0.267f, 0.95f);
    private static readonly Color SecReadyColor = new(1.0f, 0.231f, 0.188f, 0.95f);

    /// <summary>
    /// Draws 4 symmetrical flanking concentric micro-arcs surrounding the inner deadzone circle:
    /// <list type="bullet">
    /// <item><description>Port Flank (West, 135° to 225°): Track background + active Shields (r+18) + active Hull HP (r+10)</description></item>
    /// <item><description>Starboard Flank (East, -45° to 45°): Track background + active Primary Heat (r+10) + active Secondary Ammo (r+18)</description></item>
    /// </list>
    /// All geometries use baseline coordinate convention: +X East, +Y South.
    /// </summary>
    private static void DrawConcentricCurvedArcs(CanvasItem canvas, Godot.Vector2 center, in TacticalHudTelemetry telemetry)
    {
        float rInner = telemetry.InnerDeadzoneRadiusPixels;
        var radial = telemetry.RadialCrosshair;

        DrawPortFlankArcs(canvas, center, rInner, in radial);
        DrawStarboardFlankArcs(canvas, center, rInner, in radial);
    }

    private static void DrawPortFlankArcs(CanvasItem canvas, Godot.Vector2 center, float innerRadius, in Core.Combat.CrosshairRadialTelemetry radial)
    {
        float rShield = innerRadius + 18f;
        float rHull = innerRadius + 10f;

        float startRad = Godot.Mathf.DegToRad(135f);
        float endRad = Godot.Mathf.DegToRad(225f);
        float sweep = endRad - startRad;

        // 1. Ghosted background track outlines
        canvas.DrawArc(center, rShield, startRad, endRad, 24, ArcTrackMuted, 2.0f, true);
        canvas.DrawArc(center, rHull, startRad, endRad, 24, ArcTrackMuted, 2.0f, true);

        // 2. Shield Arc (r+18) - Active Cyan
        if (radial.ShieldRatio > 0.001f)
        {
            float shieldActiveEnd = startRad + sweep * radial.ShieldRatio;
            canvas.DrawArc(center, rShield, startRad, shieldActiveEnd, 24, CyanPrimaryColor, 2.5f, true);
        }

        // 3. Hull HP Arc (r+10) - Threshold splashes
        if (radial.HullHpRatio > 0.001f)
        {
            // Thresholds here are 0.30 and 0.60, unlike the 0.25 and 0.50 breaks on the locked
            // target's hull bar.
            var hullColor = radial.HullHpRatio < 0.30f
                ? HullCriticalCrimson
                : (radial.HullHpRatio < 0.60f ? HullWarningAmber : HullNominalGreen);

            // The ratio is not clamped here, so a value above 1 draws past 225° and off the grey
            // track.
            float hullActiveEnd = startRad + sweep * radial.HullHpRatio;
            canvas.DrawArc(center, rHull, startRad, hullActiveEnd, 24, hullColor, 2.5f, true);
        }
    }

    private static void DrawStarboardFlankArcs(CanvasItem canvas, Godot.Vector2 center, float innerRadius, in Core.Combat.CrosshairRadialTelemetry radial)
    {
        float rHeat = innerRadius + 10f;
        float rSec = innerRadius + 18f;

        float startRad = Godot.Mathf.DegToRad(45f);
        // The end angle is smaller than the start, so the track calls pass endRad first to keep
        // the sweep going the short way through 0° rather than round the far side.
        float endRad = Godot.Mathf.DegToRad(-45f);

        // 1. Ghosted background track outlines
        canvas.DrawArc(center, rHeat, endRad, startRad, 24, ArcTrackMuted, 2.0f, true);
        canvas.DrawArc(center, rSec, endRad, startRad, 24, ArcTrackMuted, 2.0f, true);

        // 2. Primary Heat Arc (r+10) - Fills dynamically based on firing heat level
        float heatEndRad = Godot.Mathf.DegToRad(45f);
        // The heat tick sits 81° back from the arc's 45° end, i.e. at 90% of the 90° sweep,
        // matching the 90% heat warning.
        float heatCenterRad = heatEndRad - Godot.Mathf.DegToRad(81f);
        var heatNormal = new Godot.Vector2(Godot.Mathf.Cos(heatCenterRad), Godot.Mathf.Sin(heatCenterRad));
        canvas.DrawLine(center + heatNormal * (rHeat - 3.0f), center + heatNormal * (rHeat + 3.0f), AfterburnerAmberColor, 1.5f, false);

        if (radial.PrimaryHeatRatio > 0.001f)
        {
            var heatColor = (radial.IsOverheatedLocked || radial.IsNearOverheatWarning)
                ? HeatAlertCrimson
                : AfterburnerAmberColor;

            // Heat fills backwards from the 45° end, so a ratio of 0.5 lights 0° to 45°; the arc
            // is always drawn from start to end angle in increasing order.
            float heatActiveStart = heatEndRad - Godot.Mathf.DegToRad(90f) * radial.PrimaryHeatRatio;
            canvas.DrawArc(center, rHeat, heatActiveStart, heatEndRad, 24, heatColor, 2.5f, true);
        }

        // Proactive HEAT ALERT callsign popup when above 90%
        if (radial.IsNearOverheatWarning)
        {
            var font = Godot.ThemeDB.FallbackFont;
            var alertNormal = new Godot.Vector2(Godot.Mathf.Cos(endRad), Godot.Mathf.Sin(endRad));
            var alertOrigin = center + alertNormal * (rHeat + 12f);
            canvas.DrawString(
                font,
                alertOrigin,
                "[▲ HEAT 90%]",
                HorizontalAlignment.Left,
                -1f,
                9,
                HeatAlertCrimson);
        }

        // 3. Secondary Ammo / Inactivity Progress Arc (r+18)
        if (radial.SecondaryReloadFillRatio < 0.999f)
        {
            // Active Inactivity charge progress animating back towards max cap
            float secActiveStart = heatEndRad - Godot.Mathf.DegToRad(90f) * radial.SecondaryReloadFillRatio;
            canvas.DrawArc(center, rSec, secActiveStart, heatEndRad, 24, CyanMutedColor, 2.5f, true);
        }
        else if (radial.SecondaryAmmoRatio > 0.001f)
        {
            // Endless pool ready / charge filled 
            float secActiveStart = heatEndRad - Godot.Mathf.DegToRad(90f) * radial.SecondaryAmmoRatio;
            canvas.DrawArc(center, rSec, secActiveStart, heatEndRad, 24, SecReadyColor, 2.5f, true);
        }
    }
}
