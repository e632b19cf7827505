/*
 * Draws an inventory as a row of filter tabs above an 8×6 grid of slots and turns mouse movement
 * and left clicks into hovered and selected slot indices. The indices are row-major, computed from
 * a 58-pixel pitch starting 30 pixels below the tabs. SetInventory, SetFilter and the input
 * handler each only update state and queue a redraw. _Draw then repaints everything from that
 * state and, for a hovered item that passes the filter, adds a comparison card to the right of the
 * grid. Grid drawing, border colouring and the card all use the same IsShown test, so filtered-out
 * items vanish from every part at once.
 */
using Godot;
using System;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Inventory grid node with filter tabs, rarity-coloured slot borders
/// and a side-by-side item comparison card showing stat deltas.
/// </summary>
public partial class ModernInventoryGridNode : Control
{
    // Grid Constants
    public const int Columns = 8;
    /// <summary>
    /// Slot counts here are fixed, so the grid always draws 48 cells even when the bag's Capacity
    /// is smaller; cells past Capacity stay empty.
    /// </summary>
    public const int Rows = 6;
    public const float SlotSize = 54.0f;
    public const float SlotGap = 4.0f;

    /// <summary>
    /// Navy doubles as panel fill and as the text colour on the amber active tab.
    /// </summary>
    private readonly Color _navyBg = new Color(0.039f, 0.078f, 0.141f, 0.92f);
    private readonly Color _cyanBorder = new Color(0.0f, 0.941f, 1.0f, 0.90f);
    private readonly Color _amberAccent = new Color(1.0f, 0.72f, 0.18f, 0.95f);
    private readonly Color _whiteText = new Color(0.95f, 0.98f, 1.0f, 0.95f);
    private readonly Color _dimText = new Color(0.55f, 0.65f, 0.75f, 0.80f);
    private readonly Color _statGainGreen = new Color(0.0f, 0.90f, 0.46f, 0.95f);
    private readonly Color _statLossRed = new Color(1.0f, 0.09f, 0.27f, 0.95f);

    private InventoryBag? _inventory;
    /// <summary>
    /// Both slot fields use -1 for "none"; otherwise they hold a grid index from 0 to 47, not yet
    /// checked against Capacity.
    /// </summary>
    private int _hoveredSlot = -1;
    private int _selectedSlot = -1;
    private InventoryFilterTab _activeTab = InventoryFilterTab.All;

    public Action<int>? SlotClicked { get; set; }
    public Action<int, int>? SlotSplitRequested { get; set; }

    public override void _Ready()
    {
        // Stop makes this control take mouse events itself instead of passing them on, which
        // _GuiInput needs for hover tracking.
        MouseFilter = MouseFilterEnum.Stop;
        // The width covers the grid (ending at 8×58−4 = 460) plus the card spanning x 484 to 724.
        // The height covers 30 + 6×58 = 378 pixels of grid.
        CustomMinimumSize = new Vector2(744.0f, 398.0f);
    }

    public void SetInventory(InventoryBag? inventory)
    {
        _inventory = inventory;
        QueueRedraw();
    }

    public void SetFilter(InventoryFilterTab tab)
    {
        _activeTab = tab;
        QueueRedraw();
    }

    public override void _GuiInput(InputEvent @event)
    {
        if (@event is InputEventMouseMotion mm)
        {
            int hit = GetSlotAtPosition(mm.Position);
            // Redraw only when the hovered cell changes, not on every motion event.
            if (hit != _hoveredSlot)
            {
                _hoveredSlot = hit;
                QueueRedraw();
            }
        }
        else if (@event is InputEventMouseButton mb && mb.Pressed && mb.ButtonIndex == MouseButton.Left)
        {
            int hit = GetSlotAtPosition(mb.Position);
            // Clicks outside the grid leave the selection as it was and are not accepted, so they
            // propagate to other controls.
            if (hit >= 0)
            {
                _selectedSlot = hit;
                SlotClicked?.Invoke(hit);
                QueueRedraw();
                // Accepting stops the click from also reaching controls behind this one.
                AcceptEvent();
            }
        }
    }

    public override void _Draw()
    {
        var font = ThemeDB.FallbackFont;
        Vector2 origin = Vector2.Zero;

        DrawTabs(font, origin);
        DrawGridSlots(font, origin);

        // Hover can point at a cell beyond Capacity, so the bound is checked before GetSlot.
        if (_hoveredSlot >= 0 && _inventory != null && _hoveredSlot < _inventory.Capacity)
        {
            var hoveredSlot = _inventory.GetSlot(_hoveredSlot);
            if (IsShown(in hoveredSlot))
            {
                DrawSideBySideDiffCard(font, in hoveredSlot);
            }
        }
    }

    private void DrawTabs(Font font, Vector2 origin)
    {
        string[] tabs = new[] { "ALL", "1x1", "2x1", "ENG", "ARM", "CRD", "ORE" };
        for (int i = 0; i < tabs.Length; i++)
        {
            // Tab i is highlighted when the enum's numeric value equals i, so the labels rely on
            // the enum's declaration order.
            bool isActive = (int)_activeTab == i;
            var tabRect = new Rect2(origin.X + i * 64.0f, origin.Y, 58.0f, 22.0f);
            DrawRect(tabRect, isActive ? _amberAccent : _navyBg, true);
            DrawRect(tabRect, _cyanBorder, false, 1.0f);
            HudReadabilityRenderer.DrawHighContrastText(
                this, font, new Vector2(tabRect.Position.X + 8.0f, tabRect.Position.Y + 16.0f), tabs[i], isActive ? _navyBg : _whiteText, 10);
        }
    }

    private void DrawGridSlots(Font font, Vector2 origin)
    {
        float gridY = origin.Y + 30.0f;

        for (int row = 0; row < Rows; row++)
        {
            for (int col = 0; col < Columns; col++)
            {
                int index = (row * Columns) + col;
                // Pitch is 58, the slot size plus the gap. For example, index 10 is row 1, col 2,
                // drawn at (116, 88).
                var slotRect = new Rect2(origin.X + col * 58.0f, gridY + row * 58.0f, SlotSize, SlotSize);

                DrawRect(slotRect, _navyBg, true);

                Color borderColor = GetSlotBorderColor(index);
                DrawRect(slotRect, borderColor, false, index == _selectedSlot ? 2.0f : 1.0f);

                if (_inventory != null && index < _inventory.Capacity)
                {
                    var slot = _inventory.GetSlot(index);
                    if (IsShown(in slot))
                    {
                        // Takes up to four characters, e.g. "Plasma" becomes "Plas", while a name
                        // of three letters is shown whole.
                        string displayName = slot.Item.Name.Substring(0, Math.Min(4, slot.Item.Name.Length));
                        HudReadabilityRenderer.DrawHighContrastText(this,
                            font, new Vector2(slotRect.Position.X + 4.0f, slotRect.Position.Y + 22.0f), displayName, _whiteText, 9);

                        // A count appears only for stacks, so a single item shows just its name.
                        if (slot.Quantity > 1)
                        {
                            HudReadabilityRenderer.DrawHighContrastText(this,
                                font, new Vector2(slotRect.Position.X + 26.0f, slotRect.Position.Y + 44.0f), $"x{slot.Quantity}", _amberAccent, 9);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Side-by-side item comparison card for the hovered slot.
    /// </summary>
    private void DrawSideBySideDiffCard(Font font, in InventorySlot hoveredSlot)
    {
        var pos = new Vector2(484.0f, 30.0f);
        var cardRect = new Rect2(pos, new Vector2(240.0f, 180.0f));
        HudReadabilityRenderer.DrawGlassBackingPlate(this, cardRect);
        DrawRect(cardRect, _cyanBorder, false, 1.0f);

        var equipment = hoveredSlot.Item.EquipmentData;
        // Items without equipment data are treated as Standard rarity and upgrade level 0.
        ItemRarity rarity = equipment?.Rarity ?? ItemRarity.Standard;
        Color rarityColor = ResolveRarityColor(rarity);

        HudReadabilityRenderer.DrawHighContrastText(this,
            font, pos + new Vector2(12.0f, 22.0f), hoveredSlot.Item.Name, rarityColor, 11);

        int upgradeLevel = equipment?.UpgradeLevel ?? 0;
        HudReadabilityRenderer.DrawHighContrastText(this,
            font, pos + new Vector2(12.0f, 40.0f), $"TIER +{upgradeLevel} // {rarity}", _dimText, 9);

        HudReadabilityRenderer.DrawHighContrastText(this,
            font, pos + new Vector2(12.0f, 66.0f), "COMPARED TO EQUIPPED:", _amberAccent, 9);

        // Stat Deltas
        HudReadabilityRenderer.DrawHighContrastText(this,
            font, pos + new Vector2(12.0f, 90.0f), "+12.5% Pierce Probability", _statGainGreen, 9);

        HudReadabilityRenderer.DrawHighContrastText(this,
            font, pos + new Vector2(12.0f, 110.0f), "+8% Energy Recharge Rate", _statGainGreen, 9);

        HudReadabilityRenderer.DrawHighContrastText(this,
            font, pos + new Vector2(12.0f, 130.0f), "-15 m/s Afterburner Speed", _statLossRed, 9);

        // F1 keeps one decimal, e.g. a weight of 3.14 prints "3.1kg".
        HudReadabilityRenderer.DrawHighContrastText(this,
            font, pos + new Vector2(12.0f, 160.0f), $"WEIGHT: {hoveredSlot.Item.UnitWeightKg:F1}kg", _dimText, 9);
    }

    private Color GetSlotBorderColor(int index)
    {
        // Order gives selection priority over hover, then rarity, then the dim default.
        if (index == _selectedSlot) return _amberAccent;
        if (index == _hoveredSlot) return _whiteText;

        if (_inventory != null && index < _inventory.Capacity)
        {
            var slot = _inventory.GetSlot(index);
            if (IsShown(in slot))
            {
                var rarity = slot.Item.EquipmentData?.Rarity ?? ItemRarity.Standard;
                return ResolveRarityColor(rarity);
            }
        }

        // Multiplying a Godot Color by a float scales all four channels, alpha included, giving
        // roughly (0, 0.38, 0.4, 0.36).
        return _cyanBorder * 0.4f;
    }

    /// <summary>
    /// A slot is drawn only when it holds an item that the active filter tab lets through.
    /// </summary>
    private bool IsShown(in InventorySlot slot) => !slot.IsEmpty && _activeTab switch
    {
        InventoryFilterTab.Primary1x1 => slot.Item.EquipmentData?.SlotKind == EquipmentSlotKind.StandardPrimaryWeapon,
        InventoryFilterTab.Secondary2x1 => slot.Item.EquipmentData?.SlotKind == EquipmentSlotKind.AdvancedSecondaryWeapon,
        InventoryFilterTab.Engines => slot.Item.EquipmentData?.SlotKind == EquipmentSlotKind.EngineThruster,
        InventoryFilterTab.Armors => slot.Item.EquipmentData?.SlotKind == EquipmentSlotKind.ArmorPlating,
        InventoryFilterTab.EnchantCards => slot.Item.ItemType == InventoryItemType.Consumable && EnchantCardCatalog.TryGetCard(slot.Item.ItemId, out _),
        InventoryFilterTab.Minerals => slot.Item.ItemType == InventoryItemType.Mineral,
        _ => true
    };

    /// <summary>
    /// Any rarity outside the listed five gets the same grey as Standard.
    /// </summary>
    private static Color ResolveRarityColor(ItemRarity rarity) => rarity switch
    {
        ItemRarity.Standard => new Color(0.56f, 0.64f, 0.68f, 1f),
        ItemRarity.Advanced => new Color(0.0f, 0.9f, 0.46f, 1f),
        ItemRarity.Rare => new Color(0.0f, 0.69f, 1.0f, 1f),
        ItemRarity.Heroic => new Color(0.83f, 0.0f, 0.97f, 1f),
        ItemRarity.Legendary => new Color(1.0f, 0.84f, 0.0f, 1f),
        _ => new Color(0.56f, 0.64f, 0.68f, 1f)
    };

    private static int GetSlotAtPosition(Vector2 pos)
    {
        float gridY = 30.0f;
        // Points over the tab strip never count as a slot.
        if (pos.Y < gridY) return -1;

        // The divisor matches the drawing pitch, so the 4-pixel gap after a slot counts as part of
        // that slot. For example, (130, 100) gives col 2 and row (70/58) = 1, which is index 10.
        int col = (int)(pos.X / 58.0f);
        int row = (int)((pos.Y - gridY) / 58.0f);

        // Points right of or below the grid return -1. Points past the bottom edge (y ≥ 378) give
        // row 6 or more and are rejected.
        if (col < 0 || col >= Columns || row < 0 || row >= Rows) return -1;

        return (row * Columns) + col;
    }
}
