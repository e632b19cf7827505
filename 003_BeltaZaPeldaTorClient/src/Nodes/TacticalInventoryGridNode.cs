/*
 * Draws a centred 660×480 panel listing seven equipment mounts, a 6×6 cargo grid and a payload
 * gauge, and turns left clicks on those areas into callback invocations. UpdateState copies a
 * snapshot of the loadout, the cargo slots and the combined weight into fields, then queues a
 * redraw. _Draw reads only those fields. _GuiInput repeats the same panel, row and cell geometry
 * to find what was clicked, so layout changes must be made in both places. Clicks never change the
 * node's own state; it reports them through the three callbacks.
 */
using System;
using System.Globalization;
using Godot;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Configurator shell for equipment slots and backpack inventory layout.
/// </summary>
public partial class TacticalInventoryGridNode : Control
{
    /// <summary>
    /// Starts empty, so the mount column draws "&lt;EMPTY&gt;" everywhere until UpdateState
    /// supplies a loadout.
    /// </summary>
    private FrameLoadout _loadout = FrameLoadout.Empty;
    /// <summary>
    /// Sized to the 36 cells of the 6×6 grid that both drawing and hit testing index as row * 6 +
    /// col.
    /// </summary>
    private readonly InventorySlot[] _cargoSlots = new InventorySlot[36];
    private float _totalWeightKg;
    /// <summary>
    /// Placeholder capacity used by the gauge only until UpdateState overwrites it.
    /// </summary>
    private float _maxCapacityKg = 1500f;

    /// <summary>
    /// Receives the clicked cargo cell index, 0 to 35 in row-major order.
    /// </summary>
    public Action<int>? EquipSlotRequested { get; set; }
    public Action<EquipmentSlotKind>? UnequipSlotRequested { get; set; }
    public Action? CloseRequested { get; set; }

    private static readonly Color NavyBgColor = new(0.039f, 0.078f, 0.141f, 0.96f);
    private static readonly Color CyanBorderColor = new(0.0f, 0.941f, 1.0f, 0.9f);
    private static readonly Color CyanMutedColor = new(0.0f, 0.941f, 1.0f, 0.35f);
    private static readonly Color AmberColor = new(1.0f, 0.72f, 0.18f, 0.95f);
    private static readonly Color TextWhiteColor = new(0.95f, 0.98f, 1.0f, 0.95f);

    public override void _Ready()
    {
        // Stop keeps clicks on this control from reaching controls beneath it; the node starts
        // hidden until a caller shows it.
        MouseFilter = MouseFilterEnum.Stop;
        Visible = false;
    }

    public void UpdateState(in FrameLoadout loadout, InventoryBag inventory, float maxCapacityKg)
    {
        ArgumentNullException.ThrowIfNull(inventory);
        _loadout = loadout;
        _maxCapacityKg = maxCapacityKg;
        // Payload is the equipped items' weight plus the bag's weight, computed once here rather
        // than on every draw.
        _totalWeightKg = loadout.ComputeTotalWeightKg() + inventory.ComputeTotalWeightKg();

        var inventorySlots = inventory.Slots;
        // Only the first min(bag length, 36) slots are copied. For example, a 40-slot bag fills
        // all 36 cells and slots 36 to 39 are not shown.
        var cargoMax = Math.Min(inventorySlots.Length, _cargoSlots.Length);
        for (var i = 0; i < cargoMax; i++)
        {
            _cargoSlots[i] = inventorySlots[i];
        }

        QueueRedraw();
    }

    public override void _GuiInput(InputEvent @event)
    {
        // Only a left-button press is handled; releases, other buttons and non-mouse events fall
        // through unaccepted.
        if (@event is not InputEventMouseButton buttonEvent || !buttonEvent.Pressed || buttonEvent.ButtonIndex != MouseButton.Left) return;

        var viewportSize = GetViewportRect().Size;
        var panelSize = new Vector2(660f, 480f);
        var panelPos = (viewportSize - panelSize) * 0.5f;
        // Converts the click into panel-relative coordinates, so the rectangles below use the same
        // offsets that the draw methods add to panelPos.
        var localPos = buttonEvent.Position - panelPos;

        // Close Button
        var closeBtnRect = new Rect2(panelSize.X - 35f, 10f, 25f, 25f);
        // The close box is tested first, so a click there is never read as a grid or mount click.
        if (closeBtnRect.HasPoint(localPos))
        {
            CloseRequested?.Invoke();
            AcceptEvent();
            return;
        }

        // Hardware Slot Rows (Click to Unequip)
        var equipSlots = new EquipmentSlotKind[]
        {
            EquipmentSlotKind.StandardPrimaryWeapon,
            EquipmentSlotKind.AdvancedSecondaryWeapon,
            EquipmentSlotKind.EngineThruster,
            EquipmentSlotKind.ArmorPlating,
            EquipmentSlotKind.RadarAvionics,
            EquipmentSlotKind.CpuComputer,
            EquipmentSlotKind.AccessoryCountermeasure
        };

        // This array must stay in the same order as the one in DrawEquippedSlots so that clicking
        // row i unequips the mount drawn on row i.
        for (var i = 0; i < equipSlots.Length; i++)
        {
            // Rows are 44 px tall on a 50 px pitch, so a click in the 6 px gap between rows hits
            // nothing.
            var slotRect = new Rect2(24f, 60f + (i * 50f), 190f, 44f);
            if (slotRect.HasPoint(localPos))
            {
                UnequipSlotRequested?.Invoke(equipSlots[i]);
                AcceptEvent();
                return;
            }
        }

        // Cargo Grid Slots (Click to Equip)
        for (var row = 0; row < 6; row++)
        {
            for (var col = 0; col < 6; col++)
            {
                // Example: a click at panel-local (310, 120) falls in column 1 (306–366) and row 1
                // (118–170), which gives index 7.
                var index = (row * 6) + col;
                var cellX = 240f + (col * 66f);
                var cellY = 60f + (row * 58f);
                var cellRect = new Rect2(cellX, cellY, 60f, 52f);

                if (cellRect.HasPoint(localPos))
                {
                    EquipSlotRequested?.Invoke(index);
                    AcceptEvent();
                    return;
                }
            }
        }
    }

    public override void _Draw()
    {
        // Skips all drawing while hidden, so a redraw queued by UpdateState has no visible effect
        // until the node is shown.
        if (!Visible) return;

        var viewportSize = GetViewportRect().Size;
        var panelSize = new Vector2(660f, 480f);
        var panelPos = (viewportSize - panelSize) * 0.5f;
        var font = ThemeDB.FallbackFont;

        // Main Tactical Chassis / Panel Background
        DrawRect(new Rect2(panelPos, panelSize), NavyBgColor, true);
        // The outline is drawn after the fill so that the border sits on top of the background.
        DrawRect(new Rect2(panelPos, panelSize), CyanBorderColor, false, 2f);

        // Header Title
        DrawString(font, panelPos + new Vector2(24f, 32f), "FRAME HARDWARE MOUNTS & CARGO HOLD", HorizontalAlignment.Left, -1, 14, CyanBorderColor);
        
        // Cancel Button Symbol
        DrawString(font, panelPos + new Vector2(panelSize.X - 30f, 28f), "[X]", HorizontalAlignment.Left, -1, 12, AmberColor);
        
        // Divider
        DrawLine(panelPos + new Vector2(24f, 42f), panelPos + new Vector2(panelSize.X - 24f, 42f), CyanMutedColor);

        // Draw Left Column: Equipped Slots
        DrawEquippedSlots(panelPos, font);

        // Draw Right Column: Cargo Grid
        DrawCargoGrid(panelPos, font);

        // Weight / Capacity Gauge Bar
        DrawWeightGauge(panelPos, font, panelSize);
    }

    private void DrawEquippedSlots(Vector2 panelPos, Font font)
    {
        var slotDefs = new EquipmentSlotKind[]
        {
            EquipmentSlotKind.StandardPrimaryWeapon,
            EquipmentSlotKind.AdvancedSecondaryWeapon,
            EquipmentSlotKind.EngineThruster,
            EquipmentSlotKind.ArmorPlating,
            EquipmentSlotKind.RadarAvionics,
            EquipmentSlotKind.CpuComputer,
            EquipmentSlotKind.AccessoryCountermeasure
        };

        for (var i = 0; i < slotDefs.Length; i++)
        {
            var yOffset = 60f + (i * 50f);
            var slotPos = panelPos + new Vector2(24f, yOffset);
            var slotRect = new Rect2(slotPos, new Vector2(190f, 44f));

            var equippedItem = _loadout.GetSlot(slotDefs[i]);
            // Filled mounts take their border colour from the item's rarity; empty mounts use the
            // muted cyan.
            var borderColor = equippedItem.HasValue ? GetRarityColor(equippedItem.Value.Rarity) : CyanMutedColor;

            DrawRect(slotRect, NavyBgColor, true);
            DrawRect(slotRect, borderColor, false, 1f);

            // Label
            var labelStr = GetSlotShortLabel(slotDefs[i]);
            DrawString(font, slotPos + new Vector2(6f, 16f), labelStr, HorizontalAlignment.Left, -1, 9, CyanMutedColor);

            // Equipped Item Name or Empty
            var itemName = equippedItem.HasValue ? equippedItem.Value.Name : "<EMPTY>";
            // An empty mount's text is the muted colour scaled by 0.7, which also scales alpha, so
            // it is dimmer than the label.
            var nameColor = equippedItem.HasValue ? borderColor : CyanMutedColor * 0.7f;
            DrawString(font, slotPos + new Vector2(6f, 34f), itemName, HorizontalAlignment.Left, -1, 10, nameColor);
        }
    }

    private void DrawCargoGrid(Vector2 panelPos, Font font)
    {
        for (var row = 0; row < 6; row++)
        {
            for (var col = 0; col < 6; col++)
            {
                var index = (row * 6) + col;
                var cellX = 240f + (col * 66f);
                var cellY = 60f + (row * 58f);
                var cellPos = panelPos + new Vector2(cellX, cellY);
                var cellRect = new Rect2(cellPos, new Vector2(60f, 52f));

                // Reads the slot by readonly reference into the field array, so drawing cannot
                // modify it.
                ref readonly var slot = ref _cargoSlots[index];

                DrawRect(cellRect, NavyBgColor, true);

                if (slot.IsEmpty)
                {
                    // Faint border for empty cargo compartments
                    DrawRect(cellRect, CyanMutedColor * 0.4f, false, 1f);
                }
                else
                {
                    // Cargo items without equipment data have no rarity and get the bright cyan
                    // border instead.
                    var itemColor = slot.Item.EquipmentData.HasValue ? GetRarityColor(slot.Item.EquipmentData.Value.Rarity) : CyanBorderColor;
                    DrawRect(cellRect, itemColor, false, 1.5f);

                    // Truncate item name to 8 letters for grid cell
                    var labelText = slot.Item.Name.Length > 8 ? slot.Item.Name.Substring(0, 8) : slot.Item.Name;
                    DrawString(font, cellPos + new Vector2(4f, 18f), labelText, HorizontalAlignment.Left, -1, 9, itemColor);

                    // Quantity or weight badge
                    var countText = slot.Item.IsStackable ? $"x{slot.Quantity}" : $"{slot.TotalWeightKg:F0}kg";
                    DrawString(font, cellPos + new Vector2(4f, 40f), countText, HorizontalAlignment.Left, -1, 9, TextWhiteColor);
                }
            }
        }
    }

    private void DrawWeightGauge(Vector2 panelPos, Font font, Vector2 panelSize)
    {
        // The fill ratio is clamped to 0–1. For example, 1800 kg against 1500 kg gives 1.2, so the
        // bar is drawn full at 100%, while the text still shows 1800.0.
        var weightRatio = Math.Clamp(_totalWeightKg / _maxCapacityKg, 0f, 1f);
        // This uses the unclamped values, so the amber overweight state appears only when weight
        // strictly exceeds capacity.
        var isOverweight = _totalWeightKg > _maxCapacityKg;
        var gaugeColor = isOverweight ? AmberColor : CyanBorderColor;

        var barPos = panelPos + new Vector2(24f, panelSize.Y - 45f);
        var barSize = new Vector2(panelSize.X - 48f, 14f);
        var barRect = new Rect2(barPos, barSize);

        DrawRect(barRect, CyanMutedColor * 0.3f, true);
        // The bar fill is drawn from the left edge to the clamped fraction of the full bar width.
        var fillRect = new Rect2(barRect.Position, new Vector2(barRect.Size.X * weightRatio, barRect.Size.Y));
        DrawRect(fillRect, gaugeColor, true);
        DrawRect(barRect, gaugeColor, false, 1f);

        // The invariant culture fixes the decimal separator and percent format regardless of the
        // player's locale.
        var weightText = string.Format(CultureInfo.InvariantCulture, "PAYLOAD: {0:F1} / {1:F1} KG ({2:P0}){3}",
            _totalWeightKg, _maxCapacityKg, weightRatio, isOverweight ? " [!] OVERWEIGHT PENALTY ACTIVE" : string.Empty);

        DrawString(font, barPos + new Vector2(4f, -4f), weightText, HorizontalAlignment.Left, -1, 11, gaugeColor);
    }

    private static Color GetRarityColor(ItemRarity rarity)
    {
        // Rarities not listed here, including any future ones, fall back to a neutral grey-white.
        return rarity switch
        {
            ItemRarity.Advanced => new Color(0.0f, 0.941f, 1.0f, 1.0f),
            ItemRarity.Rare => new Color(0.2f, 0.5f, 1.0f, 1.0f),
            ItemRarity.Heroic => new Color(1.0f, 0.6f, 0.1f, 1.0f),
            ItemRarity.Legendary => new Color(1.0f, 0.85f, 0.2f, 1.0f),
            _ => new Color(0.8f, 0.85f, 0.9f, 1.0f)
        };
    }

    private static string GetSlotShortLabel(EquipmentSlotKind slot)
    {
        // The leading numbers match the drawing order of the mount rows; any other slot kind is
        // labelled "MOUNT".
        return slot switch
        {
            EquipmentSlotKind.StandardPrimaryWeapon => "1. PRIMARY WEAPON",
            EquipmentSlotKind.AdvancedSecondaryWeapon => "2. SECONDARY WEAPON",
            EquipmentSlotKind.EngineThruster => "3. ENGINE THRUSTER",
            EquipmentSlotKind.ArmorPlating => "4. ARMOR PLATING",
            EquipmentSlotKind.RadarAvionics => "5. RADAR AVIONICS",
            EquipmentSlotKind.CpuComputer => "6. CPU COMPUTER",
            EquipmentSlotKind.AccessoryCountermeasure => "7. ACCESSORY",
            _ => "MOUNT"
        };
    }
}
