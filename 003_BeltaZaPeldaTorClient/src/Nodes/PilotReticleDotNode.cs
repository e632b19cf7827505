/*
 * Draws a full-screen crosshair that lets mouse input pass through, centered in the control. The
 * caller sets the aimed state through SetTargetAimed. That method requests a redraw only when the
 * state changes, so it can be called every frame. _Draw then reads the flag and paints either a
 * small cyan dot or a larger amber dot with four bracket ticks and an outer ring.
 */
namespace BeltaZa.PeldaTor.Client.Nodes;

using Godot;

/// <summary>
/// Tactical crosshair reticle that visually confirms crosshair-based NPC targeting.
/// Draws a minimalist cyan dot in neutral state and expands to a brackets/halo
/// amber crosshair when an NPC is aimed at.
/// </summary>
public partial class PilotReticleDotNode : Control
{
    private static readonly Color NeutralDotColor = new(0.0f, 0.941f, 1.0f, 0.65f);
    private static readonly Color NeutralHaloColor = new(0.0f, 0.941f, 1.0f, 0.18f);
    private static readonly Color HighlightDotColor = new(1.0f, 0.72f, 0.18f, 0.95f);
    private static readonly Color HighlightBracketColor = new(1.0f, 0.72f, 0.18f, 0.85f);
    private static readonly Color HighlightHaloColor = new(1.0f, 0.72f, 0.18f, 0.25f);

    private bool _isTargetAimed;

    public bool IsTargetAimed => _isTargetAimed;

    public override void _Ready()
    {
        // Mouse events pass through to the controls beneath, because the reticle covers the whole
        // screen.
        MouseFilter = MouseFilterEnum.Ignore;
        // FullRect stretches the control to its parent, so Size * 0.5 in _Draw lands on the screen
        // center.
        SetAnchorsPreset(Control.LayoutPreset.FullRect);
    }

    public void SetTargetAimed(bool aimed)
    {
        // Returning on an unchanged value keeps per-frame calls from queueing a redraw every
        // frame.
        if (_isTargetAimed == aimed)
        {
            return;
        }

        _isTargetAimed = aimed;
        QueueRedraw();
    }

    public override void _Draw()
    {
        var center = Size * 0.5f;

        if (_isTargetAimed)
        {
            DrawHighlightedReticle(center);
        }
        else
        {
            DrawNeutralReticle(center);
        }
    }

    private void DrawNeutralReticle(Vector2 center)
    {
        // Subtle neutral halo and dot
        DrawCircle(center, 4.5f, NeutralHaloColor);
        DrawCircle(center, 2.5f, NeutralDotColor);
        DrawCircle(center, 1.0f, new Color(1.0f, 1.0f, 1.0f, 0.9f));
    }

    private void DrawHighlightedReticle(Vector2 center)
    {
        // Amber glowing halo circle
        DrawCircle(center, 6.0f, HighlightHaloColor);
        DrawCircle(center, 3.5f, HighlightDotColor);
        DrawCircle(center, 1.5f, new Color(1.0f, 1.0f, 1.0f, 1.0f));

        // Tactical brackets
        DrawLine(center + new Vector2(0, -9.0f), center + new Vector2(0, -14.0f), HighlightBracketColor, 1.5f);
        DrawLine(center + new Vector2(0, 9.0f), center + new Vector2(0, 14.0f), HighlightBracketColor, 1.5f);
        DrawLine(center + new Vector2(-9.0f, 0), center + new Vector2(-14.0f, 0), HighlightBracketColor, 1.5f);
        DrawLine(center + new Vector2(9.0f, 0), center + new Vector2(14.0f, 0), HighlightBracketColor, 1.5f);

        // Outer ring
        DrawArc(center, 11.0f, 0, Mathf.Tau, 24, new Color(1.0f, 0.72f, 0.18f, 0.4f), 1.0f);
    }
}
