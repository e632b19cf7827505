/*
 * A Godot control that draws a three-slot upgrade panel (gear, card, stabilizer) entirely in _Draw
 * and drives it from the keyboard. Open loads a piece of gear and a failure count and clears the
 * other two slots. Space or Enter raises EnhanceRequested with the gear and the stabilizer flag,
 * but the panel never resolves the upgrade itself. The result comes back through ReportOutcome,
 * which updates the banner, the shown upgrade level and the failure count that feeds the pity
 * readout. Each state change queues a redraw, so drawing always reflects the current fields.
 */
using System;
using Godot;
using BeltaZa.PeldaTor.Core.Items;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Tactical Enhancement Workbench — 3-Slot Fusion Matrix UI.
/// Visualizes Slot 1 (Target Gear), Slot 2 (Enchant Card), and Slot 3 (Mineral Stabilizer).
/// </summary>
public partial class TacticalEnhancementWorkbenchNode : Control
{
    private static readonly Color NavyBg = new(0.039f, 0.078f, 0.141f, 0.96f);
    private static readonly Color CyanBorder = new(0f, 0.941f, 1f, 0.9f);
    private static readonly Color CyanMuted = new(0f, 0.941f, 1f, 0.35f);
    private static readonly Color AmberAccent = new(1f, 0.72f, 0.18f, 0.95f);
    private static readonly Color EmeraldSuccess = new(0f, 0.90f, 0.46f, 0.95f);
    private static readonly Color CrimsonLoss = new(1f, 0.09f, 0.27f, 0.95f);
    private static readonly Color TextWhite = new(0.95f, 0.98f, 1f, 0.95f);

    /// <summary>
    /// These fields are nullable value types read through HasValue and Value, so null means an
    /// empty slot.
    /// </summary>
    private EquipmentItem? _targetEquipment = null;
    private EnchantCardDefinition? _enchantCard = null;
    private bool _hasMineralStabilizer = false;
    private string _resultBanner = string.Empty;
    private Color _resultColor = CyanBorder;
    /// <summary>
    /// Counts failed attempts since the last success and adds 5% per failure to the displayed
    /// chance.
    /// </summary>
    private int _consecutiveFailures = 0;

    /// <summary>
    /// Receives the gear and the stabilizer flag; the slot 2 card is not passed to this callback.
    /// </summary>
    public Action<EquipmentItem, bool>? EnhanceRequested { get; set; }
    public Action? CloseRequested { get; set; }

    public EquipmentItem? TargetEquipment => _targetEquipment;
    public EnchantCardDefinition? EnchantCard => _enchantCard;
    public bool HasMineralStabilizer => _hasMineralStabilizer;

    public override void _Ready()
    {
        // Stop makes the control consume mouse events so clicks do not reach controls beneath the
        // panel, which stays hidden until Open.
        MouseFilter = MouseFilterEnum.Stop;
        Visible = false;
    }

    /// <summary>
    /// Clears the card and stabilizer so choices from an earlier session do not carry over to new
    /// gear.
    /// </summary>
    public void Open(EquipmentItem equipment, int consecutiveFailures = 0)
    {
        _targetEquipment = equipment;
        _consecutiveFailures = consecutiveFailures;
        _enchantCard = null;
        _hasMineralStabilizer = false;
        _resultBanner = "READY FOR FUSION: Select stabilizer and cards, then execute.";
        _resultColor = CyanBorder;
        Visible = true;
        QueueRedraw();
    }

    public void SetEnchantCard(EnchantCardDefinition? card)
    {
        _enchantCard = card;
        QueueRedraw();
    }

    public void ToggleStabilizer(bool enabled)
    {
        _hasMineralStabilizer = enabled;
        QueueRedraw();
    }

    /// <summary>
    /// Any outcome other than Success counts as a failure and increments the pity counter.
    /// </summary>
    public void ReportOutcome(UpgradeAttemptResult outcome)
    {
        if (outcome.Outcome == UpgradeOutcomeKind.Success)
        {
            _resultBanner = $"UPGRADE SUCCESS! Reinforcement level increased to +{outcome.ResultingUpgradeLevel}.";
            _resultColor = EmeraldSuccess;
            if (_targetEquipment.HasValue)
            {
                // Replaces the local copy with the new level so slot 1 and the chance readout show
                // the upgraded state.
                _targetEquipment = _targetEquipment.Value.WithUpgradeLevel(outcome.ResultingUpgradeLevel);
            }
            _consecutiveFailures = 0;
        }
        else
        {
            _resultBanner = $"UPGRADE FAILED ({outcome.Outcome}): Durability decreased. Zero item loss.";
            _resultColor = CrimsonLoss;
            _consecutiveFailures++;
        }

        QueueRedraw();
    }

    public override void _UnhandledInput(InputEvent @event)
    {
        // Hidden panels, non-key events, key releases and auto-repeat echoes are ignored, so
        // holding Space sends one request per press.
        if (!Visible || @event is not InputEventKey e || !e.Pressed || e.Echo)
        {
            return;
        }

        switch (e.Keycode)
        {
            case Key.Space:
            case Key.Enter:
                ExecuteEnhance();
                // Marking the event handled stops other nodes from also reacting to the same key.
                GetViewport().SetInputAsHandled();
                break;
            case Key.Key1:
                ToggleStabilizer(!_hasMineralStabilizer);
                GetViewport().SetInputAsHandled();
                break;
            case Key.Escape:
                // The callback runs before hiding, and the slot state is left as is until the next
                // Open resets it.
                CloseRequested?.Invoke();
                Visible = false;
                GetViewport().SetInputAsHandled();
                break;
        }
    }

    private void ExecuteEnhance()
    {
        // Without gear in slot 1, the key press does nothing.
        if (_targetEquipment.HasValue)
        {
            EnhanceRequested?.Invoke(_targetEquipment.Value, _hasMineralStabilizer);
        }
    }

    public override void _Draw()
    {
        if (!Visible) return;

        // The panel is inset 50 px on each side and 40 px top and bottom; a 1000x600 control gives
        // a panel at (50,40) sized 900x520.
        var bounds = new Rect2(50f, 40f, Size.X - 100f, Size.Y - 80f);
        DrawRect(bounds, NavyBg, filled: true);
        DrawRect(bounds, CyanBorder, filled: false, width: 2f);

        DrawHeader(bounds);
        DrawThreeSlotMatrix(bounds);
        DrawTelemetryReadout(bounds);
        DrawBannerAndFooter(bounds);
    }

    private void DrawHeader(Rect2 bounds)
    {
        var font = ThemeDB.FallbackFont;
        DrawString(font, new Vector2(bounds.Position.X + 24f, bounds.Position.Y + 36f),
            "TACTICAL ENHANCEMENT WORKBENCH — 3-SLOT FUSION MATRIX",
            HorizontalAlignment.Left, -1f, 18, CyanBorder);

        DrawString(font, new Vector2(bounds.Position.X + 24f, bounds.Position.Y + 58f),
            "DIRECTORATE SPEC 74 // ASYMPTOTIC REINFORCEMENT & ZERO GEAR DESTRUCTION GUARANTEE",
            HorizontalAlignment.Left, -1f, 11, CyanMuted);
    }

    private void DrawThreeSlotMatrix(Rect2 bounds)
    {
        // The slots are 220 px wide with 20 px gaps, so they start 24, 264 and 504 px from the
        // panel's left edge; the third ends at 724.
        float startY = bounds.Position.Y + 80f;
        float boxWidth = 220f;
        float boxHeight = 110f;

        // Slot 1: Target Gear
        var slot1Rect = new Rect2(bounds.Position.X + 24f, startY, boxWidth, boxHeight);
        string slot1Title = "SLOT 1: TARGET GEAR";
        string slot1Detail = _targetEquipment.HasValue
            ? $"{_targetEquipment.Value.Name} (+{_targetEquipment.Value.UpgradeLevel})"
            : "EMPTY";
        DrawSlotBox(slot1Rect, slot1Title, slot1Detail, CyanBorder);

        // Slot 2: Enchant Card
        var slot2Rect = new Rect2(bounds.Position.X + 24f + boxWidth + 20f, startY, boxWidth, boxHeight);
        string slot2Title = "SLOT 2: ENCHANT CARD";
        string slot2Detail = _enchantCard.HasValue
            ? $"{_enchantCard.Value.Name} ({_enchantCard.Value.Kind})"
            : "EMPTY / OPTIONAL";
        DrawSlotBox(slot2Rect, slot2Title, slot2Detail, _enchantCard.HasValue ? AmberAccent : CyanMuted);

        // Slot 3: Mineral Stabilizer
        var slot3Rect = new Rect2(bounds.Position.X + 24f + (boxWidth + 20f) * 2f, startY, boxWidth, boxHeight);
        string slot3Title = "SLOT 3: STABILIZER [1]";
        string slot3Detail = _hasMineralStabilizer
            ? "MINERAL STABILIZER ACTIVE"
            : "NONE (Press [1] to toggle)";
        DrawSlotBox(slot3Rect, slot3Title, slot3Detail, _hasMineralStabilizer ? EmeraldSuccess : CyanMuted);
    }

    private void DrawSlotBox(Rect2 rect, string title, string detail, Color borderColor)
    {
        var font = ThemeDB.FallbackFont;
        DrawRect(rect, new Color(0.02f, 0.05f, 0.10f, 0.9f), filled: true);
        DrawRect(rect, borderColor, filled: false, width: 1.5f);

        DrawString(font, new Vector2(rect.Position.X + 12f, rect.Position.Y + 28f),
            title, HorizontalAlignment.Left, -1f, 12, borderColor);
        DrawString(font, new Vector2(rect.Position.X + 12f, rect.Position.Y + 65f),
            detail, HorizontalAlignment.Left, -1f, 13, TextWhite);
    }

    private void DrawTelemetryReadout(Rect2 bounds)
    {
        var font = ThemeDB.FallbackFont;
        float readoutY = bounds.Position.Y + 215f;

        // With no gear there is nothing to price, so only a hint is drawn.
        if (!_targetEquipment.HasValue)
        {
            DrawString(font, new Vector2(bounds.Position.X + 24f, readoutY + 30f),
                "Select equipment to inspect reinforcement probability.",
                HorizontalAlignment.Left, -1f, 14, CyanMuted);
            return;
        }

        var eq = _targetEquipment.Value;
        // The chance is computed here rather than read from the resolver: 6% less per level,
        // floored at 10%. At +5 with 3 failures, base 0.70 plus pity 0.15 shows 85%. From +15
        // onward the base stays at 10%.
        float baseProb = Math.Max(0.10f, 1.00f - (eq.UpgradeLevel * 0.06f));
        float pityBonus = _consecutiveFailures * 0.05f;
        // The pity bonus can push the total past 100%, so it is capped at 1.0.
        float totalSuccess = Math.Min(1.00f, baseProb + pityBonus);

        // Only the second and fourth cost outputs are shown; the other two are discarded.
        ItemUpgradeResolver.GetUpgradeCost(eq.UpgradeLevel, out _, out int oreQty, out _, out int mineralQty);
        string probLine = $"CHANCE: Base {baseProb * 100f:F1}% + Pity {pityBonus * 100f:F1}% = Total {totalSuccess * 100f:F1}% | Cost: {oreQty} Ti, {mineralQty} Si";
        DrawString(font, new Vector2(bounds.Position.X + 24f, readoutY + 20f), probLine,
            HorizontalAlignment.Left, -1f, 13, AmberAccent);

        // Bonuses at the current and the next level are computed side by side so the line shows
        // what one more upgrade would add.
        var currentBonus = ItemUpgradeResolver.ComputeUpgradeBonus(eq.SlotKind, eq.UpgradeLevel);
        var nextBonus = ItemUpgradeResolver.ComputeUpgradeBonus(eq.SlotKind, eq.UpgradeLevel + 1);

        string bonusLine = $"BONUS DIFF (+{eq.UpgradeLevel} -> +{eq.UpgradeLevel + 1}): " +
                           $"Dmg {currentBonus.BonusDamage:F0}->+{nextBonus.BonusDamage:F0} | " +
                           $"Pierce {currentBonus.BonusPierce:F0}->+{nextBonus.BonusPierce:F0} | " +
                           $"Def {currentBonus.BonusDefense:F0}->+{nextBonus.BonusDefense:F0} | " +
                           $"Hull {currentBonus.BonusMaxHull:F0}->+{nextBonus.BonusMaxHull:F0}";
        DrawString(font, new Vector2(bounds.Position.X + 24f, readoutY + 48f), bonusLine,
            HorizontalAlignment.Left, -1f, 12, EmeraldSuccess);
    }

    private void DrawBannerAndFooter(Rect2 bounds)
    {
        var font = ThemeDB.FallbackFont;

        // The banner strip sits 30 to 4 px above this line, and the key legend sits 24 px below
        // it, near the panel's bottom edge.
        float progressY = bounds.Position.Y + bounds.Size.Y - 55f;
        DrawRect(new Rect2(bounds.Position.X + 20f, progressY - 30f, bounds.Size.X - 40f, 26f), new Color(0.01f, 0.03f, 0.06f, 0.85f), filled: true);
        DrawString(font, new Vector2(bounds.Position.X + 28f, progressY - 12f),
            _resultBanner, HorizontalAlignment.Left, -1f, 13, _resultColor);

        string footer = "[Space/Enter] Execute Reinforcement   [1] Toggle Stabilizer   [Esc] Close Workbench";
        DrawString(font, new Vector2(bounds.Position.X + 28f, progressY + 24f),
            footer, HorizontalAlignment.Left, -1f, 12, CyanBorder);
    }
}
