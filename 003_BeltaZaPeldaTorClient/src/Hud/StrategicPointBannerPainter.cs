/*
 * Paints the top-of-screen strategic point banner onto a Godot CanvasItem from one telemetry
 * snapshot. The public entry point decides whether to draw at all, fills the backdrop and a
 * state-coloured border, then passes the same banner rectangle to two helpers that lay out the
 * header and timer row and the shield and hull bars. Every position is an offset from that
 * rectangle, so moving the banner moves everything inside it. Nothing is kept between calls, so it
 * has to be called from the canvas's draw pass each frame it should appear.
 */
using System;
using BeltaZa.PeldaTor.Core.Warfare;
using Godot;

namespace BeltaZa.PeldaTor.Client.Hud;

/// <summary>
/// Draws a sleek tactical HUD banner showing the Strategic Point timer and health/shields.
/// </summary>
public static class StrategicPointBannerPainter
{
    /// <summary>
    /// The 0.9 alpha lets the scene show faintly through the panel; the 0.35-alpha muted cyan
    /// serves as the empty track behind both bars.
    /// </summary>
    private static readonly Color NavyPanelColor = new(0.039f, 0.078f, 0.141f, 0.9f);
    private static readonly Color CyanPrimaryColor = new(0.00f, 0.941f, 1.00f, 0.95f);
    private static readonly Color CyanMutedColor = new(0.00f, 0.941f, 1.00f, 0.35f);
    private static readonly Color AmberAccentColor = new(1.00f, 0.72f, 0.18f, 0.95f);
    private static readonly Color RedAlertColor = new(1.00f, 0.22f, 0.22f, 0.95f);
    private static readonly Color GreenVictoryColor = new(0.20f, 0.95f, 0.40f, 0.95f);

    public static void DrawStrategicPointBanner(CanvasItem canvas, Vector2 viewportSize, in TacticalHudTelemetry telemetry)
    {
        ArgumentNullException.ThrowIfNull(canvas);

        StrategicPointHudTelemetry sp = telemetry.StrategicPoint;
        // The banner is skipped only when the point is both inactive and Dormant; an inactive
        // point in any other state, or an active Dormant one, is still drawn.
        if (!sp.IsActive && sp.State == StrategicPointStateKind.Dormant)
        {
            return;
        }

        Font font = ThemeDB.FallbackFont;
        const float bannerWidth = 460f;
        const float bannerHeight = 46f;
        
        // Centred horizontally 22 px below the top edge; on a 1920-wide viewport the left edge is
        // (1920 - 460) / 2 = 730.
        Rect2 bannerRect = new(
            new Vector2((viewportSize.X - bannerWidth) * 0.5f, 22f),
            new Vector2(bannerWidth, bannerHeight));

        // Panel backdrop
        canvas.DrawRect(bannerRect, NavyPanelColor);
        // Red for ShieldBreached, green for Captured, cyan for every other state.
        Color stateColor = sp.State switch
        {
            StrategicPointStateKind.ShieldBreached => RedAlertColor,
            StrategicPointStateKind.Captured => GreenVictoryColor,
            _ => CyanPrimaryColor
        };
        // The outline is drawn after the fill so it sits on top of the backdrop.
        canvas.DrawRect(bannerRect, stateColor, false, width: 1.5f);

        DrawHeaderAndTimer(canvas, font, bannerRect, sp);
        DrawVitalsBars(canvas, font, bannerRect, sp);
    }

    private static void DrawHeaderAndTimer(CanvasItem canvas, Font font, in Rect2 bannerRect, in StrategicPointHudTelemetry sp)
    {
        // Example: 125 remaining seconds gives 2 minutes and 5 seconds, rendered as 02:05; the
        // invariant culture keeps the digits independent of the player's locale.
        int minutes = sp.RemainingSeconds / 60;
        int seconds = sp.RemainingSeconds % 60;
        string timerText = string.Create(System.Globalization.CultureInfo.InvariantCulture, $"{minutes:D2}:{seconds:D2}");

        // Directorate control shows [DIR], Syndicate control shows [SYN], and any other faction
        // value shows [CONTESTED].
        string ownerTag = sp.ControllingFaction switch
        {
            Core.Zones.ZoneFaction.BeltaZaDirectorate => "[DIR]",
            Core.Zones.ZoneFaction.SovereignSyndicate => "[SYN]",
            _ => "[CONTESTED]"
        };

        string sectorHeader = $"{ownerTag} SEC-42 REACTOR CORE";
        
        canvas.DrawString(font, bannerRect.Position + new Vector2(10f, 16f), sectorHeader,
            HorizontalAlignment.Left, -1, 11, CyanPrimaryColor);

        // The timer box starts 60 px from the right edge and is 50 px wide with right alignment,
        // so the text ends 10 px inside the border, matching the header's 10 px left margin.
        canvas.DrawString(font, bannerRect.Position + new Vector2(bannerRect.Size.X - 60f, 16f), timerText,
            HorizontalAlignment.Right, 50, 11, AmberAccentColor);
    }

    private static void DrawVitalsBars(CanvasItem canvas, Font font, in Rect2 bannerRect, in StrategicPointHudTelemetry sp)
    {
        const float barWidth = 200f;
        const float barHeight = 6f;

        // Shields bar
        Rect2 shieldBarBg = new(
            bannerRect.Position + new Vector2(10f, 24f),
            new Vector2(barWidth, barHeight));
        // Ratios are clamped to 0..1 so the fill never runs past its 200 px track; a 0.5 ratio
        // fills 100 px. The hull bar below starts at x 220, leaving a 10 px gap after the shield
        // bar ends at 210.
        Rect2 shieldFill = new(shieldBarBg.Position, new Vector2(barWidth * Math.Clamp(sp.ShieldRatio, 0f, 1f), barHeight));
        canvas.DrawRect(shieldBarBg, CyanMutedColor);
        canvas.DrawRect(shieldFill, CyanPrimaryColor);

        // Hull bar
        Rect2 hullBarBg = new(
            bannerRect.Position + new Vector2(220f, 24f),
            new Vector2(barWidth, barHeight));
        Rect2 hullFill = new(hullBarBg.Position, new Vector2(barWidth * Math.Clamp(sp.HullRatio, 0f, 1f), barHeight));
        canvas.DrawRect(hullBarBg, CyanMutedColor);
        
        // The hull fill turns red while shields are breached and is amber otherwise.
        Color hullFillColor = sp.State == StrategicPointStateKind.ShieldBreached ? RedAlertColor : AmberAccentColor;
        canvas.DrawRect(hullFill, hullFillColor);

        // The status line sits under both bars and is capped at 440 px, the banner width minus the
        // 10 px margins.
        canvas.DrawString(font, bannerRect.Position + new Vector2(10f, 40f), sp.StatusMessage,
            HorizontalAlignment.Left, 440, 10, Colors.White);
    }
}
