/*
 * Draws a bottom-centred glass panel of pilot vitals onto a Godot CanvasItem. DrawPilotVitals
 * works out the panel rectangle, then paints the backdrop, outline and corner brackets. It then
 * passes the rectangle or its origin to the header helper and three row helpers. Each helper
 * formats an invariant-culture label and calls DrawBar with a ratio. Nothing is kept between calls
 * apart from the static palette. Godot accepts CanvasItem draw calls only while the item is
 * drawing, so this must be called from its draw callback.
 */
using System;
using System.Globalization;
using Godot;
using BeltaZa.PeldaTor.Core.Radar;
using BeltaZa.PeldaTor.Core.Warfare.Siege;

namespace BeltaZa.PeldaTor.Client.Hud;

/// <summary>
/// Renders the translucent Navy Blue glass pilot state dashboard cluster, accented in Neon Cyan (0, 240, 255)
/// and Emerald Green (0, 255, 136), at the BOTTOM of the cockpit viewport canvas.
/// </summary>
public static class PilotVitalsGlassCanvasPainter
{
    /// <summary>
    /// Columns start at x 14, 295 and 576 inside the panel, and the last bar ends at 576 + 280 =
    /// 856, which leaves an 18 px right margin.
    /// </summary>
    public const float ClusterWidth = 874f;
    /// <summary>
    /// The panel top is placed 114 px above the viewport bottom, so this height leaves a 6 px gap
    /// under the panel.
    /// </summary>
    public const float ClusterHeight = 108f;

#pragma warning disable SA1310
    /// <summary>
    /// Channels are 0–1 floats; the backdrop alpha of 0.9 lets a little of the scene show through.
    /// </summary>
    private static readonly Color NavyGlassColor = new(0.039f, 0.078f, 0.141f, 0.900f);
    private static readonly Color NeonCyanColor = new(0.000f, 0.941f, 1.000f, 0.950f); // 0, 240, 255
    private static readonly Color EmeraldGreenColor = new(0.000f, 1.000f, 0.533f, 0.950f); // 0, 255, 136
    private static readonly Color AmberGoldColor = new(1.000f, 0.720f, 0.180f, 0.950f);
    private static readonly Color CrimsonColor = new(1.000f, 0.125f, 0.250f, 0.950f);
    private static readonly Color TacticalVioletColor = new(0.659f, 0.333f, 0.969f, 0.950f);
    /// <summary>
    /// Low-alpha colour for the empty part of every bar, drawn before each fill.
    /// </summary>
    private static readonly Color MutedCyanTrack = new(0.000f, 0.941f, 1.000f, 0.180f);
    private static readonly Color WhiteTextColor = new(0.950f, 0.980f, 1.000f, 0.950f);
#pragma warning restore SA1310

    public static void DrawPilotVitals(CanvasItem canvas, Vector2 viewportSize, in TacticalHudTelemetry telemetry)
    {
        ArgumentNullException.ThrowIfNull(canvas);

        // Centres the panel horizontally: a 1920 px viewport gives (1920 − 874) / 2 = 523. A
        // viewport narrower than 874 gives a negative left, and the panel overhangs both sides.
        float left = (viewportSize.X - ClusterWidth) * 0.5f;
        float top = viewportSize.Y - 114f;

        Rect2 glassRect = new(new Vector2(left, top), new Vector2(ClusterWidth, ClusterHeight));

        // 1. Translucent Navy Blue glass backdrop
        canvas.DrawRect(glassRect, NavyGlassColor, filled: true);
        // The outline is drawn after the fill so it stays visible on top of it.
        canvas.DrawRect(glassRect, NeonCyanColor, filled: false, width: 1.5f);

        // 2. Cyan corner brackets
        DrawFramingCorners(canvas, glassRect);

        Font font = ThemeDB.FallbackFont;
        BeltaZa.PeldaTor.Core.Combat.PilotVitalsTelemetry v = telemetry.Vitals;

        // Header line: title / BUFFS
        DrawHeader(canvas, font, glassRect, in v);

        // Row 1: Shield & Hull bars
        DrawShieldAndHull(canvas, font, glassRect.Position, in v, telemetry.ShieldRatio, telemetry.HullRatio);

        // Row 2: Fuel & SP bars
        DrawFuelAndSp(canvas, font, glassRect.Position, in v, telemetry.BoostEnergyRatio);

        // Row 3: Ammo, 1x1 Laser Heat, Missile Ammo, Radar Lock
        DrawAmmoAndWeapons(canvas, font, glassRect.Position, in v, in telemetry);
    }

    /// <summary>
    /// Adds an 8 px, 2.5 px-wide stroke along each edge at every corner, each stroke pointing
    /// inward from the corner.
    /// </summary>
    private static void DrawFramingCorners(CanvasItem canvas, Rect2 rect)
    {
        const float L = 8f;

        // Top left
        canvas.DrawLine(rect.Position, rect.Position + new Vector2(L, 0f), NeonCyanColor, width: 2.5f);
        canvas.DrawLine(rect.Position, rect.Position + new Vector2(0f, L), NeonCyanColor, width: 2.5f);

        // Top right
        Vector2 tr = rect.Position + new Vector2(rect.Size.X, 0f);
        canvas.DrawLine(tr, tr + new Vector2(-L, 0f), NeonCyanColor, width: 2.5f);
        canvas.DrawLine(tr, tr + new Vector2(0f, L), NeonCyanColor, width: 2.5f);

        // Bottom left
        Vector2 bl = rect.Position + new Vector2(0f, rect.Size.Y);
        canvas.DrawLine(bl, bl + new Vector2(L, 0f), NeonCyanColor, width: 2.5f);
        canvas.DrawLine(bl, bl + new Vector2(0f, -L), NeonCyanColor, width: 2.5f);

        // Bottom right
        Vector2 br = rect.Position + rect.Size;
        canvas.DrawLine(br, br + new Vector2(-L, 0f), NeonCyanColor, width: 2.5f);
        canvas.DrawLine(br, br + new Vector2(0f, -L), NeonCyanColor, width: 2.5f);
    }

    private static void DrawHeader(CanvasItem canvas, Font font, Rect2 panelRect, in BeltaZa.PeldaTor.Core.Combat.PilotVitalsTelemetry v)
    {
        string pilotTag = "BELTAZA COCKPIT GLASS // PILOT TELEMETRY";
        canvas.DrawString(
            font,
            panelRect.Position + new Vector2(14f, 15f),
            pilotTag,
            alignment: HorizontalAlignment.Left,
            width: -1f,
            fontSize: 11,
            modulate: NeonCyanColor);

        int activeBuffCount = v.ActiveBuffCount;
        string buffStatus = string.Create(CultureInfo.InvariantCulture, $"BUFFS: [{activeBuffCount}] ACTIVE");
        // With no buffs the label uses cyan multiplied by 0.6, which scales every channel
        // including alpha, so it reads dimmer and more transparent than the violet used for one or
        // more buffs.
        Color buffColor = activeBuffCount > 0 ? TacticalVioletColor : NeonCyanColor * 0.6f;
        canvas.DrawString(
            font,
            panelRect.Position + new Vector2(panelRect.Size.X - 140f, 15f),
            buffStatus,
            alignment: HorizontalAlignment.Right,
            width: -1f,
            fontSize: 11,
            modulate: buffColor);
    }

    /// <summary>
    /// When a maximum is not positive, a fixed default maximum is used and the current value is
    /// rebuilt from the telemetry ratio. For example, a MaxShield of 0 and a ratio of 0.5 show
    /// "SHD: 2,000 / 4,000".
    /// </summary>
    private static void DrawShieldAndHull(CanvasItem canvas, Font font, Vector2 panelPos, in BeltaZa.PeldaTor.Core.Combat.PilotVitalsTelemetry v, float fallbackShieldRatio, float fallbackHullRatio)
    {
        // Shields
        float maxShield = v.MaxShield > 0f ? v.MaxShield : 4000f;
        float currentShield = v.MaxShield > 0f ? v.CurrentShield : fallbackShieldRatio * maxShield;
        // The bar is clamped but the text is not, so 4500 / 4000 shows a full bar with "4,500" in
        // the label.
        float sChargeRatio = maxShield > 0f ? Math.Clamp(currentShield / maxShield, 0f, 1f) : fallbackShieldRatio;

        // ",5:N0" right-aligns the value in at least 5 characters, with thousands separators and
        // no decimals.
        string shTxt = string.Create(CultureInfo.InvariantCulture, $"SHD: {currentShield,5:N0} / {maxShield,5:N0}");
        canvas.DrawString(font, panelPos + new Vector2(14f, 32f), shTxt, fontSize: 11, modulate: NeonCyanColor);
        DrawBar(canvas, new Rect2(panelPos + new Vector2(14f, 36f), new Vector2(265f, 11f)), sChargeRatio, NeonCyanColor);

        // Hull
        float maxHull = v.MaxHull > 0f ? v.MaxHull : 2000f;
        float currentHull = v.MaxHull > 0f ? v.CurrentHull : fallbackHullRatio * maxHull;
        float hChargeRatio = maxHull > 0f ? Math.Clamp(currentHull / maxHull, 0f, 1f) : fallbackHullRatio;

        // Hull thresholds: a ratio below 0.25 is crimson, below 0.50 is amber, otherwise emerald.
        // For example, 0.30 gives amber. The same colour tints both the label and the bar.
        Color hullColor = hChargeRatio < 0.25f ? CrimsonColor : (hChargeRatio < 0.50f ? AmberGoldColor : EmeraldGreenColor);
        string hlTxt = string.Create(CultureInfo.InvariantCulture, $"HUL: {currentHull,5:N0} / {maxHull,5:N0}");
        canvas.DrawString(font, panelPos + new Vector2(14f, 66f), hlTxt, fontSize: 11, modulate: hullColor);
        DrawBar(canvas, new Rect2(panelPos + new Vector2(14f, 70f), new Vector2(265f, 11f)), hChargeRatio, hullColor);
    }

    /// <summary>
    /// Fuel falls back to a maximum of 100 scaled by the boost-energy ratio. SP has no ratio
    /// fallback: a missing maximum shows 1000 / 1000 with a full bar.
    /// </summary>
    private static void DrawFuelAndSp(CanvasItem canvas, Font font, Vector2 panelPos, in BeltaZa.PeldaTor.Core.Combat.PilotVitalsTelemetry v, float fallbackFuelRatio)
    {
        // Fuel
        float maxFuel = v.MaxFuel > 0f ? v.MaxFuel : 100f;
        float currentFuel = v.MaxFuel > 0f ? v.CurrentFuel : fallbackFuelRatio * maxFuel;
        float fChargeRatio = maxFuel > 0f ? Math.Clamp(currentFuel / maxFuel, 0f, 1f) : fallbackFuelRatio;

        string flTxt = string.Create(CultureInfo.InvariantCulture, $"FUEL: {currentFuel,5:N0} / {maxFuel,5:N0}");
        canvas.DrawString(font, panelPos + new Vector2(295f, 32f), flTxt, fontSize: 11, modulate: AmberGoldColor);
        DrawBar(canvas, new Rect2(panelPos + new Vector2(295f, 36f), new Vector2(265f, 11f)), fChargeRatio, AmberGoldColor);

        // SP
        float maxSp = v.MaxSp > 0f ? v.MaxSp : 1000f;
        float currentSp = v.MaxSp > 0f ? v.CurrentSp : 1000f;
        float sChargeRatio = maxSp > 0f ? Math.Clamp(currentSp / maxSp, 0f, 1f) : 1f;

        string spTxt = string.Create(CultureInfo.InvariantCulture, $"SP: {currentSp,5:N0} / {maxSp,5:N0}");
        canvas.DrawString(font, panelPos + new Vector2(295f, 66f), spTxt, fontSize: 11, modulate: TacticalVioletColor);
        DrawBar(canvas, new Rect2(panelPos + new Vector2(295f, 70f), new Vector2(265f, 11f)), sChargeRatio, TacticalVioletColor);
    }

    /// <summary>
    /// The top bar in this column shows weapon heat, not ammo. Ammo appears only as text, and
    /// cannon and missile counts fall back to 500 and 60 when their maximum is not positive.
    /// </summary>
    private static void DrawAmmoAndWeapons(CanvasItem canvas, Font font, Vector2 panelPos, in BeltaZa.PeldaTor.Core.Combat.PilotVitalsTelemetry v, in TacticalHudTelemetry tel)
    {
        // Standard 1x1 Laser / Cannon Ammo & Heat
        int cannonCurrent = v.CannonAmmoMax > 0 ? v.CannonAmmoCurrent : 500;
        // Heat text is the raw ratio × 100 with no decimals: 0.734 reads " 73%". A ratio of 1.2
        // reads "120%" while the clamped bar is just full.
        string cannonTxt = string.Create(CultureInfo.InvariantCulture, $"AMMO: {cannonCurrent,4:N0} | 1X1 HEAT: {(tel.StandardWeaponHeatRatio * 100f),3:F0}%");
        // The colour follows the overheated flag alone, not the heat ratio.
        Color cannonColor = tel.IsStandardWeaponOverheated ? CrimsonColor : NeonCyanColor;
        canvas.DrawString(font, panelPos + new Vector2(576f, 32f), cannonTxt, fontSize: 11, modulate: cannonColor);
        float heatVisual = Math.Clamp(tel.StandardWeaponHeatRatio, 0f, 1f);
        DrawBar(canvas, new Rect2(panelPos + new Vector2(576f, 36f), new Vector2(280f, 11f)), heatVisual, cannonColor);

        // Missile Ammo & Radar Lock (Hide lock status if Free-Look is active)
        int missileCurrent = v.MissileAmmoMax > 0 ? v.MissileAmmoCurrent : 60;
        // With free-look active, the lock state name is replaced by "PASSIVE" and the label is
        // white. Amber appears only for Locked outside free-look.
        string radarStatus = tel.IsFreeLookActive ? "PASSIVE" : tel.RadarLockState.ToString();
        string msTxt = string.Create(CultureInfo.InvariantCulture, $"MSL: {missileCurrent,3:N0} | RADAR: {radarStatus}");
        Color lockColor = tel.IsFreeLookActive
            ? WhiteTextColor
            : (tel.RadarLockState == RadarLockState.Locked ? AmberGoldColor : WhiteTextColor);
        canvas.DrawString(font, panelPos + new Vector2(576f, 66f), msTxt, fontSize: 11, modulate: lockColor);

        // If Free-Look is active, bar is empty. Otherwise, show tracking progress.
        float lockRatio = tel.IsFreeLookActive ? 0f : Math.Clamp(tel.RadarLockProgress, 0f, 1f);
        DrawBar(canvas, new Rect2(panelPos + new Vector2(576f, 70f), new Vector2(280f, 11f)), lockRatio, lockColor);
    }

    /// <summary>
    /// Paints the track, then the fill from the left edge, then an outline in fillColor × 0.5,
    /// which halves the alpha as well. The outline is drawn last so it sits over both.
    /// </summary>
    private static void DrawBar(CanvasItem canvas, Rect2 rect, float ratio, Color fillColor)
    {
        canvas.DrawRect(rect, MutedCyanTrack, filled: true);
        float w = Math.Clamp(rect.Size.X * ratio, 0f, rect.Size.X);
        // Fills 0.5 px wide or less are skipped. For example, a ratio of 0.001 on a 265 px bar
        // gives 0.265 px, so only the track and outline are drawn.
        if (w > 0.5f)
        {
            Rect2 fill = new(rect.Position, new Vector2(w, rect.Size.Y));
            canvas.DrawRect(fill, fillColor, filled: true);
        }

        canvas.DrawRect(rect, fillColor * 0.5f, filled: false, width: 1f);
    }
}
