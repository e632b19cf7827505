/*
 * Draws an area-of-effect targeting reticle onto a Godot CanvasItem, using a screen position, a
 * pixel radius and the current selection state. Nothing is drawn unless targeting is active. The
 * state's IsObstructed flag switches the whole reticle from cyan to amber and adds a warning label
 * above the ring. The Draw* calls belong in the canvas item's draw pass.
 */
namespace BeltaZa.PeldaTor.Client.Hud;

using BeltaZa.PeldaTor.Core.Combat;
using Godot;

/// <summary>Holographic ground overlay reticle painter projected during AoE targeting.</summary>
public static class AoeTargetingReticlePainter
{
    private static readonly Color CyanTargetColor = new(0.0f, 0.941f, 1.0f, 0.85f);
    private static readonly Color CyanFillColor = new(0.0f, 0.941f, 1.0f, 0.12f);
    private static readonly Color ObstructedAmberColor = new(1.0f, 0.72f, 0.18f, 0.95f);
    private static readonly Color ObstructedFillColor = new(1.0f, 0.72f, 0.18f, 0.20f);

    /// <summary>Draws holographic AoE reticle template at target screen location.</summary>
    public static void DrawAoeTargetReticle(CanvasItem canvas, Vector2 screenTargetPos, float screenRadiusPixels, in AoeTargetSelectionState state)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        if (!state.IsTargetingActive)
        {
            return;
        }

        // Stroke and fill are picked from the same flag, so one reticle never mixes the two
        // palettes.
        Color renderColor = state.IsObstructed ? ObstructedAmberColor : CyanTargetColor;
        Color renderFill = state.IsObstructed ? ObstructedFillColor : CyanFillColor;

        // 1. Center translucent fill circle
        canvas.DrawCircle(screenTargetPos, screenRadiusPixels, renderFill);

        // 2. Outer ring edge bound
        canvas.DrawArc(
            screenTargetPos,
            screenRadiusPixels,
            0.0f,
            Mathf.Tau,
            48,
            renderColor,
            width: 2.0f,
            antialiased: true);

        // 3. Target crosshair lines (N-S-E-W)
        canvas.DrawLine(
            screenTargetPos + new Vector2(-10.0f, 0.0f),
            screenTargetPos + new Vector2(10.0f, 0.0f),
            renderColor,
            width: 1.5f,
            antialiased: false);
        // Each crosshair arm spans a fixed 20 px whatever the radius, so with a radius under 10 px
        // the cross reaches past the ring.
        canvas.DrawLine(
            screenTargetPos + new Vector2(0.0f, -10.0f),
            screenTargetPos + new Vector2(0.0f, 10.0f),
            renderColor,
            width: 1.5f,
            antialiased: false);

        // 4. Obstructed warning indicator
        if (state.IsObstructed)
        {
            // The warning label sits 12 px above the top of the ring, shifted 75 px left. For a
            // target at (500, 300) with radius 40, it is drawn at (425, 248).
            Vector2 warningPos = screenTargetPos + new Vector2(-75.0f, -screenRadiusPixels - 12.0f);
            canvas.DrawString(
                ThemeDB.FallbackFont,
                warningPos,
                "OBSTRUCTED — EARLY IMPACT",
                HorizontalAlignment.Center,
                width: -1.0f,
                fontSize: 11,
                modulate: ObstructedAmberColor);
        }
    }
}
