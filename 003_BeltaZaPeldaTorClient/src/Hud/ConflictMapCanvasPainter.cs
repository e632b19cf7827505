/*
 * Draws a fixed 320×72 panel in the bottom-right corner of the viewport, built from the
 * conflict-map part of the HUD telemetry. The panel holds a title with both zone counts, a clamped
 * front-pressure bar, up to eight colour-coded zone chips and a status line. Every position is an
 * offset from the panel corner, so moving the panel moves everything inside it. The method keeps
 * no state and reads only the telemetry it is given.
 */
namespace BeltaZa.PeldaTor.Client.Hud;

using System;
using BeltaZa.PeldaTor.Core.Warfare.Territory;
using Godot;

/// <summary>Global Territory Conflict Map Canvas painter rendering aggregate zones and frontline sliders.</summary>
public static class ConflictMapCanvasPainter
{
    private static readonly Color NavyPanelColor = new(0.039f, 0.078f, 0.141f, 0.90f);
    private static readonly Color CyanPrimaryColor = new(0.0f, 0.941f, 1.0f, 0.95f);
    private static readonly Color CyanMutedColor = new(0.0f, 0.941f, 1.0f, 0.35f);
    private static readonly Color AmberAccentColor = new(1.0f, 0.72f, 0.18f, 0.95f);
    private static readonly Color RedAlertColor = new(1.0f, 0.22f, 0.22f, 0.95f);
    private static readonly Color DntGreenColor = new(0.0f, 0.90f, 0.46f, 0.95f);

    /// <summary>Renders the global conflict map overview bar and node indicators.</summary>
    public static void DrawConflictMapOverview(CanvasItem canvas, Vector2 viewportSize, in TacticalHudTelemetry telemetry)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        GlobalConflictMapTelemetry map = telemetry.ConflictMap;
        // With no nodes the whole panel is skipped, including the title counts and the status
        // text.
        if (map.Nodes.Length == 0)
        {
            return;
        }

        Font font = ThemeDB.FallbackFont;

        const float panelWidth = 320.0f;
        const float panelHeight = 72.0f;
        // The panel is anchored 20 px in from the right and bottom edges. A 1920×1080 viewport
        // puts its top-left corner at (1580, 988).
        var panelRect = new Rect2(
            new Vector2(viewportSize.X - panelWidth - 20.0f, viewportSize.Y - panelHeight - 20.0f),
            new Vector2(panelWidth, panelHeight));
        // The fill is drawn before the outline so the 1.2 px border sits on top of it.
        canvas.DrawRect(panelRect, NavyPanelColor, filled: true);
        canvas.DrawRect(panelRect, CyanPrimaryColor, filled: false, width: 1.2f);

        string conflictTitle = $"TERRITORY INFLUENCE MATRIX [DIR: {map.TotalDirectorateZones} | SYN: {map.TotalSyndicateZones}]";
        canvas.DrawString(
            font,
            panelRect.Position + new Vector2(8.0f, 16.0f),
            conflictTitle,
            HorizontalAlignment.Left,
            width: -1.0f,
            fontSize: 10,
            modulate: CyanPrimaryColor);

        // 1. Front pressure bar
        const float barWidth = panelWidth - 16.0f;
        const float barHeight = 6.0f;
        var barRect = new Rect2(panelRect.Position + new Vector2(8.0f, 24.0f), new Vector2(barWidth, barHeight));
        // Clamping keeps the fill inside its track: a negative value draws nothing and anything
        // above 1 fills it. A pressure of 0.75 fills 228 of the 304 px and turns red. Exactly 0.6
        // stays amber, because the test is strictly greater than.
        float pressure = Math.Clamp(map.GlobalFrontlinePressure, 0.0f, 1.0f);
        var pressureFill = new Rect2(barRect.Position, new Vector2(barWidth * pressure, barHeight));

        canvas.DrawRect(barRect, CyanMutedColor, filled: true);
        Color fillColor = pressure > 0.6f ? RedAlertColor : AmberAccentColor;
        canvas.DrawRect(pressureFill, fillColor, filled: true);

        // 2. Mini zones indicators
        var nodes = map.Nodes.Span;
        const float indicatorWidth = 34.0f;
        const float indicatorGap = 4.0f;
        // At most eight chips are drawn, taking 8×34 + 7×4 = 300 px, which fits the 304 px inner
        // width. Any further nodes are not shown.
        for (int i = 0; i < nodes.Length && i < 8; i++)
        {
            TerritoryNodeState node = nodes[i];
            var indicatorRect = new Rect2(
                panelRect.Position + new Vector2(8.0f + (float)i * (indicatorWidth + indicatorGap), 36.0f),
                new Vector2(indicatorWidth, 14.0f));

            // Faction values not listed here fall back to amber.
            Color nodeColor = node.ControllingFaction switch
            {
                Core.Zones.ZoneFaction.BeltaZaDirectorate => CyanPrimaryColor,
                Core.Zones.ZoneFaction.SovereignSyndicate => RedAlertColor,
                Core.Zones.ZoneFaction.Neutral => DntGreenColor,
                _ => AmberAccentColor
            };

            canvas.DrawRect(indicatorRect, nodeColor, filled: true);
            // Black 8 pt text reading "Z" plus the zone id, placed inside the 14 px chip.
            string zoneText = $"Z{node.ZoneId}";
            canvas.DrawString(
                font,
                indicatorRect.Position + new Vector2(4.0f, 11.0f),
                zoneText,
                HorizontalAlignment.Left,
                width: -1.0f,
                fontSize: 8,
                modulate: Colors.Black);
        }

        // 3. Global Conflict status footer text
        canvas.DrawString(
            font,
            panelRect.Position + new Vector2(8.0f, 62.0f),
            map.GlobalConflictStatus,
            HorizontalAlignment.Left,
            width: barWidth,
            fontSize: 9,
            modulate: Colors.White);
    }
}
