/*
 * Drawing helpers that keep HUD text readable over busy scenes. DrawHighContrastText paints its
 * layers in order: an optional glass plate, a black shadow offset 1 px, four navy copies offset
 * 1.5 px that form an outline, then the text in its own colour. Because each call paints over the
 * previous one, reordering the calls changes which layer shows. DrawGlassBackingPlate is the
 * shared plate routine. DrawContactWithAccessibilityShape turns a disposition into a glyph and
 * sends it through the same text path without a plate.
 */
namespace BeltaZa.PeldaTor.Client.Hud;

using System;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Config;
using Godot;

/// <summary>Hardened high-contrast HUD legibility renderer enforcing drop shadow, navy outline, and glass background planes.</summary>
public static class HudReadabilityRenderer
{
    private static readonly Color OutlineNavyColor = new(0.020f, 0.040f, 0.080f, 0.92f);
    private static readonly Color DropShadowColor = new(0.0f, 0.0f, 0.0f, 0.60f);
    private static readonly Color DarkGlassColor = new(0.031f, 0.063f, 0.118f, 0.75f);
    private static readonly Color GlassBorderColor = new(0.0f, 0.941f, 1.0f, 0.25f);

    /// <summary>Draws text with stenciled drop shadow, navy outline, and optional glass plate.</summary>
    public static void DrawHighContrastText(
        CanvasItem canvas,
        Font font,
        Vector2 position,
        string text,
        Color textColor,
        int fontSize = 12,
        bool withBackingPlate = false)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        ArgumentNullException.ThrowIfNull(font);
        // Null or empty text returns before anything is drawn, plate included.
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        if (withBackingPlate)
        {
            // The text is measured at the same font size so the plate fits the rendered string.
            Vector2 textSize = font.GetStringSize(
                text,
                HorizontalAlignment.Left,
                width: -1.0f,
                fontSize,
                justificationFlags: TextServer.JustificationFlag.Kashida | TextServer.JustificationFlag.WordBound,
                direction: TextServer.Direction.Auto,
                orientation: TextServer.Orientation.Horizontal);

            // The position is treated as the left end of the text baseline, so the plate extends
            // upward from it. Text measuring 60×16 at (100, 200) gives a plate of (96, 182, 68,
            // 22), whose bottom edge is 4 px below the baseline.
            var plateRect = new Rect2(
                position.X - 4.0f,
                position.Y - textSize.Y - 2.0f,
                textSize.X + 8.0f,
                textSize.Y + 6.0f);
            // The plate goes first so that every text layer lands on top of it.
            DrawGlassBackingPlate(canvas, plateRect);
        }

        // Offset 1px shadow backdrop (Bottom-Right)
        canvas.DrawString(
            font,
            position + new Vector2(1.0f, 1.0f),
            text,
            HorizontalAlignment.Left,
            width: -1.0f,
            fontSize,
            modulate: DropShadowColor);

        // Dark Navy Outline Stroke
        canvas.DrawString(font, position + new Vector2(-1.5f, 0.0f), text, HorizontalAlignment.Left, width: -1.0f, fontSize, modulate: OutlineNavyColor);
        // Copies shifted left, right, up and down form the outline. Diagonal offsets are not
        // drawn.
        canvas.DrawString(font, position + new Vector2(1.5f, 0.0f), text, HorizontalAlignment.Left, width: -1.0f, fontSize, modulate: OutlineNavyColor);
        canvas.DrawString(font, position + new Vector2(0.0f, -1.5f), text, HorizontalAlignment.Left, width: -1.0f, fontSize, modulate: OutlineNavyColor);
        canvas.DrawString(font, position + new Vector2(0.0f, 1.5f), text, HorizontalAlignment.Left, width: -1.0f, fontSize, modulate: OutlineNavyColor);

        // Solid main payload text
        canvas.DrawString(
            font,
            position,
            text,
            HorizontalAlignment.Left,
            width: -1.0f,
            fontSize,
            modulate: textColor);
    }

    /// <summary>Draws dark glass backing plate inside the provided bounding rect with cyan boundary border.</summary>
    public static void DrawGlassBackingPlate(CanvasItem canvas, Rect2 rect)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        // The fill is drawn before the border so the cyan edge stays visible.
        canvas.DrawRect(rect, DarkGlassColor, filled: true);
        canvas.DrawRect(rect, GlassBorderColor, filled: false, width: 1.0f);
    }

    /// <summary>Projects contact color and geometric shape char with high contrast plate rendering.</summary>
    public static void DrawContactWithAccessibilityShape(
        CanvasItem canvas,
        Font font,
        Vector2 screenPosition,
        EntityDisposition disposition,
        Color contactColor,
        int fontSize = 14)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        // The glyph comes from the disposition, so contacts differ by shape as well as colour.
        char shapeChar = TacticalAccessibilitySettings.GetGeometricReticleShape(disposition);
        string geometricReticleText = shapeChar.ToString();

        // The glyph is shifted 6 px left and 6 px down from the contact point. An empty glyph
        // string draws nothing, and a null font throws inside DrawHighContrastText.
        DrawHighContrastText(
            canvas,
            font,
            screenPosition + new Vector2(-6.0f, 6.0f),
            geometricReticleText,
            contactColor,
            fontSize,
            withBackingPlate: false);
    }
}
