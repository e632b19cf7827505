using System;
using System.Globalization;
using Godot;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Client.Hud;

/// <summary>
/// Represents a styled line in a holographic item tooltip card.
/// </summary>
public readonly record struct TooltipLine(string Text, Color TextColor);

/// <summary>
/// Stateless canvas formatter for generating tactical item stat comparison strings.
/// </summary>
public static class ItemTooltipFormatter
{
    // Cyan color for item titles
    private static readonly Color CyanColor = new(0.0f, 0.941f, 1.0f, 1.0f);
    // Standard cool-white text
    private static readonly Color WhiteColor = new(0.95f, 0.98f, 1.0f, 1.0f);
    // Cool green for stat increases
    private static readonly Color GreenColor = new(0.2f, 1.0f, 0.4f, 1.0f);
    // Soft red/crimson for stat decreases
    private static readonly Color RedColor = new(1.0f, 0.35f, 0.35f, 1.0f);
    // Muted silver for weight/category details
    private static readonly Color GrayColor = new(0.6f, 0.7f, 0.8f, 1.0f);

    /// <summary>
    /// Maps an inventory slot item vs equipped loadout item to gorgeous colored tooltip strings.
    /// Populates the provided span (e.g. slice of shared buffer) with text lines.
    /// Returns number of lines populated.
    /// </summary>
    public static int FormatTooltip(in InventorySlot slot, in FrameLoadout loadout, Span<TooltipLine> lines)
    {
        // Eight is the fewest lines the fixed part can need plus room for stat rows; smaller spans
        // yield no tooltip rather than a partial one.
        if (slot.IsEmpty || lines.Length < 8) return 0;

        int count = 0;

        // 1. Title (item name, cyan)
        lines[count++] = new TooltipLine(slot.Item.Name.ToUpperInvariant(), CyanColor);

        // 2. Sub-type/Category classification
        lines[count++] = new TooltipLine($"TYPE: {slot.Item.ItemType.ToString().ToUpperInvariant()}", GrayColor);

        // Equipment gets rarity, durability, mass and stat comparison lines; anything else gets
        // quantity and total mass.
        if (slot.Item.EquipmentData.HasValue)
        {
            var eq = slot.Item.EquipmentData.Value;

            // 3. Rarity Tier & Upgrade Level
            lines[count++] = new TooltipLine($"RARITY: {eq.Rarity} | TIER: +{eq.UpgradeLevel}", WhiteColor);

            // 4. Condition & Durability
            lines[count++] = new TooltipLine($"DURABILITY: {eq.CurrentDurability}/{eq.MaxDurability}", eq.IsBroken ? RedColor : WhiteColor);

            // 5. Weight (weight tax impact)
            lines[count++] = new TooltipLine(string.Format(CultureInfo.InvariantCulture, "MASS: {0:F1} KG", eq.WeightKg), GrayColor);

            // 6. Dynamic comparison to currently equipped item in slot
            var equippedOpt = loadout.GetSlot(eq.SlotKind);
            // With nothing equipped in that slot, each stat compares against zero, so every
            // non-zero stat shows as a gain.
            var baseStats = equippedOpt.HasValue ? equippedOpt.Value.ComputeEffectiveStats() : EquipmentStats.Zero;
            var newStats = eq.ComputeEffectiveStats();

            // Each stat line is optional, so the count ends between 5 and 10 lines for equipment.
            AppendStatDiff(ref count, lines, "DAMAGE", newStats.BonusDamage, baseStats.BonusDamage);
            AppendStatDiff(ref count, lines, "PIERCE", newStats.BonusPierce, baseStats.BonusPierce);
            AppendStatDiff(ref count, lines, "DEFENSE", newStats.BonusDefense, baseStats.BonusDefense);
            AppendStatDiff(ref count, lines, "SHIELD", newStats.BonusMaxShield, baseStats.BonusMaxShield);
            AppendStatDiff(ref count, lines, "SPEED", newStats.BonusCruiseSpeed, baseStats.BonusCruiseSpeed, "m/s");
        }
        else
        {
            // Stackable physical item info
            lines[count++] = new TooltipLine($"QUANTITY: x{slot.Quantity}", WhiteColor);
            lines[count++] = new TooltipLine(string.Format(CultureInfo.InvariantCulture, "TOTAL MASS: {0:F1} KG", slot.TotalWeightKg), GrayColor);
        }

        // Returned count is the number of valid entries; entries past it keep text from earlier
        // calls.
        return count;
    }

    /// <summary>
    /// Appends at most one line and advances count; it silently drops the line once the span is
    /// full.
    /// </summary>
    private static void AppendStatDiff(ref int count, Span<TooltipLine> lines, string statName, float newVal, float curVal, string unit = "")
    {
        if (count >= lines.Length) return;

        // A positive diff means the hovered item beats the equipped one; for example 68 against 37
        // gives +31.
        var diff = newVal - curVal;

        // If stat is completely neutral (0 -> 0), skip.
        if (Math.Abs(newVal) < 0.001f && Math.Abs(diff) < 0.001f) return;

        var unitSuffix = string.IsNullOrEmpty(unit) ? string.Empty : " " + unit;

        // Differences under 0.001 count as equal and are drawn in white without a bracketed delta.
        if (Math.Abs(diff) < 0.001f)
        {
            // Neutral absolute stat (same value as the currently equipped item)
            lines[count++] = new TooltipLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1:F0}{2}", statName, newVal, unitSuffix), WhiteColor);
        }
        else
        {
            // Diff calculation (e.g. DAMAGE: 68 (+31))
            var sign = diff > 0 ? "+" : string.Empty; // negative sign inherent in formatting
            // The F0 format prints the minus sign on its own, so only gains need an explicit "+".
            var statColor = diff > 0 ? GreenColor : RedColor;
            // F0 rounds, so a small diff such as 0.4 can print as "(+0)" while still coloured
            // green.
            lines[count++] = new TooltipLine(string.Format(CultureInfo.InvariantCulture, "{0}: {1:F0}{2} ({3}{4:F0})", statName, newVal, unitSuffix, sign, diff), statColor);
        }
    }
}
