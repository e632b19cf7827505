/*
 * Draws a corner-bracket reticle around a boss subsystem on the HUD, with the subsystem's name
 * above it and a health bar below. UpdateSubsystemLock copies the part's name, health ratio and
 * destroyed state into fields and queues a redraw. _Draw then paints only from those fields, so
 * the control always shows the state from the last update, and a destroyed part hides it.
 */
using Godot;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Client.Hud;

namespace BeltaZa.PeldaTor.Client.Combat;

public partial class SubsystemReticleBracketNode : Control
{
    private static readonly Godot.Color CyanTarget = new(0.0f, 0.941f, 1.0f, 0.9f);
    private static readonly Godot.Color AmberLock = new(1.0f, 0.72f, 0.18f, 0.95f);
    private static readonly Godot.Color EmeraldHealth = new(0.0f, 0.9f, 0.46f, 0.95f);
    private static readonly Godot.Color CrimsonDanger = new(1.0f, 0.09f, 0.27f, 0.95f);

    private Godot.Vector2 _screenCenter;
    private float _bracketSize = 48.0f;
    private string _subsystemName = string.Empty;
    private float _healthRatio = 1.0f;
    private bool _isTargetActive;

    public override void _Ready()
    {
        // Ignoring the mouse lets clicks pass through the reticle to the controls beneath it.
        MouseFilter = MouseFilterEnum.Ignore;
        Visible = false;
    }

    /// <summary>
    /// Updates the HUD presentation of the locked subsystem reticle.
    /// </summary>
    public void UpdateSubsystemLock(Vector2 screenPosition, in BossSubSystemPart part, bool isLocked)
    {
        _screenCenter = screenPosition;
        _subsystemName = part.SubSystemType.ToString();
        _healthRatio = part.HealthRatio;
        // Destroyed parts hide the reticle; QueueRedraw is needed because Godot calls _Draw again
        // only when asked to repaint.
        _isTargetActive = !part.IsDestroyed;
        
        Visible = _isTargetActive;
        QueueRedraw();
    }

    public override void _Draw()
    {
        if (!Visible || !_isTargetActive)
        {
            return;
        }

        var defaultFont = ThemeDB.FallbackFont;
        // With the default 48 px size the bracket reaches 24 px each way from the center, and each
        // corner is two 10 px strokes running inward along the edges.
        float halfSize = _bracketSize * 0.5f;
        float cornerLen = 10.0f;
        
        // The bracket turns crimson below 30% health while the bar below uses 35%, so a ratio of
        // 0.32 shows a cyan bracket over a crimson bar.
        Godot.Color active = _healthRatio < 0.3f ? CrimsonDanger : CyanTarget;

        // Corner 1: Top Left
        DrawLine(_screenCenter + new Vector2(-halfSize, -halfSize), _screenCenter + new Vector2(-halfSize + cornerLen, -halfSize), active, 1.5f);
        DrawLine(_screenCenter + new Vector2(-halfSize, -halfSize), _screenCenter + new Vector2(-halfSize, -halfSize + cornerLen), active, 1.5f);

        // Corner 2: Top Right
        DrawLine(_screenCenter + new Vector2(halfSize, -halfSize), _screenCenter + new Vector2(halfSize - cornerLen, -halfSize), active, 1.5f);
        DrawLine(_screenCenter + new Vector2(halfSize, -halfSize), _screenCenter + new Vector2(halfSize, -halfSize + cornerLen), active, 1.5f);

        // Corner 3: Bottom Left
        DrawLine(_screenCenter + new Vector2(-halfSize, halfSize), _screenCenter + new Vector2(-halfSize + cornerLen, halfSize), active, 1.5f);
        DrawLine(_screenCenter + new Vector2(-halfSize, halfSize), _screenCenter + new Vector2(-halfSize, halfSize - cornerLen), active, 1.5f);

        // Corner 4: Bottom Right
        DrawLine(_screenCenter + new Vector2(halfSize, halfSize), _screenCenter + new Vector2(halfSize - cornerLen, halfSize), active, 1.5f);
        DrawLine(_screenCenter + new Vector2(halfSize, halfSize), _screenCenter + new Vector2(halfSize, halfSize - cornerLen), active, 1.5f);

        // Draw subsystem label above reticle
        HudReadabilityRenderer.DrawHighContrastText(this, defaultFont, _screenCenter + new Vector2(-halfSize, -halfSize - 8.0f), _subsystemName, AmberLock, fontSize: 10);

        // Draw health sub-bar beneath reticle
        Vector2 barPos = _screenCenter + new Vector2(-halfSize, halfSize + 8.0f);
        // The dark track spans the full bracket width so the fill shows how much health is left; a
        // ratio of 0.5 fills 24 of the 48 px.
        DrawRect(new Rect2(barPos, new Vector2(_bracketSize, 4.0f)), new Godot.Color(0.01f, 0.03f, 0.06f, 0.85f), filled: true);
        // A ratio of zero or below draws no fill, leaving only the dark track.
        if (_healthRatio > 0.0f)
        {
            Godot.Color healthColor = _healthRatio > 0.35f ? EmeraldHealth : CrimsonDanger;
            DrawRect(new Rect2(barPos, new Vector2(_bracketSize * _healthRatio, 4.0f)), healthColor, filled: true);
        }
    }
}
