/*
 * Draws a full-screen modal overlay with a centered 720x460 conflict-map panel, built from the
 * most recently supplied telemetry snapshot. UpdateTelemetry stores the snapshot and queues a
 * redraw. _Draw then paints a dimmed backdrop and the panel, followed by the header, the frontline
 * bar and up to eight sector cards, in that order. The close button is drawn in DrawHeader and
 * hit-tested in _GuiInput, each recomputing the same geometry from the viewport size, so the two
 * must change together. A left click on the button only invokes CloseRequested; nothing here hides
 * the overlay.
 */
using System;
using System.Globalization;
using Godot;
using BeltaZa.PeldaTor.Core.Warfare.Territory;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Client.Nodes;

[Godot.ScriptPath("res://Nodes/TacticalConflictMapModalNode.cs")]
public sealed partial class TacticalConflictMapModalNode : Control
{
    private static readonly Color NavyBgColor = new(0.039f, 0.078f, 0.141f, 0.96f);
    private static readonly Color CyanBorderColor = new(0.000f, 0.941f, 1.000f, 0.900f);
    private static readonly Color CyanMutedColor = new(0.000f, 0.941f, 1.000f, 0.350f);
    private static readonly Color AmberAccentColor = new(1.000f, 0.720f, 0.180f, 0.950f);
    private static readonly Color RedAlertColor = new(1.000f, 0.220f, 0.220f, 0.950f);
    private static readonly Color DntGreenColor = new(0.000f, 0.900f, 0.460f, 0.950f);

    private GlobalConflictMapTelemetry _mapTelemetry;
    private Button _closeButton;

    public Action CloseRequested { get; set; }

    public override void _Ready()
    {
        // Stop makes this control consume mouse input anywhere on the overlay, so clicks do not
        // reach controls underneath, even outside the close button.
        MouseFilter = MouseFilterEnum.Stop;
        Visible = false;

        // Allow full screen coverage without clamping panel geometry arbitrarily
        SetAnchorsPreset(LayoutPreset.FullRect);
    }

    /// <summary>
    /// Drawing happens later from the stored field, so without QueueRedraw new values would not
    /// appear until something else triggers a redraw.
    /// </summary>
    public void UpdateTelemetry(in GlobalConflictMapTelemetry telemetry)
    {
        _mapTelemetry = telemetry;
        QueueRedraw();
    }

    public override void _GuiInput(InputEvent @event)
    {
        if (@event is InputEventMouseButton mouseEvent && mouseEvent.Pressed && mouseEvent.ButtonIndex == MouseButton.Left)
        {
            Vector2 viewportSize = GetViewportRect().Size;
            float panelWidth = 720f;
            float panelHeight = 460f;
            // For a 1280x720 viewport this gives a panel at (280,130), which puts the close button
            // at (910,144) with size 76x26, matching what DrawHeader paints.
            Rect2 panelRect = new Rect2(
                (viewportSize.X - panelWidth) * 0.5f,
                (viewportSize.Y - panelHeight) * 0.5f,
                panelWidth,
                panelHeight);

            Rect2 closeBtnRect = new Rect2(
                panelRect.Position + new Vector2(panelRect.Size.X - 90f, 14f),
                new Vector2(76f, 26f));

            // The click position is compared with rects computed from the viewport size, which
            // assumes the control fills the screen from the origin as the FullRect anchoring sets
            // up.
            if (closeBtnRect.HasPoint(mouseEvent.Position))
            {
                CloseRequested?.Invoke();
                // Marks the click as handled once the close callback has run.
                AcceptEvent();
            }
        }
    }

    public override void _Draw()
    {
        // The overlay starts hidden, so nothing is painted until it is shown.
        if (!Visible)
        {
            return;
        }

        Vector2 viewportSize = GetViewportRect().Size;

        float panelWidth = 720f;
        float panelHeight = 460f;
        Rect2 panelRect = new Rect2(
            (viewportSize.X - panelWidth) * 0.5f,
            (viewportSize.Y - panelHeight) * 0.5f,
            panelWidth,
            panelHeight);

        // Dim overlay background over the entire screen
        DrawRect(new Rect2(Vector2.Zero, viewportSize), new Color(0.010f, 0.020f, 0.050f, 0.75f), true);

        // Sector map panel background
        DrawRect(panelRect, NavyBgColor, true);
        DrawRect(panelRect, CyanBorderColor, false, 2.0f);

        // Uses the engine fallback font rather than a theme font, so text size depends only on the
        // explicit font sizes passed below.
        Font font = ThemeDB.FallbackFont;

        DrawHeader(panelRect, font);
        DrawFrontlineBar(panelRect, font);
        DrawSectorNodes(panelRect, font);
    }

    private void DrawHeader(Rect2 panelRect, Font font)
    {
        string title = "BELTAZA OS // GLOBAL SECTOR CONFLICT MAP [M]";
        DrawString(font, panelRect.Position + new Vector2(20f, 30f), title, HorizontalAlignment.Left, -1f, 15, CyanBorderColor);

        // Close Button
        Rect2 closeBtnRect = new Rect2(
            panelRect.Position + new Vector2(panelRect.Size.X - 90f, 14f),
            new Vector2(76f, 26f));
        DrawRect(closeBtnRect, NavyBgColor, true);
        DrawRect(closeBtnRect, RedAlertColor, false, 1.2f);
        DrawString(font, closeBtnRect.Position + new Vector2(16f, 18f), "CLOSE", HorizontalAlignment.Left, -1f, 11, RedAlertColor);
    }

    private void DrawFrontlineBar(Rect2 panelRect, Font font)
    {
        // Global Directorate vs Syndicate controlled outpost counts
        string scoreText = string.Create(CultureInfo.InvariantCulture, $"SOVEREIGNTY BALANCE: DIRECTORATE [{_mapTelemetry.TotalDirectorateZones}] VS SYNDICATE [{_mapTelemetry.TotalSyndicateZones}]");
        // Counts are formatted with the invariant culture, so digits never pick up locale-specific
        // formatting.
        DrawString(font, panelRect.Position + new Vector2(20f, 56f), scoreText, HorizontalAlignment.Left, -1f, 12, Colors.White);

        // Frontline Pressure bar track
        float barTrailWidth = panelRect.Size.X - 40f;
        // The track is 680 wide for the fixed 720 panel, inset 20 on each side.
        Rect2 trackRect = new Rect2(panelRect.Position + new Vector2(20f, 66f), new Vector2(barTrailWidth, 8f));

        // Clamp frontline pressure to the range 0..1
        float pressure = Math.Clamp(_mapTelemetry.GlobalFrontlinePressure, 0f, 1f);
        // The fill width is the track width times the clamped pressure, for example 680 × 0.5 =
        // 340. Values outside 0..1 show an empty or full bar.
        Rect2 fillRect = new Rect2(trackRect.Position, new Vector2(barTrailWidth * pressure, 8f));

        // The track is drawn before the fill so the fill sits on top.
        DrawRect(trackRect, CyanMutedColor, true);

        // Strictly above 0.6 turns red, so exactly 0.6 stays amber.
        Color fillColor = pressure > 0.600f ? RedAlertColor : AmberAccentColor;
        DrawRect(fillRect, fillColor, true);
    }

    private void DrawSectorNodes(Rect2 panelRect, Font font)
    {
        ReadOnlySpan<TerritoryNodeState> nodes = _mapTelemetry.Nodes.Span;

        // Radar grid layout settings
        float startY = panelRect.Position.Y + 95f;
        float rowHeight = 36f;
        float margin = panelRect.Size.X - 40f;

        // Rows are spaced 42 apart, so the eighth card spans 389 to 425 below the panel top and
        // still fits inside 460. Any nodes beyond eight are not shown.
        for (int i = 0; i < nodes.Length && i < 8; i++) // Show first 8 sector outposts as cards
        {
            TerritoryNodeState outpost = nodes[i];

            Rect2 cardRect = new Rect2(
                panelRect.Position.X + 20f,
                startY + (i * (rowHeight + 6f)),
                margin,
                rowHeight);

            // Node outpost card background
            DrawRect(cardRect, NavyBgColor * 0.8f, true);
            // A card is flagged if the outpost is Contested or sits on the frontline border,
            // either one alone being enough.
            bool isContested = outpost.ControlState == OutpostControlState.Contested || outpost.IsFrontlineBorder;
            Color borderColor = isContested ? RedAlertColor : CyanBorderColor * 0.6f;
            DrawRect(cardRect, borderColor, false, 1.0f);

            // Outpost labels
            string outpostLabel = isContested ? "CONTESTED [ALERT]" : "SECURE";
            // Any faction other than the two named ones falls back to NEUTRAL with amber text.
            string factionLabel = outpost.ControllingFaction switch
            {
                ZoneFaction.BeltaZaDirectorate => "DIRECTORATE",
                ZoneFaction.SovereignSyndicate => "SYNDICATE",
                _ => "NEUTRAL",
            };

            Color textColor = outpost.ControllingFaction switch
            {
                ZoneFaction.BeltaZaDirectorate => DntGreenColor,
                ZoneFaction.SovereignSyndicate => RedAlertColor,
                _ => AmberAccentColor,
            };

            // Shows the larger of the two ratios whatever the controlling faction is, so ratios of
            // 0.42 and 0.58 display as 58%.
            float influenceVal = Math.Max(outpost.DirectorateInfluenceRatio, outpost.SyndicateInfluenceRatio);
            // The zone id is padded to two digits (7 becomes 07), and the sector number gets a
            // literal leading 0, giving 01 to 08.
            string cardHeader = string.Create(CultureInfo.InvariantCulture, $"ZONE {outpost.ZoneId:D2} // SECTOR 0{i + 1} | FACTION: {factionLabel} | INFLUENCE: {influenceVal * 100f:F0}%");
            DrawString(font, cardRect.Position + new Vector2(10f, 16f), cardHeader, HorizontalAlignment.Left, -1f, 11, textColor);

            string cardStatus = string.Create(CultureInfo.InvariantCulture, $"STATUS: {outpostLabel} | CONVOYS: {outpost.ActiveConvoys} | PATROLS: {outpost.ActivePatrolFighters}");
            DrawString(font, cardRect.Position + new Vector2(10f, 30f), cardStatus, HorizontalAlignment.Left, -1f, 10, CyanBorderColor);
        }
    }
}
