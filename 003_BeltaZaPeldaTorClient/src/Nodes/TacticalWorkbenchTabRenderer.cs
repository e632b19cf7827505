using System;
using BeltaZa.PeldaTor.Core.Crafting;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Progression;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes
{
    /// <summary>
    /// Drawing renderer for Reinforce & Salvage tabs inside Tactical Workbench.
    /// </summary>
    internal static class TacticalWorkbenchTabRenderer
    {
        private static readonly Color NavyBgColor = new Color(0.039f, 0.078f, 0.141f, 0.96f);
        private static readonly Color CyanBorderColor = new Color(0f, 0.941f, 1.0f, 0.9f);
        private static readonly Color CyanMutedColor = new Color(0f, 0.941f, 1.0f, 0.35f);
        private static readonly Color AmberColor = new Color(1f, 0.72f, 0.18f, 0.95f);
        private static readonly Color TextWhiteColor = new Color(0.95f, 0.98f, 1.0f, 0.95f);

        /// <summary>
        /// Draws one frame of the Reinforce tab: slot list on the left, details for the selected
        /// slot from x = 270 on the right. Nothing here changes state; the upgrade button is only
        /// drawn, and clicks are handled elsewhere.
        /// </summary>
        public static void DrawReinforceTab(Control canvas, Vector2 panelPos, Font font, PilotRpgCoordinator rpg, PilotWorkbenchCoordinator? workbench, EquipmentSlotKind selectedSlot)
        {
            ArgumentNullException.ThrowIfNull(canvas);
            ArgumentNullException.ThrowIfNull(rpg);

            DrawSlotSelector(canvas, panelPos, font, rpg, selectedSlot);

            // Right details panel
            var eqOpt = rpg.Loadout.GetSlot(selectedSlot);
            float detailsX = 270f;
            // An empty selected slot shows only the amber notice, with no odds, costs or button.
            if (!eqOpt.HasValue)
            {
                canvas.DrawString(font, panelPos + new Vector2(detailsX, 120f), "NO EQUIPMENT MOUNTED IN SELECTED SLOT", HorizontalAlignment.Left, -1, 12, AmberColor);
            }
            else
            {
                var eq = eqOpt.Value;
                canvas.DrawString(font, panelPos + new Vector2(detailsX, 120f), $"ITEM: {eq.DisplayName}", HorizontalAlignment.Left, -1, 12, CyanBorderColor);
                // The maximum level is a fixed 15 here, so the display does not follow any other
                // cap.
                canvas.DrawString(font, panelPos + new Vector2(detailsX, 150f), $"CURRENT REINFORCEMENT: +{eq.UpgradeLevel} / {15}", HorizontalAlignment.Left, -1, 12, TextWhiteColor);

                float successChance = ItemUpgradeResolver.GetSuccessChance(eq.UpgradeLevel);
                // The pity note appears once workbench reports four or more failures in a row. A
                // null workbench makes the comparison false, so no note is shown.
                string pityNote = (workbench?.ConsecutiveUpgradeFailures >= 4) ? " [PITY GUARANTEED]" : string.Empty;
                // The P0 format rounds to a whole percent, so 0.125 shows as "13 %" or similar
                // depending on culture. Above 0.5 it is drawn cyan, and at 0.5 or below it is
                // drawn amber.
                canvas.DrawString(font, panelPos + new Vector2(detailsX, 180f), $"SUCCESS CHANCE: {successChance:P0}{pityNote}", HorizontalAlignment.Left, -1, 12, successChance > 0.5f ? CyanBorderColor : AmberColor);

                // Costs
                ItemUpgradeResolver.GetUpgradeCost(eq.UpgradeLevel, out uint oreId, out int oreCost, out uint scrapId, out int scrapCost);

                int playerOre = rpg.Inventory.CountItem(oreId);
                int playerScrap = rpg.Inventory.CountItem(scrapId);

                canvas.DrawString(font, panelPos + new Vector2(detailsX, 220f), "REQUIRED MINERALS:", HorizontalAlignment.Left, -1, 11, CyanBorderColor);
                // A count equal to the cost is enough, so the line stays white; only a shortfall
                // turns it amber.
                canvas.DrawString(font, panelPos + new Vector2(detailsX, 245f), $"- Refined Titanium Ore: {oreCost} (Available: {playerOre})", HorizontalAlignment.Left, -1, 11, playerOre >= oreCost ? TextWhiteColor : AmberColor);
                // The scrap line is drawn only when the level needs scrap. A zero cost hides it,
                // which leaves its 270 row empty.
                if (scrapCost > 0)
                {
                    canvas.DrawString(font, panelPos + new Vector2(detailsX, 270f), $"- Hyper-Alloy Scrap: {scrapCost} (Available: {playerScrap})", HorizontalAlignment.Left, -1, 11, playerScrap >= scrapCost ? TextWhiteColor : AmberColor);
                }

                // Action upgrade button
                DrawActionButton(canvas, panelPos + new Vector2(300f, 380f), new Vector2(200f, 36f), "[UPGRADE HARDWARE]", font, CyanBorderColor);
            }
        }

        /// <summary>
        /// Previews salvage for a single item only: the first equipment stack in inventory order.
        /// </summary>
        public static void DrawSalvageTab(Control canvas, Vector2 panelPos, Font font, PilotRpgCoordinator rpg)
        {
            ArgumentNullException.ThrowIfNull(canvas);
            ArgumentNullException.ThrowIfNull(rpg);

            canvas.DrawString(font, panelPos + new Vector2(24f, 120f), "DISASSEMBLY & SCRAP RECYCLING", HorizontalAlignment.Left, -1, 12, CyanBorderColor);
            canvas.DrawString(font, panelPos + new Vector2(24f, 150f), "Deconstruct obsolete equipment in inventory into raw crafting minerals.", HorizontalAlignment.Left, -1, 11, TextWhiteColor);

            // Look for first disassemblable item in inventory
            int targetIdx = -1;
            // Scans every slot up to Capacity, not just filled ones, and stops at the first
            // non-empty slot that carries equipment data.
            for (int i = 0; i < rpg.Inventory.Capacity; i++)
            {
                var item = rpg.Inventory.GetSlot(i);
                if (!item.IsEmpty && item.Item.EquipmentData.HasValue)
                {
                    targetIdx = i;
                    break;
                }
            }

            if (targetIdx >= 0)
            {
                var slot = rpg.Inventory.GetSlot(targetIdx);
                // The scan above only accepts slots whose EquipmentData has a value, so the
                // null-forgiving read is covered by that check.
                EquipmentItem eq = slot.Item.EquipmentData!.Value;
                SalvageYield yieldData = ItemSalvageResolver.ComputeSalvageYield(in eq);

                canvas.DrawString(font, panelPos + new Vector2(24f, 210f), $"SELECTED SCRAP: {eq.DisplayName}", HorizontalAlignment.Left, -1, 12, AmberColor);
                canvas.DrawString(font, panelPos + new Vector2(24f, 240f), $"ESTIMATED YIELD: {yieldData.TitaniumOre} Ores, {yieldData.HyperAlloyScrap} Scrap, {yieldData.AdvancedMicrochips} Chips, {yieldData.PlasmaEnergyCores} Cores", HorizontalAlignment.Left, -1, 11, CyanBorderColor);

                // Trigger salvage button
                DrawActionButton(canvas, panelPos + new Vector2(24f, 320f), new Vector2(220f, 36f), "[DISASSEMBLE GEAR]", font, AmberColor);
            }
            else
            {
                canvas.DrawString(font, panelPos + new Vector2(24f, 210f), "NO DECONSTRUCTIBLE EQUIPMENT IN CARGO HOLD", HorizontalAlignment.Left, -1, 12, CyanMutedColor);
            }
        }

        private static void DrawSlotSelector(Control canvas, Vector2 panelPos, Font font, PilotRpgCoordinator rpg, EquipmentSlotKind selectedSlot)
        {
            // This order sets the row order: PrimaryWeapon in row 0 at y 95, and each next row 44
            // lower, so PhantomCircuitry sits at y 359.
            EquipmentSlotKind[] slots = {
                EquipmentSlotKind.StandardPrimaryWeapon, EquipmentSlotKind.AdvancedSecondaryWeapon,
                EquipmentSlotKind.UtilityModule1, EquipmentSlotKind.UtilityModule2,
                EquipmentSlotKind.UtilityModule3, EquipmentSlotKind.UtilityModule4,
                EquipmentSlotKind.PhantomCircuitry
            };

            for (int i = 0; i < slots.Length; i++)
            {
                Vector2 rowPos = panelPos + new Vector2(24f, 95f + (i * 44f));
                Rect2 rowRect = new Rect2(rowPos, new Vector2(220f, 38f));
                bool isSelected = (selectedSlot == slots[i]);

                // Multiplying the Color by 0.2 also scales alpha, so the selected fill is a faint,
                // translucent cyan.
                canvas.DrawRect(rowRect, isSelected ? CyanBorderColor * 0.2f : NavyBgColor, true);
                canvas.DrawRect(rowRect, isSelected ? CyanBorderColor : CyanMutedColor, false, 1.0f);

                var eqOpt = rpg.Loadout.GetSlot(slots[i]);
                string label = eqOpt.HasValue ? eqOpt.Value.DisplayName : $"<{slots[i]}>";
                // Labels longer than 24 characters are cut to 24 plus "..", which keeps them
                // inside the 220-wide row.
                if (label.Length > 24) label = label.Substring(0, 24) + "..";

                canvas.DrawString(font, rowPos + new Vector2(8f, 24f), label, HorizontalAlignment.Left, -1, 10, isSelected ? CyanBorderColor : TextWhiteColor);
            }
        }

        /// <summary>
        /// The fill is the color at 20 percent, including alpha, with a 1.5 px outline in the full
        /// color. The text sits at a fixed 14,23 offset, so it is not centred for the given size.
        /// </summary>
        public static void DrawActionButton(Control canvas, Vector2 pos, Vector2 size, string text, Font font, Color color)
        {
            ArgumentNullException.ThrowIfNull(canvas);
            Rect2 rect = new Rect2(pos, size);
            canvas.DrawRect(rect, color * 0.2f, true);
            canvas.DrawRect(rect, color, false, 1.5f);
            canvas.DrawString(font, pos + new Vector2(14f, 23f), text, HorizontalAlignment.Left, -1, 11, color);
        }
    }
}
