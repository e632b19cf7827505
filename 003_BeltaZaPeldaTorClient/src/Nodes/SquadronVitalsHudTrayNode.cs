/*
 * Keeps a private copy of wingman vitals telemetry and draws one stacked row per wingman: a header
 * with key hint, callsign and role letter, a distance readout, shield and hull bars, and a
 * formation pip. UpdateWingmen copies in new data, stores the current target id and requests a
 * redraw. An F1 to F5 key press selects the wingman at that row, stores its pilot id, raises
 * WingmanTargetSelected and consumes the event. The stored pilot id is shared by updating, input
 * and drawing, so the next UpdateWingmen call replaces any key selection with the id it is given.
 */
using System;
using System.Collections.Generic;
using Godot;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Squadrons.Telemetry;
using BeltaZa.PeldaTor.Client.Hud;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Lightweight CRT left panel listing the wingmen vitals HUD.
/// Renders callsign, role designation, distance, shield bar, hull bar and formation pip.
/// F1 to F5 select the matching wingman.
/// </summary>
public partial class SquadronVitalsHudTrayNode : Control
{
    /// <summary>
    /// Buffer reused across updates; it is reallocated only when the wingman count changes.
    /// </summary>
    private WingmanVitalsTelemetry[] _wingmen = Array.Empty<WingmanVitalsTelemetry>();
    /// <summary>
    /// Compared against each row's PilotId in _Draw to choose the highlighted row.
    /// </summary>
    private uint _selectedWingmanId = 0;

    /// <summary>Invoked when a wingman is selected with F1 to F5.</summary>
    public Action<uint>? WingmanTargetSelected { get; set; }

    private static readonly Godot.Color NavyBg = new Godot.Color(0.039f, 0.078f, 0.141f, 0.88f);
    private static readonly Godot.Color CyanBorder = new Godot.Color(0.0f, 0.941f, 1.0f, 0.85f);
    private static readonly Godot.Color AmberAccent = new Godot.Color(1.0f, 0.72f, 0.18f, 0.95f);
    private static readonly Godot.Color EmeraldHull = new Godot.Color(0.0f, 0.9f, 0.46f, 0.95f);
    private static readonly Godot.Color CrimsonLow = new Godot.Color(1.0f, 0.09f, 0.27f, 0.95f);
    private static readonly Godot.Color WhiteText = new Godot.Color(0.95f, 0.98f, 1.0f, 0.95f);
    private static readonly Godot.Color DimText = new Godot.Color(0.55f, 0.65f, 0.75f, 0.75f);

    public override void _Ready()
    {
        // Ignore lets mouse events pass through to controls beneath the panel.
        MouseFilter = MouseFilterEnum.Ignore;
        Position = new Vector2(24f, 140f);
        Size = new Vector2(230f, 320f);
    }

    public void UpdateWingmen(ReadOnlySpan<WingmanVitalsTelemetry> wingmen, uint currentTargetId = 0)
    {
        // A same-length update copies in place with no allocation; an empty span leaves a
        // zero-length array, and _Draw then draws nothing.
        if (_wingmen.Length != wingmen.Length)
        {
            _wingmen = new WingmanVitalsTelemetry[wingmen.Length];
        }

        wingmen.CopyTo(_wingmen);
        _selectedWingmanId = currentTargetId;
        QueueRedraw();
    }

    public override void _UnhandledInput(InputEvent @event)
    {
        // Echo events are skipped so holding a key does not fire the selection again.
        if (@event is InputEventKey eventKey && eventKey.Pressed && !eventKey.Echo)
        {
            int index = eventKey.Keycode switch
            {
                Key.F1 => 0,
                Key.F2 => 1,
                Key.F3 => 2,
                Key.F4 => 3,
                Key.F5 => 4,
                _ => -1
            };

            // Keys past the wingman count fall through unhandled. For example, with three wingmen
            // F4 maps to index 3, fails this check and stays visible to other nodes.
            if (index >= 0 && index < _wingmen.Length)
            {
                _selectedWingmanId = _wingmen[index].PilotId;
                WingmanTargetSelected?.Invoke(_selectedWingmanId);
                QueueRedraw();
                // Consumes the key so no later unhandled-input handler also reacts to it.
                GetViewport().SetInputAsHandled();
            }
        }
    }

    public override void _Draw()
    {
        if (_wingmen.Length == 0) return;

        Font font = ThemeDB.FallbackFont;
        float rowH = 54f;
        float gap = 6f;

        for (int i = 0; i < _wingmen.Length; i++)
        {
            ref readonly var w = ref _wingmen[i];
            // Rows step by 60 px, so the fifth row starts at 240 and ends at 294, inside the 320
            // px height set in _Ready.
            float yOffset = i * (rowH + gap);
            Rect2 rowBg = new Rect2(0f, yOffset, Size.X, rowH);

            bool isSelected = w.PilotId == _selectedWingmanId;

            // Draw row frame
            DrawRect(rowBg, NavyBg);
            // The second pass draws an unfilled outline: 2 px amber for the selected row,
            // otherwise 1 px dimmed cyan.
            DrawRect(rowBg, isSelected ? AmberAccent : CyanBorder * 0.45f, false, isSelected ? 2f : 1f);

            // Draw role letter
            string roleStr = w.Role switch
            {
                FrameRole.Interceptor => "I",
                _ => "U"
            };

            // The F-number comes from the row index, matching the key that selects this row.
            string header = $"[F{i + 1}] {w.Callsign} [{roleStr}]";
            HudReadabilityRenderer.DrawHighContrastText(this, font, new Vector2(rowBg.Position.X + 8f, rowBg.Position.Y + 16f), header, isSelected ? AmberAccent : WhiteText, 10, false);

            // Distance
            string distStr = $"{w.DistanceMeters:F0}m";
            // The distance text is anchored 44 px in from the right edge of the row.
            HudReadabilityRenderer.DrawHighContrastText(this, font, new Vector2(rowBg.Position.X + rowBg.Size.X - 44f, rowBg.Position.Y + 16f), distStr, DimText, 9, false);

            // Shield bar
            DrawVitalsBar(new Vector2(rowBg.Position.X + 8f, rowBg.Position.Y + 24f), rowBg.Size.X - 16f, 6f, w.ShieldRatio, CyanBorder);

            // Hull bar
            Color hullColor = w.HullRatio > 0.35f ? EmeraldHull : CrimsonLow;
            // A hull ratio of exactly 0.35 or lower draws crimson; only values above 0.35 draw
            // green.
            DrawVitalsBar(new Vector2(rowBg.Position.X + 8f, rowBg.Position.Y + 34f), rowBg.Size.X - 16f, 6f, w.HullRatio, hullColor);

            // Formation status pip
            if (w.IsInFormation)
            {
                DrawCircle(new Vector2(rowBg.Position.X + rowBg.Size.X - 10f, rowBg.Position.Y + 44f), 3f, EmeraldHull);
            }
        }
    }

    private void DrawVitalsBar(Vector2 pos, float width, float height, float ratio, Color barColor)
    {
        Rect2 bgRect = new Rect2(pos, new Vector2(width, height));
        DrawRect(bgRect, new Color(0.01f, 0.03f, 0.06f, 0.8f));

        // Clamping keeps out-of-range ratios from overrunning the bar or going negative. At the
        // default 230 px width the bar is 214 px, so a ratio of 0.5 fills 107 px.
        float checkWidth = Math.Clamp(ratio, 0f, 1f) * width;
        if (checkWidth > 0f)
        {
            Rect2 fillRect = new Rect2(pos, new Vector2(checkWidth, height));
            DrawRect(fillRect, barColor);
        }
    }
}
