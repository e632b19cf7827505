/*
 * Draws a horizontally centred status card for a capital ship, using a telemetry snapshot and
 * Godot's fallback theme font. DrawMothershipStatus decides whether the card is shown, then places
 * it and paints its backdrop and a border coloured by phase. It then calls DrawHeader and
 * DrawVitals, which lay out text and three bars at fixed pixel offsets from the card rectangle's
 * position. All of these offsets assume the card width of 460.
 */
using System;
using Godot;
using BeltaZa.PeldaTor.Core.Warfare.CapitalShips;
using BeltaZa.PeldaTor.Core.Warfare;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Client.Hud;

public static class MothershipCanvasPainter
{
    // Holographic colors
    private static readonly Color NavyPanelColor = new(0.039f, 0.078f, 0.141f, 0.90f); // #0A1424
    private static readonly Color CyanPrimaryColor = new(0.0f, 0.941f, 1.0f, 0.95f);   // #00F0FF
    private static readonly Color CyanMutedColor = new(0.0f, 0.941f, 1.0f, 0.35f);
    private static readonly Color AmberAccentColor = new(1.0f, 0.72f, 0.18f, 0.95f);   // #FFB82E
    private static readonly Color RedAlertColor = new(1.0f, 0.22f, 0.22f, 0.95f);       // #FF3838 (alerted)
    private static readonly Color GreenVictoryColor = new(0.2f, 0.95f, 0.4f, 0.95f);    // #33F266

    /// <summary>
    /// Projects central capital ship mothership vitals card onto active gameplay scene.
    /// </summary>
    public static void DrawMothershipStatus(CanvasItem canvas, Vector2 viewportSize, in TacticalHudTelemetry telemetry)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        var ms = telemetry.Mothership;
        // No card appears when the telemetry has no class name or the ship is destroyed.
        if (string.IsNullOrEmpty(ms.ClassName) || ms.Phase == MothershipPhaseKind.Destroyed) return;

        var font = ThemeDB.FallbackFont;
        float cardWidth = 460f;
        float cardHeight = 62f;
        
        // Card position (slides down slightly if Point Sector bar is displayed simultaneously)
        float yOffset = telemetry.StrategicPoint.IsActive || telemetry.StrategicPoint.State != StrategicPointStateKind.Dormant ? 74f : 24f;
        // The card is centred in the viewport, so a 1920px-wide viewport puts its left edge at
        // 730. It drops to y 74, below the strategic point bar, when that point is active or not
        // dormant, and otherwise sits at y 24.
        var cardRect = new Rect2(new Vector2((viewportSize.X - cardWidth) * 0.5f, yOffset), new Vector2(cardWidth, cardHeight));

        // Backdrop & Border
        canvas.DrawRect(cardRect, NavyPanelColor, filled: true);
        // CoreVulnerable and CriticalMeltdown both give a red border, SubsystemSiege gives amber,
        // and every other phase gives cyan.
        var borderColor = ms.Phase == MothershipPhaseKind.CoreVulnerable ? RedAlertColor : 
                          ms.Phase == MothershipPhaseKind.CriticalMeltdown ? RedAlertColor : 
                          ms.Phase == MothershipPhaseKind.SubsystemSiege ? AmberAccentColor : CyanPrimaryColor;
        canvas.DrawRect(cardRect, borderColor, filled: false, width: 1.5f);

        // Header: Name & Class
        DrawHeader(canvas, font, in cardRect, in ms);

        // Vitals progress: Shield, Hull Lattice, Bridge Core
        DrawVitals(canvas, font, in cardRect, in ms);
    }

    private static void DrawHeader(CanvasItem canvas, Font font, in Rect2 cardRect, in MothershipHudTelemetry ms)
    {
        // Only BeltaZaDirectorate is tagged [DIR]. Any other faction value is shown as [SYN].
        var title = (ms.Faction == ZoneFaction.BeltaZaDirectorate ? "[DIR]" : "[SYN]") + " " + ms.ClassName;
        canvas.DrawString(font, cardRect.Position + new Vector2(10, 16), title, HorizontalAlignment.Left, -1, 11, CyanPrimaryColor);

        var subsysLabel = $"SUBSYSTEMS: {ms.ActiveSubsystemsCount}/{ms.TotalSubsystemsCount}";
        // The text is right-aligned in a 130px box that starts 140px from the right edge, so it
        // ends 10px inside the card, at x 450 of 460.
        canvas.DrawString(font, cardRect.Position + new Vector2(cardRect.Size.X - 140f, 16), subsysLabel, HorizontalAlignment.Right, 130f, 10, AmberAccentColor);
    }

    private static void DrawVitals(CanvasItem canvas, Font font, in Rect2 cardRect, in MothershipHudTelemetry ms)
    {
        // The three 135px bars start at x 10, 155 and 300, leaving 10px gaps. The last bar ends at
        // 435.
        float barW = 135f;
        float barH = 6f;

        // 1. Energy Shield
        var shState = new Rect2(cardRect.Position + new Vector2(10, 24), new Vector2(barW, barH));
        // Clamping keeps the fill within its track. For example, a ratio of 0.4 fills 54px, and
        // 1.3 fills the full 135px.
        var shFill = new Rect2(shState.Position, new Vector2(barW * Math.Clamp(ms.ShieldRatio, 0f, 1f), barH));
        canvas.DrawRect(shState, CyanMutedColor, filled: true);
        canvas.DrawRect(shFill, CyanPrimaryColor, filled: true);

        // 2. Hull Lattice
        var hullState = new Rect2(cardRect.Position + new Vector2(155, 24), new Vector2(barW, barH));
        var hullFill = new Rect2(hullState.Position, new Vector2(barW * Math.Clamp(ms.HullRatio, 0f, 1f), barH));
        canvas.DrawRect(hullState, CyanMutedColor, filled: true);
        canvas.DrawRect(hullFill, AmberAccentColor, filled: true);

        // 3. Bridge Core
        var coreState = new Rect2(cardRect.Position + new Vector2(300, 24), new Vector2(barW, barH));
        var coreFill = new Rect2(coreState.Position, new Vector2(barW * Math.Clamp(ms.BridgeCoreRatio, 0f, 1f), barH));
        canvas.DrawRect(coreState, CyanMutedColor, filled: true);
        // The core fill turns red during CriticalMeltdown and is green otherwise, independent of
        // the border choice.
        var coreColor = ms.Phase == MothershipPhaseKind.CriticalMeltdown ? RedAlertColor : GreenVictoryColor;
        canvas.DrawRect(coreFill, coreColor, filled: true);

        // Tactical alert string below bar row
        var alertColor = ms.Phase == MothershipPhaseKind.CriticalMeltdown ? RedAlertColor : Colors.White;
        // The status message is capped at a 440px width, which fits inside the 460px card at a
        // 10px inset.
        canvas.DrawString(font, cardRect.Position + new Vector2(10, 44), ms.StatusMessage, HorizontalAlignment.Left, 440, 10, alertColor);

        // Labels beneath bars
        canvas.DrawString(font, cardRect.Position + new Vector2(10, 56), "SHD", HorizontalAlignment.Left, -1, 9, CyanMutedColor);
        canvas.DrawString(font, cardRect.Position + new Vector2(155, 56), "HUL", HorizontalAlignment.Left, -1, 9, CyanMutedColor);
        // Each label's x offset matches its bar's start, so labels sit under their bars.
        canvas.DrawString(font, cardRect.Position + new Vector2(300, 56), "BRIDGE CORE", HorizontalAlignment.Left, -1, 9, CyanMutedColor);
    }
}
