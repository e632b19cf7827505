/*
 * Draws the bottom-left flight telemetry panel and a combat-intensity badge just above it from one
 * TacticalHudTelemetry snapshot. The panel is a fixed 400 by 192 px box, and every text row and
 * bar is placed as an offset from its top-left corner, stacked about 20 px apart, so moving the
 * backdrop moves the whole layout. The upper rows use a font size chosen once per call, while the
 * lower rows use fixed smaller sizes. Nothing is cached, so the full panel is rebuilt on each draw
 * pass.
 */
using System;
using System.Globalization;
using BeltaZa.PeldaTor.Core.Audio;
using BeltaZa.PeldaTor.Core.Control;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Radar;
using Godot;

namespace BeltaZa.PeldaTor.Client.Hud;

public static class TelemetryPanelCanvasPainter
{
    private static readonly Color NavyPanelColor = new(0.039f, 0.078f, 0.141f, 0.88f);
    private static readonly Color CyanPrimaryColor = new(0.00f, 0.941f, 1.00f, 0.95f);
    private static readonly Color CyanMutedColor = new(0.00f, 0.941f, 1.00f, 0.28f);
    private static readonly Color AfterburnerAmberColor = new(1.00f, 0.72f, 0.18f, 0.95f);

    public static void DrawTelemetryPanel(CanvasItem canvas, Vector2 viewportSize, in TacticalHudTelemetry telemetry)
    {
        ArgumentNullException.ThrowIfNull(canvas);

        // The box starts 28 px from the left and 220 px above the bottom, so its 192 px height
        // leaves a 28 px bottom margin; on a 1080-tall viewport its top is at y 860.
        Rect2 panelBackdrop = new(new Vector2(28f, viewportSize.Y - 220f), new Vector2(400f, 192f));
        canvas.DrawRect(panelBackdrop, NavyPanelColor);
        canvas.DrawRect(panelBackdrop, CyanPrimaryColor, false, width: 1.5f);

        Font font = ThemeDB.FallbackFont;
        // Mobile builds and viewports at least 1080 px tall get 16 px text, others 14 px; a
        // 1280x720 desktop window gets 14.
        int dynamicFontSize = OS.HasFeature("mobile") || viewportSize.Y >= 1080f ? 16 : 14;

        // Combat Intensity Debug Badge above the panel
        DrawCombatIntensityDebugBadge(canvas, panelBackdrop.Position, in telemetry, font);

        // Row 1: Frame designation + free-look status
        string frameDesignation = telemetry.ActiveFrameRole == FrameRole.AssaultHybrid
            ? "A-FRAME [VX-04 BASTION]"
            : "I-FRAME [VX-01 TALON]";
        // When free-look is off the suffix is empty, so the title reads only the OS tag and the
        // frame designation.
        string freeLookTag = telemetry.IsFreeLookActive ? " // FREE-LOOK [PASSIVE]" : string.Empty;
        string titleLine = $"BELTAZA OS // {frameDesignation}{freeLookTag}";

        canvas.DrawString(font, panelBackdrop.Position + new Vector2(14f, 22f), titleLine,
            HorizontalAlignment.Left, -1, dynamicFontSize, CyanPrimaryColor);

        // Row 2: Airspeed
        string speedText = (telemetry.SpeedMetersPerSec > 0.05f || telemetry.ActiveLocomotionDomain != LocomotionDomain.Aerial)
            ? string.Create(CultureInfo.InvariantCulture, $"AIRSPEED: {telemetry.SpeedMetersPerSec,6:F1} m/s ({telemetry.SpeedKilometersPerHour,6:F0} km/h)")
            : "AIRSPEED:    0.0 m/s [HOVER]";
        
        // The hover label replaces the readout only in the Aerial domain at 0.05 m/s or less. A
        // ground frame at 0.03 m/s still prints the padded numeric speed.
        canvas.DrawString(font, panelBackdrop.Position + new Vector2(14f, 42f), speedText,
            HorizontalAlignment.Left, -1, dynamicFontSize, Colors.White);

        // Row 3: Throttle Bar
        Rect2 throttleBg = new(panelBackdrop.Position + new Vector2(14f, 48f), new Vector2(372f, 7f));
        // The fill width scales the 372 px track by the throttle ratio, so a ratio of 0.25 fills
        // 93 px.
        Rect2 throttleFill = new(throttleBg.Position, new Vector2(372f * telemetry.ThrottleRatio, 7f));
        canvas.DrawRect(throttleBg, CyanMutedColor);
        canvas.DrawRect(throttleFill, CyanPrimaryColor);

        // Row 4: Boost & weapon heat status
        string energyText = string.Create(CultureInfo.InvariantCulture,
                           $"BOOST: {telemetry.BoostEnergyRatio * 100f,5:F0}%{(telemetry.IsBoostDepletionLocked ? " [LOCKOUT]" : string.Empty)}" +
                           $" | 1X1 HEAT: {telemetry.StandardWeaponHeatRatio * 100f,5:F0}%{(telemetry.IsStandardWeaponOverheated ? " [OVERHEAT]" : string.Empty)}");
        
        // Only the weapon overheat flag turns this row amber; a boost lockout adds its tag but the
        // row stays cyan.
        Color energyColor = telemetry.IsStandardWeaponOverheated
            ? AfterburnerAmberColor
            : CyanPrimaryColor;

        canvas.DrawString(font, panelBackdrop.Position + new Vector2(14f, 72f), energyText,
            HorizontalAlignment.Left, -1, dynamicFontSize, energyColor);

        // Row 5: Boost and heat bars
        Rect2 boostBg = new(panelBackdrop.Position + new Vector2(14f, 78f), new Vector2(180f, 7f));
        // Boost and heat each take 180 px of the row with a 12 px gap between x 194 and 206; a
        // boost ratio of 0.5 fills 90 px.
        Rect2 boostFill = new(boostBg.Position, new Vector2(180f * telemetry.BoostEnergyRatio, 7f));
        canvas.DrawRect(boostBg, CyanMutedColor);
        canvas.DrawRect(boostFill, AfterburnerAmberColor);

        Rect2 heatBg = new(panelBackdrop.Position + new Vector2(206f, 78f), new Vector2(180f, 7f));
        Rect2 heatFill = new(heatBg.Position, new Vector2(180f * telemetry.StandardWeaponHeatRatio, 7f));
        canvas.DrawRect(heatBg, CyanMutedColor);
        // The heat fill turns crimson while overheated and is cyan otherwise.
        canvas.DrawRect(heatFill, telemetry.IsStandardWeaponOverheated ? Colors.Crimson : CyanPrimaryColor);

        // Row 6: Vitals & domain
        string vitalityLine = string.Create(CultureInfo.InvariantCulture, $"SHD: {telemetry.ShieldRatio * 100f,5:F0}% | HUL: {telemetry.HullRatio * 100f,5:F0}% | DOMAIN: {telemetry.ActiveLocomotionDomain}");
        // Ratios print as whole percents in five-character fields, so 0.734 shows as "   73%"; the
        // domain prints its enum name.
        canvas.DrawString(font, panelBackdrop.Position + new Vector2(14f, 108f), vitalityLine,
            HorizontalAlignment.Left, -1, 13, AfterburnerAmberColor);

        // Row 7: Tactical transition state + Radar lock
        string transitionLine = string.Create(CultureInfo.InvariantCulture,
                                $"STATE: {telemetry.ActiveTacticalState}{(telemetry.HasEvasiveImmunityFrames ? " [I-FRAMES]" : string.Empty)}" +
                                $" | RADAR: {(telemetry.IsFreeLookActive ? "PASSIVE" : telemetry.RadarLockState.ToString())}");
        // While free-look is active the radar column reads PASSIVE whatever the lock state is,
        // matching the free-look tag in the title.
        canvas.DrawString(font, panelBackdrop.Position + new Vector2(14f, 128f), transitionLine,
            HorizontalAlignment.Left, -1, 12, CyanPrimaryColor);

        // Row 8: Combat Aggregation & Accuracy
        string combatLine = string.Create(CultureInfo.InvariantCulture, $"BURST DPS: {telemetry.BurstDps,5:F0} | 10s AVG: {telemetry.AggregateDps,5:F0} | ACC: {telemetry.HitRatio * 100f,4:F0}%");
        // A hit ratio of 0.62 prints as "  62%" in a four-character field.
        canvas.DrawString(font, panelBackdrop.Position + new Vector2(14f, 148f), combatLine,
            HorizontalAlignment.Left, -1, 12, Colors.White);

        // Row 9: Unified device-aware glyph prompts
        string afterburnerPrompt = InputGlyphCatalog.GetGlyphLabel(TacticalInputAction.ThrottleBoost, telemetry.ActiveDevice);
        // The glyph labels come from the catalogue for the active device, so the boost and swap
        // prompts change when the input method changes.
        string switchPrompt = InputGlyphCatalog.GetGlyphLabel(TacticalInputAction.ToggleFrameRole, telemetry.ActiveDevice);
        string footer = $"FIRE: [LMB/RMB] | BOOST [{afterburnerPrompt}] | SWAP [{switchPrompt}]";

        // The footer uses muted cyan at 11 px, which keeps the prompts below the data rows in
        // visual weight.
        canvas.DrawString(font, panelBackdrop.Position + new Vector2(14f, 168f), footer,
            HorizontalAlignment.Left, -1, 11, CyanMutedColor);
    }

    /// <summary>
    /// The badge matches the panel's 400 px width and sits 28 px above it, so its 22 px height
    /// leaves a 6 px gap. A single phase colour drives its border, its meter fill and its text.
    /// </summary>
    private static void DrawCombatIntensityDebugBadge(CanvasItem canvas, Vector2 panelPos, in TacticalHudTelemetry telemetry, Font font)
    {
        Rect2 badgeRect = new(panelPos + new Vector2(0f, -28f), new Vector2(400f, 22f));
        canvas.DrawRect(badgeRect, NavyPanelColor);

        // Crisis is red, climax orange, skirmish amber, and any other phase keeps cyan.
        Color phaseColor = telemetry.CombatPhase switch
        {
            CombatMusicPhase.CrisisOverdrive => new Color(1.00f, 0.18f, 0.28f, 0.95f),
            CombatMusicPhase.DogfightClimax => new Color(1.00f, 0.50f, 0.12f, 0.95f),
            CombatMusicPhase.SkirmishRolling => new Color(1.00f, 0.75f, 0.20f, 0.95f),
            _ => CyanPrimaryColor
        };

        canvas.DrawRect(badgeRect, phaseColor, false, 1.0f);

        Rect2 meterBg = new(badgeRect.Position + new Vector2(280f, 7f), new Vector2(106f, 8f));
        // Intensity is clamped before scaling the 106 px meter, which spans x 280 to 386 inside
        // the badge; a value of 0.5 fills 53 px.
        Rect2 meterFill = new(meterBg.Position, new Vector2(106f * Math.Clamp(telemetry.CombatIntensity, 0f, 1f), 8f));
        canvas.DrawRect(meterBg, CyanMutedColor);
        canvas.DrawRect(meterFill, phaseColor);

        // An intensity of 0.4237 reads 42.4% with one decimal, and the phase prints by its enum
        // name.
        string debugText = $"CIC INTENSITY: {telemetry.CombatIntensity * 100f,5:F1}% // [{telemetry.CombatPhase}]";
        canvas.DrawString(font, badgeRect.Position + new Vector2(10f, 16f), debugText,
            HorizontalAlignment.Left, -1, 11, phaseColor);
    }
}
