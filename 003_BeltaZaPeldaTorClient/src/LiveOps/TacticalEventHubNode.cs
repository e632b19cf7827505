/*
 * A Godot overlay control that starts hidden and redraws itself from cached event state. Callers
 * push the active seasonal event, the player's farm progress and the current UTC time through
 * UpdateEventState, and ToggleVisibility shows or hides it. _Draw reads only those cached fields
 * each time it runs. It paints a dimmed full-screen backdrop, then a centred fixed-size panel with
 * the event title, a countdown, a daily token progress bar, a fixed reward list and a footer.
 */
using System;
using System.Globalization;
using BeltaZa.PeldaTor.Core.LiveOps;
using Godot;

namespace BeltaZa.PeldaTor.Client.LiveOps;

/// <summary>
/// Tactical Event Hub overlay node. Bound to hotkey [H] On-Demand.
/// Renders a cinematic neon-navy modal displaying:
/// - Current active seasonal event name and time-remaining countdown timers (days, hours, minutes).
/// - Daily token cap grinding progress bars (current / cap) with holiday token totals.
/// - Featured time-limited holiday cosmetic skins, thruster trails, and certificates catalog.
/// </summary>
public partial class TacticalEventHubNode : Control
{
    /// <summary>
    /// These are written only by UpdateEventState and read by _Draw, so until the first update the
    /// panel renders their default values.
    /// </summary>
    private SeasonalEventDefinition _activeEvent;
    private PlayerEventFarmState _farmState;
    private long _currentUtcSeconds;

    // Visual Palette (Neon Navy & Cyan Scaffold)
    private static readonly Color NavyBgColor = new(0.04f, 0.08f, 0.14f, 0.94f);
    private static readonly Color CyanPrimaryColor = new(0.0f, 0.94f, 1.0f, 1.0f);
    private static readonly Color GoldAccentColor = new(1.0f, 0.84f, 0.15f, 1.0f);
    private static readonly Color MutedTextColor = new(0.6f, 0.7f, 0.8f, 1.0f);

    public override void _Ready()
    {
        // The overlay starts hidden so it appears only after the first ToggleVisibility; FullRect
        // anchoring makes it span its parent.
        Visible = false;
        SetAnchorsPreset(Control.LayoutPreset.FullRect);
    }

    /// <summary>
    /// Caches the inputs and queues a redraw without changing visibility, so the refreshed values
    /// show the next time the hub is drawn while visible.
    /// </summary>
    public void UpdateEventState(
        in SeasonalEventDefinition activeEvent,
        in PlayerEventFarmState farmState,
        long currentUtcSeconds)
    {
        _activeEvent = activeEvent;
        _farmState = farmState;
        _currentUtcSeconds = currentUtcSeconds;
        QueueRedraw();
    }

    public void ToggleVisibility()
    {
        Visible = !Visible;
        // A redraw is requested only when becoming visible, because _Draw returns early while
        // hidden.
        if (Visible) QueueRedraw();
    }

    public override void _Draw()
    {
        if (!Visible) return;

        var viewportSize = GetViewportRect().Size;

        // Semi-transparent dark backdrop to focus tactical attention
        DrawRect(new Rect2(Vector2.Zero, viewportSize), new Color(0.0f, 0.0f, 0.0f, 0.65f));

        // Central modal panel dimensions: 640 x 420 pixels
        var panelSize = new Vector2(640.0f, 420.0f);
        // Centres the 640x420 panel; for a 1920x1080 viewport this gives (640, 330), and a
        // viewport smaller than the panel yields a negative offset.
        var panelPos = new Vector2((viewportSize.X - panelSize.X) * 0.5f, (viewportSize.Y - panelSize.Y) * 0.5f);
        var panelRect = new Rect2(panelPos, panelSize);

        DrawRect(panelRect, NavyBgColor);
        // The two-pixel cyan outline is drawn after the filled navy rectangle so it sits on top of
        // it.
        DrawRect(panelRect, CyanPrimaryColor, false, 2.0f);

        var font = ThemeDB.FallbackFont;

        // --- 1. Header & Active Event Name ---
        string eventTitle = string.IsNullOrEmpty(_activeEvent.Name) ? "NO ACTIVE SEASONAL EVENT" : _activeEvent.Name.ToUpperInvariant();

        DrawString(
            font,
            panelPos + new Vector2(24.0f, 36.0f),
            "BELTAZA LIVE-OPS // " + eventTitle,
            HorizontalAlignment.Left,
            -1,
            18,
            CyanPrimaryColor);

        // --- 2. Time Remaining Countdown ---
        long remainingSec = _activeEvent.GetRemainingSeconds(_currentUtcSeconds);
        // Splits the remaining seconds; for example 93784 becomes 1 day, 7384 % 86400 / 3600 = 2
        // hours and 184 / 60 = 3 minutes, shown as "1d 02h 03m".
        long days = remainingSec / 86400L;
        long hours = (remainingSec % 86400L) / 3600L;
        long mins = (remainingSec % 3600L) / 60L;

        string timeText = string.Create(
            CultureInfo.InvariantCulture,
            $"TIME REMAINING: {days}d {hours:D2}h {mins:D2}m");

        DrawString(
            font,
            panelPos + new Vector2(24.0f, 64.0f),
            timeText,
            HorizontalAlignment.Left,
            -1,
            14,
            GoldAccentColor);

        // --- 3. Daily Farm Progress Bar ---
        uint cap = Math.Max(1u, _activeEvent.DailyFarmCap);
        // The cap is floored at 1 to avoid division by zero, and earned is clamped to the cap so
        // progress stays within 0 to 1; for example 70 earned against a cap of 50 shows 50 / 50
        // (100%).
        uint earned = Math.Min(cap, _farmState.DailyTokensEarned);
        float progress = (float)earned / cap;

        string farmLabel = string.Create(
            CultureInfo.InvariantCulture,
            $"DAILY TOKEN FARM: {earned} / {cap} ({progress * 100.0f:F0}%) | TOTAL COLLECTED: {_farmState.TotalTokensEarned}");

        DrawString(
            font,
            panelPos + new Vector2(24.0f, 104.0f),
            farmLabel,
            HorizontalAlignment.Left,
            -1,
            13,
            Colors.White);

        // The bar is 592 px wide, which is the 640 px panel minus 24 px margins on each side. The
        // fill uses the same origin and is scaled by progress.
        var barBg = new Rect2(panelPos + new Vector2(24.0f, 114.0f), new Vector2(592.0f, 14.0f));
        var barFill = new Rect2(barBg.Position, new Vector2(barBg.Size.X * progress, 14.0f));

        DrawRect(barBg, new Color(0.1f, 0.2f, 0.3f, 1.0f));
        DrawRect(barFill, GoldAccentColor);

        // --- 4. Featured Seasonal Reward Catalog ---
        DrawString(
            font,
            panelPos + new Vector2(24.0f, 160.0f),
            "FEATURED BLUEPRINTS & HOLIDAY REWARDS",
            HorizontalAlignment.Left,
            -1,
            15,
            CyanPrimaryColor);

        // These reward lines are fixed text and do not come from the cached event definition.
        string[] rewards =
        [
            "1. Candy Cane Rotary Autocannon [Heroic Weapon Skin] - 100 Tokens + Minerals (Factory [B])",
            "2. Glacial Frost Contrail [Holiday Thruster VFX] - 250 Tokens",
            "3. St. Nick Title Certificate [Seasonal Pilot Title] - 500 Tokens",
            "4. Featured Airspace: Glacial Hollows (Access via shimmering portal at runway head)"
        ];

        // Each reward line is placed 32 px below the previous one, starting 195 px into the panel.
        for (int i = 0; i < rewards.Length; i++)
        {
            DrawString(
                font,
                panelPos + new Vector2(28.0f, 195.0f + (i * 32.0f)),
                rewards[i],
                HorizontalAlignment.Left,
                -1,
                13,
                MutedTextColor);
        }

        // --- 5. Footer Hotkeys ---
        string footerText = "[H] CLOSE EVENT HUB  |  [B] FACTORY WORKBENCH  |  [TAB] SWAP FRAME";
        // The footer sits 400 px down, near the bottom of the 420 px panel; it only displays
        // hotkey labels and binds no input.
        DrawString(
            font,
            panelPos + new Vector2(24.0f, 400.0f),
            footerText,
            HorizontalAlignment.Left,
            -1,
            12,
            CyanPrimaryColor);
    }
}
