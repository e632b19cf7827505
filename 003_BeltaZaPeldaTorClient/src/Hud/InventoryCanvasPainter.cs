/*
 * Draws an inventory panel onto a Godot CanvasItem in three independent parts: a column of
 * equipped mount slots, a payload weight gauge, and a tooltip card that follows the cursor. Each
 * draw method throws on a null canvas and must run during the canvas's draw callback, as Godot
 * requires for CanvasItem drawing. The tooltip path hands the static SharedTooltipBuffer to
 * ItemTooltipFormatter and paints only the number of lines it reports, so each tooltip call
 * overwrites the previous call's lines.
 */
using System;
using System.Globalization;
using Godot;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Client.Hud;

public static class InventoryCanvasPainter
{
    // HUD aesthetic parameters
    private static readonly Color NavyBgColor = new(0.039f, 0.078f, 0.141f, 0.96f); // #0A1424
    /// <summary>
    /// Used for the gauge while within capacity and for the tooltip outline.
    /// </summary>
    private static readonly Color CyanBorderColor = new(0.0f, 0.941f, 1.0f, 0.90f); // #00F0FF
    private static readonly Color CyanMutedColor = new(0.0f, 0.941f, 1.0f, 0.35f);
    private static readonly Color AmberColor = new(1.0f, 0.72f, 0.18f, 0.95f);     // #FFB82E
    private static readonly Color TextWhiteColor = new(0.95f, 0.98f, 1.0f, 0.95f);

    // Reusable pre-allocated buffer for tooltip text lines
    private static readonly TooltipLine[] SharedTooltipBuffer = new TooltipLine[16];

    // Known mount slots
    public static readonly EquipmentSlotKind[] EquippedSlotKinds = new[]
    {
        EquipmentSlotKind.StandardPrimaryWeapon,
        EquipmentSlotKind.AdvancedSecondaryWeapon,
        EquipmentSlotKind.EngineThruster,
        EquipmentSlotKind.ArmorPlating,
        EquipmentSlotKind.RadarAvionics,
        EquipmentSlotKind.CpuComputer,
        EquipmentSlotKind.AccessoryCountermeasure
    };

    /// <summary>
    /// Draw the equipped hardpoint mounts and slot rarity coordinates.
    /// </summary>
    public static void DrawEquippedSlots(CanvasItem canvas, Vector2 panelPos, Font font, in FrameLoadout loadout)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        // The order of EquippedSlotKinds sets the vertical order: slot i starts at y = 60 + 50i,
        // so the seventh slot (index 6) spans y 360 to 404, leaving a 6px gap between the 44px
        // rows.
        for (int i = 0; i < EquippedSlotKinds.Length; i++)
        {
            var kind = EquippedSlotKinds[i];
            var slotPos = panelPos + new Vector2(24, 60 + i * 50);
            var slotRect = new Rect2(slotPos, new Vector2(190, 44));

            // An empty mount gets a muted border and the "<EMPTY>" label instead of rarity
            // styling.
            var equipped = loadout.GetSlot(kind);

            // Rarity border color
            var rarityColor = equipped.HasValue ? GetRarityColor(equipped.Value.Rarity) : CyanMutedColor;

            // Backdrop panel
            canvas.DrawRect(slotRect, NavyBgColor, filled: true);
            // The outline is drawn after the fill so the 1px border stays visible on top of the
            // backdrop.
            canvas.DrawRect(slotRect, rarityColor, filled: false, width: 1f);

            // Slot coordinate label (small text)
            var slotLabel = GetSlotShortLabel(kind);
            canvas.DrawString(font, slotPos + new Vector2(6, 16), slotLabel, HorizontalAlignment.Left, -1, 9, CyanMutedColor);

            // Item name label
            var name = equipped.HasValue ? equipped.Value.Name : "<EMPTY>";
            // Multiplying a Color by 0.7 also scales its alpha, so empty-slot text fades from 0.35
            // to about 0.245 alpha.
            var textColor = equipped.HasValue ? rarityColor : CyanMutedColor * 0.7f;
            canvas.DrawString(font, slotPos + new Vector2(6, 34), name, HorizontalAlignment.Left, -1, 10, textColor);
        }
    }

    /// <summary>
    /// Paint payload weight gauge bar.
    /// </summary>
    public static void DrawWeightGauge(CanvasItem canvas, Vector2 panelPos, Font font, Vector2 panelSize, float totalWeightKg, float maxCapacityKg)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        // The ratio only sizes the bar. For example, 45 of 60 kg fills 0.75, while 90 of 60 kg
        // would be 1.5 and is clamped to a full bar.
        float fillRatio = Math.Clamp(totalWeightKg / maxCapacityKg, 0f, 1.0f);
        // Overweight is judged on the raw weights because the clamped ratio cannot exceed 1.
        bool isOverweight = totalWeightKg > maxCapacityKg;
        var barColor = isOverweight ? AmberColor : CyanBorderColor;

        // The bar sits 45px above the panel's bottom and is inset 24px on each side, which is why
        // its width is X - 48.
        var barPos = panelPos + new Vector2(24, panelSize.Y - 45);
        var barRect = new Rect2(barPos, new Vector2(panelSize.X - 48, 14));

        // Layers are drawn in order: a faint track, then the fill, then an outline in the same
        // color as the fill.
        canvas.DrawRect(barRect, CyanMutedColor * 0.3f, filled: true);
        var fillRect = new Rect2(barRect.Position, new Vector2(barRect.Size.X * fillRatio, barRect.Size.Y));
        canvas.DrawRect(fillRect, barColor, filled: true);
        canvas.DrawRect(barRect, barColor, filled: false, width: 1f);

        // P0 prints the clamped ratio, so the percentage stops at 100 even when overweight. The
        // invariant culture keeps a dot as the decimal separator in the kilogram values.
        var stats = string.Format(CultureInfo.InvariantCulture, "PAYLOAD: {0:F1} / {1:F1} KG ({2:P0}){3}", totalWeightKg, maxCapacityKg, fillRatio, isOverweight ? " [!] OVERWEIGHT PENALTY ACTIVE" : string.Empty);
        canvas.DrawString(font, barPos + new Vector2(4, -4), stats, HorizontalAlignment.Left, -1, 11, barColor);
    }

    /// <summary>
    /// Paint floating tactical holographic tooltip card.
    /// </summary>
    public static void DrawTooltip(CanvasItem canvas, Vector2 mousePos, Font font, in InventorySlot slot, in FrameLoadout loadout)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        // The formatter returns 0 for an empty slot or a span shorter than 8. The 16-entry buffer
        // meets that minimum.
        int count = ItemTooltipFormatter.FormatTooltip(in slot, in loadout, SharedTooltipBuffer);
        if (count == 0) return;

        // Tooltip position (offset by cursor)
        var tooltipPos = mousePos + new Vector2(16, 16);
        // The height grows 18px per line plus 24px of padding, so 7 lines give 150px. This matches
        // the baselines at 18 + 18j.
        var tooltipSize = new Vector2(220, 24 + count * 18);
        var tooltipRect = new Rect2(tooltipPos, tooltipSize);

        // Backdrop
        canvas.DrawRect(tooltipRect, NavyBgColor, filled: true);
        canvas.DrawRect(tooltipRect, CyanBorderColor, filled: false, width: 1f);

        // Printing
        for (int j = 0; j < count; j++)
        {
            canvas.DrawString(font, tooltipPos + new Vector2(8, 18 + j * 18), SharedTooltipBuffer[j].Text, HorizontalAlignment.Left, -1, 10, SharedTooltipBuffer[j].TextColor);
        }
    }

    /// <summary>
    /// Map Core Item rarity tier to vivid Godot colors.
    /// </summary>
    public static Color GetRarityColor(ItemRarity rarity) => rarity switch
    {
        ItemRarity.Standard => new Color(0.8f, 0.85f, 0.9f, 1f),
        ItemRarity.Advanced => new Color(0.0f, 0.941f, 1.0f, 1.0f), // Cyan
        ItemRarity.Rare => new Color(0.2f, 0.5f, 1.0f, 1.0f),     // Blue
        ItemRarity.Heroic => new Color(1.0f, 0.6f, 0.1f, 1.0f),     // Orange
        ItemRarity.Legendary => new Color(1.0f, 0.85f, 0.2f, 1.0f), // Gold
        _ => new Color(0.8f, 0.85f, 0.9f, 1f)
    };

    /// <summary>
    /// Compact slot label.
    /// </summary>
    public static string GetSlotShortLabel(EquipmentSlotKind slot) => slot switch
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
