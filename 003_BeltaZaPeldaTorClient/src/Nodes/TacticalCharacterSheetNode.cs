/*
 * Draws a centered pilot progression panel and turns left clicks on it into requests raised
 * through public callbacks. _Draw paints the progression snapshot, and _GuiInput hit-tests clicks
 * against the same hard-coded panel geometry. The node never changes progression itself. A handler
 * must apply the request and push the new state back through UpdateProgression before the panel
 * shows any change. Any layout change in _Draw must be mirrored in _GuiInput, or clicks will land
 * on the wrong controls.
 */
using System;
using System.Globalization;
using BeltaZa.PeldaTor.Core.Progression;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Tactical Character Sheet panel overlay.
/// </summary>
public partial class TacticalCharacterSheetNode : Control
{
    /// <summary>
    /// Raised with the attribute whose plus button was clicked. Plus buttons respond only while
    /// unallocated points remain.
    /// </summary>
    public Action<PilotAttributeKind>? AllocatePointRequested { get; set; }
    public Action? ResetAllocationsRequested { get; set; }
    /// <summary>
    /// Raised with a fixed 500 by the test button.
    /// </summary>
    public Action<ulong>? AddExperienceRequested { get; set; }
    /// <summary>
    /// Raised by both the header close box and the bottom close button.
    /// </summary>
    public Action? CloseRequested { get; set; }

    /// <summary>
    /// Last snapshot received. Until UpdateProgression is called, the panel shows the initial
    /// state.
    /// </summary>
    private PilotProgressionState _progression = PilotProgressionState.CreateInitial();

    private static readonly Color NavyBgColor = new(0.039f, 0.078f, 0.141f, 0.96f);
    private static readonly Color CyanBorderColor = new(0.0f, 0.941f, 1.0f, 0.9f);
    private static readonly Color CyanMutedColor = new(0.0f, 0.941f, 1.0f, 0.35f);
    private static readonly Color AmberColor = new(1.0f, 0.72f, 0.18f, 0.95f);
    private static readonly Color TextWhiteColor = new(0.95f, 0.98f, 1.0f, 0.95f);

    /// <summary>
    /// Stop makes the control consume mouse input rather than pass it through. The panel starts
    /// hidden until a caller shows it.
    /// </summary>
    public override void _Ready()
    {
        MouseFilter = MouseFilterEnum.Stop;
        Visible = false;
    }

    /// <summary>
    /// Stores the new snapshot and queues a redraw, because _Draw only runs when requested.
    /// </summary>
    public void UpdateProgression(in PilotProgressionState progression)
    {
        _progression = progression;
        QueueRedraw();
    }

    public override void _GuiInput(InputEvent @event)
    {
        if (@event is InputEventMouseButton m && m.Pressed && m.ButtonIndex == MouseButton.Left)
        {
            // Recomputes the centered panel origin exactly as _Draw does. For example, a 1280x720
            // viewport gives panelPos (400, 100), so a click at (620, 360) becomes panel-local
            // (220, 260).
            var viewportSize = GetViewportRect().Size;
            var panelSize = new Vector2(480.0f, 520.0f);
            var panelPos = (viewportSize - panelSize) * 0.5f;
            var clickPos = m.Position - panelPos;

            // 1. Close button
            var closeBtnRect = new Rect2(panelSize.X - 35.0f, 10.0f, 25.0f, 25.0f);
            // The checks run in a fixed order, and the first hit invokes its callback, accepts the
            // event so it stops propagating, and returns. At most one request fires per click.
            if (closeBtnRect.HasPoint(clickPos))
            {
                CloseRequested?.Invoke();
                AcceptEvent();
                return;
            }

            // 2. Stat allocate buttons
            var attributes = new[]
            {
                PilotAttributeKind.Attack,
                PilotAttributeKind.Defense,
                PilotAttributeKind.Evasion,
                PilotAttributeKind.Fuel,
                PilotAttributeKind.Spirit,
                PilotAttributeKind.Agility
            };

            // Same condition _Draw uses to show the plus buttons, so hidden buttons cannot be
            // clicked.
            if (_progression.Attributes.UnallocatedPoints > 0)
            {
                // Rows start at 160 and step 32 in the same order as _Draw. For Evasion, the third
                // entry, currentY is 224, so its button covers x 200–224 and y 210–230. Reordering
                // either attribute list desynchronizes labels and clicks.
                float currentY = 160.0f;
                foreach (var attr in attributes)
                {
                    var plusRect = new Rect2(200.0f, currentY - 14.0f, 24.0f, 20.0f);
                    if (plusRect.HasPoint(clickPos))
                    {
                        AllocatePointRequested?.Invoke(attr);
                        AcceptEvent();
                        return;
                    }
                    currentY += 32.0f;
                }
            }

            // 3. Reset button
            var resetRect = new Rect2(24.0f, 470.0f, 130.0f, 32.0f);
            // Reset and test buttons share the bottom row at y 470–502 and sit side by side
            // without overlapping.
            if (resetRect.HasPoint(clickPos))
            {
                ResetAllocationsRequested?.Invoke();
                AcceptEvent();
                return;
            }

            // 4. +500 EXP Test button
            var expRect = new Rect2(170.0f, 470.0f, 140.0f, 32.0f);
            if (expRect.HasPoint(clickPos))
            {
                AddExperienceRequested?.Invoke(500);
                AcceptEvent();
                return;
            }

            // 5. Close button
            var closeBotRect = new Rect2(330.0f, 470.0f, 120.0f, 32.0f);
            if (closeBotRect.HasPoint(clickPos))
            {
                CloseRequested?.Invoke();
                AcceptEvent();
                return;
            }
        }
    }

    public override void _Draw()
    {
        // Skips painting while hidden, so a redraw queued by UpdateProgression on a hidden panel
        // draws nothing.
        if (!Visible)
            return;

        var viewportSize = GetViewportRect().Size;
        var panelSize = new Vector2(480.0f, 520.0f);
        var panelPos = (viewportSize - panelSize) * 0.5f;

        var font = ThemeDB.FallbackFont;

        // 1. Panel Backdrop & Border
        DrawRect(new Rect2(panelPos, panelSize), NavyBgColor);
        // Drawn as a 2 px outline, with filled set to false, over the same rectangle as the opaque
        // backdrop.
        DrawRect(new Rect2(panelPos, panelSize), CyanBorderColor, false, 2.0f);

        // 2. Header
        DrawString(
            font,
            panelPos + new Vector2(24.0f, 32.0f),
            "PILOT DOSSIER // NORTHWIND AEROSPACE",
            HorizontalAlignment.Left,
            -1.0f,
            14,
            CyanBorderColor);

        DrawLine(
            panelPos + new Vector2(24.0f, 42.0f),
            panelPos + new Vector2(panelSize.X - 24.0f, 42.0f),
            CyanMutedColor,
            1.0f);

        // Close Button
        DrawString(
            font,
            panelPos + new Vector2(panelSize.X - 30.0f, 28.0f),
            "[X]",
            HorizontalAlignment.Left,
            -1.0f,
            12,
            AmberColor);

        // 3. Experience & Rank
        string rankTitle = GetRankTitle(_progression.Level);
        // Level comes straight from the snapshot. GetRankTitle maps it to a title through fixed
        // bands.
        DrawString(
            font,
            panelPos + new Vector2(24.0f, 68.0f),
            $"RANK: LEVEL {_progression.Level} — {rankTitle}",
            HorizontalAlignment.Left,
            -1.0f,
            12,
            TextWhiteColor);

        // EXP Bar Progress
        float expFraction = _progression.LevelProgressFraction;
        var expBarPos = panelPos + new Vector2(24.0f, 78.0f);
        var expBarSize = new Vector2(panelSize.X - 48.0f, 14.0f);
        DrawRect(new Rect2(expBarPos, expBarSize), CyanMutedColor * 0.5f);
        // Fill width scales the 432 px bar by the fraction. A fraction of 0.25 fills 108 px.
        DrawRect(new Rect2(expBarPos, new Vector2(expBarSize.X * expFraction, expBarSize.Y)), CyanBorderColor);
        DrawRect(new Rect2(expBarPos, expBarSize), CyanBorderColor, false, 1.0f);

        // EXP Text Progress
        string expText = string.Format(
            CultureInfo.InvariantCulture,
            "EXP: {0} / {1} ({2:P0})",
            _progression.CurrentLevelExperience,
            _progression.ExperienceForNextLevel,
            expFraction);

        // Drawn in the backdrop color so the text stays readable on top of the cyan fill.
        DrawString(
            font,
            panelPos + new Vector2(28.0f, 90.0f),
            expText,
            HorizontalAlignment.Left,
            -1.0f,
            10,
            NavyBgColor);

        // 4. Pilot Attributes
        string unallocatedText = $"STAT POINTS AVAILABLE: {_progression.Attributes.UnallocatedPoints}";
        // Amber highlights that points can be spent. The muted cyan shows when none remain.
        Color unallocatedColor = _progression.Attributes.UnallocatedPoints > 0 ? AmberColor : CyanMutedColor;
        DrawString(
            font,
            panelPos + new Vector2(24.0f, 125.0f),
            unallocatedText,
            HorizontalAlignment.Left,
            -1.0f,
            12,
            unallocatedColor);

        var attributes = new[]
        {
            PilotAttributeKind.Attack,
            PilotAttributeKind.Defense,
            PilotAttributeKind.Evasion,
            PilotAttributeKind.Fuel,
            PilotAttributeKind.Spirit,
            PilotAttributeKind.Agility
        };

        for (int i = 0; i < attributes.Length; i++)
        {
            var attr = attributes[i];
            // Same row formula as the hit-test, so each label, its plus button and its click
            // rectangle share a row.
            float currentY = 160.0f + (i * 32.0f);
            int rating = _progression.Attributes.GetRating(attr);

            // Attribute Name & Rating
            string attrName = attr.ToString().ToUpperInvariant();
            string label = $"{attrName}: {rating}";

            DrawString(
                font,
                panelPos + new Vector2(24.0f, currentY),
                label,
                HorizontalAlignment.Left,
                -1.0f,
                12,
                TextWhiteColor);

            // Plus Button
            if (_progression.Attributes.UnallocatedPoints > 0)
            {
                // Button rectangle sits 14 px above the text baseline so the box encloses the "+"
                // glyph drawn at currentY.
                var btnRect = new Rect2(panelPos + new Vector2(200.0f, currentY - 14.0f), new Vector2(24.0f, 20.0f));
                DrawRect(btnRect, AmberColor * 0.3f);
                DrawRect(btnRect, AmberColor, false, 1.0f);
                DrawString(
                    font,
                    panelPos + new Vector2(207.0f, currentY),
                    "+",
                    HorizontalAlignment.Left,
                    -1.0f,
                    12,
                    AmberColor);
            }
        }

        // 5. Physics & Combat Derived Bonus Stats Panel
        DrawDerivedStats(panelPos, font);

        // 6. Dev Action Buttons
        // Reset Button
        DrawActionButton(panelPos + new Vector2(24.0f, 470.0f), new Vector2(130.0f, 32.0f), "[RESET STATS]", font, CyanBorderColor);

        // +500 EXP Test Button
        DrawActionButton(panelPos + new Vector2(170.0f, 470.0f), new Vector2(140.0f, 32.0f), "[+500 EXP (TEST)]", font, AmberColor);

        // Close Button
        DrawActionButton(panelPos + new Vector2(330.0f, 470.0f), new Vector2(120.0f, 32.0f), "[CLOSE]", font, CyanBorderColor);
    }

    /// <summary>
    /// Right-hand column of derived values, placed at x 250, clear of the plus buttons that end at
    /// x 224. Each line passes the current attribute rating, plus a fixed base value where the
    /// resolver takes one, to PilotAttributeEffectResolver. Nothing is cached, so values are
    /// recomputed on every redraw.
    /// </summary>
    private void DrawDerivedStats(Vector2 panelPos, Font font)
    {
        float statColX = 250.0f;

        DrawString(
            font,
            panelPos + new Vector2(statColX, 155.0f),
            "COMBAT BONUSES:",
            HorizontalAlignment.Left,
            -1.0f,
            11,
            CyanBorderColor);

        // Attack Derived
        DrawString(
            font,
            panelPos + new Vector2(statColX, 185.0f),
            $"DMG MULT: +{PilotAttributeEffectResolver.ComputeDamageMultiplier(_progression.Attributes.Attack) - 1.0f:P1}",
            HorizontalAlignment.Left,
            -1.0f,
            11,
            TextWhiteColor);

        // Pierce bonus is rounded to a whole number by F0.
        DrawString(
            font,
            panelPos + new Vector2(statColX, 215.0f),
            $"PIERCE: +{PilotAttributeEffectResolver.ComputePierceBonus(_progression.Attributes.Attack):F0}",
            HorizontalAlignment.Left,
            -1.0f,
            11,
            TextWhiteColor);

        // Defense & Evasion Derived
        DrawString(
            font,
            panelPos + new Vector2(statColX, 245.0f),
            $"DEFENSE: {PilotAttributeEffectResolver.ComputeDefenseRating(100.0f, _progression.Attributes.Defense):F0}",
            HorizontalAlignment.Left,
            -1.0f,
            11,
            TextWhiteColor);

        // Unlike the EXP text, these interpolated strings format with the current culture.
        DrawString(
            font,
            panelPos + new Vector2(statColX, 275.0f),
            $"EVASION: {PilotAttributeEffectResolver.ComputeEvasionRating(80.0f, _progression.Attributes.Evasion):F0}",
            HorizontalAlignment.Left,
            -1.0f,
            11,
            TextWhiteColor);

        // Fuel & Spirit Derived
        DrawString(
            font,
            panelPos + new Vector2(statColX, 305.0f),
            $"ENERGY: {PilotAttributeEffectResolver.ComputeMaxSpecificEnergy(100.0f, _progression.Attributes.Fuel):F0} SP",
            HorizontalAlignment.Left,
            -1.0f,
            11,
            TextWhiteColor);

        DrawString(
            font,
            panelPos + new Vector2(statColX, 335.0f),
            $"SHIELD: {PilotAttributeEffectResolver.ComputeMaxShieldPoints(500.0f, _progression.Attributes.Spirit):F0} SP",
            HorizontalAlignment.Left,
            -1.0f,
            11,
            TextWhiteColor);

        // Agility Derived
        DrawString(
            font,
            panelPos + new Vector2(statColX, 365.0f),
            $"CARRY: {PilotAttributeEffectResolver.ComputeMaxCarryWeightKg(1500.0f, _progression.Attributes.Agility):F0} KG",
            HorizontalAlignment.Left,
            -1.0f,
            11,
            TextWhiteColor);
    }

    /// <summary>
    /// Color multiplied by 0.15 scales all four channels, alpha included, giving a faint
    /// translucent fill under a full-strength 1 px outline. The label is offset 10 px in and 21 px
    /// down to sit inside the box.
    /// </summary>
    private void DrawActionButton(Vector2 pos, Vector2 size, string text, Font font, Color color)
    {
        var rect = new Rect2(pos, size);
        DrawRect(rect, color * 0.15f);
        DrawRect(rect, color, false, 1.0f);
        DrawString(
            font,
            pos + new Vector2(10.0f, 21.0f),
            text,
            HorizontalAlignment.Left,
            -1.0f,
            11,
            color);
    }

    /// <summary>
    /// Bands are checked top to bottom, so each level takes the first band whose upper bound it is
    /// under. Level 7 gives "Flight Officer", 39 gives "Ace Aviator", and 40 or higher falls to
    /// "Star Admiral". Zero or negative levels land in the first band.
    /// </summary>
    private static string GetRankTitle(int level)
    {
        return level switch
        {
            < 5 => "Recruit Pilot",
            < 10 => "Flight Officer",
            < 20 => "Squadron Leader",
            < 40 => "Ace Aviator",
            _ => "Star Admiral"
        };
    }
}
