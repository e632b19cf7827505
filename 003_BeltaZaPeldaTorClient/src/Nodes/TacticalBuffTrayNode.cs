/*
 * Draws a row of small cards in the lower-left corner of the screen, one for each active buff,
 * showing a label, the seconds left and a stack count. UpdateBuffs copies a snapshot of the
 * manager's buffs and the current tick into fixed fields, then asks for a redraw. _Draw reads only
 * that snapshot.
 */
using System;
using System.Globalization;
using Godot;
using BeltaZa.PeldaTor.Core.Buffs;

namespace BeltaZa.PeldaTor.Client.Nodes;

public partial class TacticalBuffTrayNode : Control
{
    private static readonly Color NavyBgColor = new Color(0.039f, 0.078f, 0.141f, 0.88f);
    private static readonly Color CyanBorderColor = new Color(0f, 0.941f, 1f, 0.90f);
    private static readonly Color AmberWarningColor = new Color(1f, 0.72f, 0.18f, 0.95f);
    private static readonly Color TextColor = new Color(0.9f, 0.98f, 1f, 0.95f);

    /// <summary>
    /// Fixed 16-slot buffer reused on every update so drawing allocates no list; any buffs beyond
    /// the sixteenth are not shown.
    /// </summary>
    private readonly ActiveBuff[] _cachedBuffs = new ActiveBuff[16];
    private int _buffCount = 0;
    private uint _currentTick = 0;

    public override void _Ready()
    {
        // Ignores the mouse so clicks pass through the overlay.
        MouseFilter = MouseFilterEnum.Ignore;
    }

    public void UpdateBuffs(ActiveBuffManager? buffManager, uint currentTick)
    {
        if (buffManager == null)
        {
            // A null manager empties the tray but leaves _currentTick unchanged.
            _buffCount = 0;
            QueueRedraw();
            return;
        }

        _currentTick = currentTick;
        var active = buffManager.ActiveBuffs;
        _buffCount = Math.Min(active.Length, _cachedBuffs.Length);

        for (int i = 0; i < _buffCount; i++)
        {
            _cachedBuffs[i] = active[i];
        }

        QueueRedraw();
    }

    public override void _Draw()
    {
        if (_buffCount == 0) return;

        var viewportSize = GetViewportRect().Size;
        // The row starts 24 px from the left and 250 px above the bottom edge of the viewport.
        var baseOrigin = new Vector2(24f, viewportSize.Y - 250f);
        var font = ThemeDB.FallbackFont;

        for (int i = 0; i < _buffCount; i++)
        {
            ref var buff = ref _cachedBuffs[i];
            // Each card is 82 px wide with a 90 px step, leaving an 8 px gap; the sixteenth card
            // ends at 24 + 15*90 + 82 = 1456 px.
            var pos = baseOrigin + new Vector2(i * 90f, 0f);

            var cardRect = new Rect2(pos, new Vector2(82f, 36f));
            // Overheat and EMP blind are drawn in amber; every other kind is drawn in cyan.
            var borderColor = (buff.EffectKind == BuffEffectKind.OverheatDot || buff.EffectKind == BuffEffectKind.EmpRadarBlind)
                ? AmberWarningColor
                : CyanBorderColor;

            // Draw card
            DrawRect(cardRect, NavyBgColor, filled: true);
            DrawRect(cardRect, borderColor, filled: false, width: 1.5f);

            var label = GetBuffLabel(buff.EffectKind);
            // Converts ticks to seconds at 60 per second, so 90 ticks left gives 1.5s. The
            // comparison stops the unsigned subtraction from wrapping once a buff has expired.
            var remainingSecs = buff.ExpirationTick > _currentTick ? (buff.ExpirationTick - _currentTick) * (1f / 60f) : 0f;
            // Invariant culture keeps the decimal point as '.' whatever the locale.
            var timeStr = string.Format(CultureInfo.InvariantCulture, "{0:F1}s", remainingSecs);
            if (buff.StackCount > 1)
            {
                timeStr += $" x{buff.StackCount}";
            }

            DrawString(font, pos + new Vector2(6f, 15f), label, HorizontalAlignment.Left, -1, 10, borderColor);
            DrawString(font, pos + new Vector2(6f, 29f), timeStr, HorizontalAlignment.Left, -1, 11, TextColor);
        }
    }

    private static string GetBuffLabel(BuffEffectKind kind)
    {
        // Any kind not listed falls back to the label "BUFF".
        return kind switch
        {
            BuffEffectKind.DamageMultiplier => "FRENZY",
            BuffEffectKind.PierceFlat => "PIERCE",
            BuffEffectKind.DefenseMultiplier => "DEF DOME",
            BuffEffectKind.EvasionMultiplier => "EVASION",
            BuffEffectKind.ThrustSpeedMultiplier => "CATERPILLAR",
            BuffEffectKind.AfterburnerSpeedMultiplier => "OVERDRIVE",
            BuffEffectKind.ShieldRechargeRateMultiplier => "TETHER",
            BuffEffectKind.ShieldImmunity => "IMMUNITY",
            BuffEffectKind.OverheatDot => "OVERHEAT",
            BuffEffectKind.EmpRadarBlind => "EMP BLIND",
            BuffEffectKind.ChaffMissileDeflection => "CHAFF",
            BuffEffectKind.EnergyRegenMultiplier => "ENERGY",
            _ => "BUFF"
        };
    }
}
