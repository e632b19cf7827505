/*
 * Static drawing helpers that paint one frame of the Tactical Workbench tabs onto a Godot Control
 * canvas, with every position given as an offset from the panel origin. The Reinforce and Enchant
 * tabs share a left column of loadout slot rows and put their details from x = 270. The Factory
 * tab lists recipes on the left and details from x = 290. Values are read from the pilot's
 * loadout, inventory and progression and from the upgrade, salvage and crafting resolvers; the
 * helpers draw and change no state. FindFirstSalvageSlot is public so that the Salvage preview and
 * any caller that acts on it pick the same inventory slot.
 */
using System;
using BeltaZa.PeldaTor.Core.Crafting;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Progression;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes
{
    /// <summary>
    /// Drawing renderer for the Reinforce, Enchant, Factory & Salvage tabs inside Tactical Workbench.
    /// </summary>
    internal static class TacticalWorkbenchTabRenderer
    {
        /// <summary>
        /// Selected rows are filled with CyanBorderColor * 0.2f; Godot's Color-by-float product
        /// scales alpha too, so that fill is (0, 0.188, 0.2, 0.18), a faint tint over the panel.
        /// </summary>
        private static readonly Color NavyBgColor = new Color(0.039f, 0.078f, 0.141f, 0.96f);
        private static readonly Color CyanBorderColor = new Color(0f, 0.941f, 1.0f, 0.9f);
        private static readonly Color CyanMutedColor = new Color(0f, 0.941f, 1.0f, 0.35f);
        private static readonly Color AmberColor = new Color(1f, 0.72f, 0.18f, 0.95f);
        private static readonly Color TextWhiteColor = new Color(0.95f, 0.98f, 1.0f, 0.95f);

        /// <summary>
        /// Throws ArgumentNullException for a null canvas or rpg, while workbench may be null,
        /// which only drops the pity note; font is passed on unchecked.
        /// </summary>
        public static void DrawReinforceTab(Control canvas, Vector2 panelPos, Font font, PilotRpgCoordinator rpg, PilotWorkbenchCoordinator? workbench, EquipmentSlotKind selectedSlot)
        {
            ArgumentNullException.ThrowIfNull(canvas);
            ArgumentNullException.ThrowIfNull(rpg);

            DrawSlotSelector(canvas, panelPos, font, rpg, selectedSlot);

            // Right details panel
            var eqOpt = rpg.Loadout.GetSlot(selectedSlot);
            // Starts the details column right of the slot rows, which end at x = 24 + 220 = 244.
            float detailsX = 270f;
            if (!eqOpt.HasValue)
            {
                canvas.DrawString(font, panelPos + new Vector2(detailsX, 120f), "NO EQUIPMENT MOUNTED IN SELECTED SLOT", HorizontalAlignment.Left, -1, 12, AmberColor);
            }
            else
            {
                var eq = eqOpt.Value;
                canvas.DrawString(font, panelPos + new Vector2(detailsX, 120f), $"ITEM: {eq.DisplayName}", HorizontalAlignment.Left, -1, 12, CyanBorderColor);
                // The "/ 15" denominator is a fixed literal in this string and is not read from
                // the resolver.
                canvas.DrawString(font, panelPos + new Vector2(detailsX, 150f), $"CURRENT REINFORCEMENT: +{eq.UpgradeLevel} / {15}", HorizontalAlignment.Left, -1, 12, TextWhiteColor);

                float successChance = ItemUpgradeResolver.GetSuccessChance(eq.UpgradeLevel);
                // The lifted comparison gives false for a null workbench, so no note is shown;
                // with 4 or more consecutive failures the note is appended, but the percentage
                // shown still comes from GetSuccessChance alone.
                string pityNote = (workbench?.ConsecutiveUpgradeFailures >= 4) ? " [PITY GUARANTEED]" : string.Empty;
                // P0 rounds to a whole percentage in the current culture, e.g. 0.35 shows as 35 %;
                // only chances strictly above 0.5 are cyan, so exactly 50 % is amber.
                canvas.DrawString(font, panelPos + new Vector2(detailsX, 180f), $"SUCCESS CHANCE: {successChance:P0}{pityNote}", HorizontalAlignment.Left, -1, 12, successChance > 0.5f ? CyanBorderColor : AmberColor);

                // Costs
                ItemUpgradeResolver.GetUpgradeCost(eq.UpgradeLevel, out uint oreId, out int oreCost, out uint scrapId, out int scrapCost);

                // Inventory totals for the two item ids the resolver returned, compared below
                // against the costs to colour each line.
                int playerOre = rpg.Inventory.CountItem(oreId);
                int playerScrap = rpg.Inventory.CountItem(scrapId);

                canvas.DrawString(font, panelPos + new Vector2(detailsX, 220f), "REQUIRED MINERALS:", HorizontalAlignment.Left, -1, 11, CyanBorderColor);
                // The ore line is drawn even when oreCost is 0, while the scrap line below only
                // appears for a positive scrap cost.
                canvas.DrawString(font, panelPos + new Vector2(detailsX, 245f), $"- Refined Titanium Ore: {oreCost} (Available: {playerOre})", HorizontalAlignment.Left, -1, 11, playerOre >= oreCost ? TextWhiteColor : AmberColor);
                if (scrapCost > 0)
                {
                    canvas.DrawString(font, panelPos + new Vector2(detailsX, 270f), $"- Hyper-Alloy Scrap: {scrapCost} (Available: {playerScrap})", HorizontalAlignment.Left, -1, 11, playerScrap >= scrapCost ? TextWhiteColor : AmberColor);
                }

                // Action upgrade button
                DrawActionButton(canvas, panelPos + new Vector2(300f, 380f), new Vector2(200f, 36f), "[UPGRADE HARDWARE]", font, CyanBorderColor);
            }
        }

        /// <summary>
        /// Throws ArgumentNullException for a null canvas or rpg; previews the lowest-index
        /// inventory slot holding equipment.
        /// </summary>
        public static void DrawSalvageTab(Control canvas, Vector2 panelPos, Font font, PilotRpgCoordinator rpg)
        {
            ArgumentNullException.ThrowIfNull(canvas);
            ArgumentNullException.ThrowIfNull(rpg);

            canvas.DrawString(font, panelPos + new Vector2(24f, 120f), "DISASSEMBLY & SCRAP RECYCLING", HorizontalAlignment.Left, -1, 12, CyanBorderColor);
            canvas.DrawString(font, panelPos + new Vector2(24f, 150f), "Deconstruct obsolete equipment in inventory into raw crafting minerals.", HorizontalAlignment.Left, -1, 11, TextWhiteColor);

            // Look for first disassemblable item in inventory
            int targetIdx = FindFirstSalvageSlot(rpg);

            if (targetIdx >= 0)
            {
                var slot = rpg.Inventory.GetSlot(targetIdx);
                // EquipmentData has a value here because FindFirstSalvageSlot only returns indexes
                // of non-empty slots whose item carries equipment data.
                EquipmentItem eq = slot.Item.EquipmentData!.Value;
                SalvageYield yieldData = ItemSalvageResolver.ComputeSalvageYield(in eq);

                canvas.DrawString(font, panelPos + new Vector2(24f, 210f), $"SELECTED SCRAP: {eq.DisplayName}", HorizontalAlignment.Left, -1, 12, AmberColor);
                // Lists all four yield counts in a fixed order, including any that are zero.
                canvas.DrawString(font, panelPos + new Vector2(24f, 240f), $"ESTIMATED YIELD: {yieldData.TitaniumOre} Ores, {yieldData.HyperAlloyScrap} Scrap, {yieldData.AdvancedMicrochips} Chips, {yieldData.PlasmaEnergyCores} Cores", HorizontalAlignment.Left, -1, 11, CyanBorderColor);

                // Trigger salvage button
                DrawActionButton(canvas, panelPos + new Vector2(24f, 320f), new Vector2(220f, 36f), "[DISASSEMBLE GEAR]", font, AmberColor);
            }
            else
            {
                // Without equipment in the inventory no yield line and no button are drawn.
                canvas.DrawString(font, panelPos + new Vector2(24f, 210f), "NO DECONSTRUCTIBLE EQUIPMENT IN CARGO HOLD", HorizontalAlignment.Left, -1, 12, CyanMutedColor);
            }
        }

        /// <summary>
        /// Draws one frame of the Enchant tab: the slot list on the left (shared with Reinforce)
        /// and the first six enchant cards from x = 270 on the right, with the apply button below
        /// them. Like the Reinforce tab it only draws; clicks are handled by the workbench node.
        /// </summary>
        public static void DrawEnchantTab(Control canvas, Vector2 panelPos, Font font, PilotRpgCoordinator rpg, EquipmentSlotKind selectedSlot, int selectedCardIndex)
        {
            ArgumentNullException.ThrowIfNull(canvas);
            ArgumentNullException.ThrowIfNull(rpg);

            DrawSlotSelector(canvas, panelPos, font, rpg, selectedSlot);

            // Card rows use the same 44 px pitch and the same six-row limit as the card hit-test in
            // TacticalWorkbenchNode.
            ReadOnlySpan<EnchantCardDefinition> cards = EnchantCardCatalog.AllCards;
            float detailsX = 270f;
            // A catalog with fewer than six cards draws fewer rows and an empty one draws none;
            // rows run from y 95 to 95 + 5 × 44 = 315.
            for (int i = 0; i < Math.Min(6, cards.Length); i++)
            {
                EnchantCardDefinition card = cards[i];
                Vector2 rowPos = panelPos + new Vector2(detailsX, 95f + (i * 44f));
                Rect2 rowRect = new Rect2(rowPos, new Vector2(380f, 38f));
                // A selectedCardIndex outside 0..5, such as -1, highlights no row.
                bool isSelected = i == selectedCardIndex;

                canvas.DrawRect(rowRect, isSelected ? CyanBorderColor * 0.2f : NavyBgColor, true);
                canvas.DrawRect(rowRect, isSelected ? CyanBorderColor : CyanMutedColor, false, 1.0f);

                // Kind and Rarity are shown by their enum names in upper case, after the card id
                // in brackets.
                string title = $"[{card.CardId}] {card.Name.ToUpperInvariant()} ({card.Kind.ToString().ToUpperInvariant()}) // {card.Rarity.ToString().ToUpperInvariant()}";
                canvas.DrawString(font, rowPos + new Vector2(8f, 15f), title, HorizontalAlignment.Left, -1, 10, isSelected ? CyanBorderColor : TextWhiteColor);
                // The second row line is the signed modifier summary in amber.
                canvas.DrawString(font, rowPos + new Vector2(8f, 31f), FormatCardModifiers(card.Modifiers), HorizontalAlignment.Left, -1, 10, AmberColor);
            }

            // As on the Reinforce tab, an empty slot shows only the amber notice and no button.
            var eqOpt = rpg.Loadout.GetSlot(selectedSlot);
            // The notice and target line sit at y 440, below the last card row (ending at 353) and
            // the button (380 to 416).
            if (!eqOpt.HasValue)
            {
                canvas.DrawString(font, panelPos + new Vector2(detailsX, 440f), "NO EQUIPMENT MOUNTED IN SELECTED SLOT", HorizontalAlignment.Left, -1, 12, AmberColor);
            }
            else
            {
                // A prefix card replaces the item's prefix and a suffix card its suffix; the display
                // name shows both.
                DrawActionButton(canvas, panelPos + new Vector2(300f, 380f), new Vector2(200f, 36f), "[APPLY ENCHANT CARD]", font, CyanBorderColor);
                canvas.DrawString(font, panelPos + new Vector2(detailsX, 440f), $"TARGET: {eqOpt.Value.DisplayName}", HorizontalAlignment.Left, -1, 12, CyanBorderColor);
            }
        }

        /// <summary>
        /// Draws one frame of the Factory tab: every blueprint of the crafting catalog on the left
        /// and, from x = 290, the selected blueprint's output and the materials the factory checks,
        /// with the manufacture button below them. Clicks are handled by the workbench node.
        /// </summary>
        public static void DrawFactoryTab(Control canvas, Vector2 panelPos, Font font, PilotRpgCoordinator rpg, int selectedRecipeIndex)
        {
            ArgumentNullException.ThrowIfNull(canvas);
            ArgumentNullException.ThrowIfNull(rpg);

            // Rows use the 55 px pitch and 240 x 48 size of the recipe hit-test in
            // TacticalWorkbenchNode.
            ReadOnlySpan<CraftingRecipe> recipes = FactoryCraftingCatalog.AllRecipes;
            // Read once per frame and used both for the row colours and for the details and
            // CanCraft check.
            int pilotLevel = rpg.Progression.Level;
            // All recipes are drawn with no row cap, 55 px apart, e.g. index 3 at y 95 + 165 =
            // 260.
            for (int i = 0; i < recipes.Length; i++)
            {
                CraftingRecipe entry = recipes[i];
                Vector2 rowPos = panelPos + new Vector2(24f, 95f + (i * 55f));
                Rect2 rowRect = new Rect2(rowPos, new Vector2(240f, 48f));
                bool isSelected = i == selectedRecipeIndex;

                canvas.DrawRect(rowRect, isSelected ? CyanBorderColor * 0.2f : NavyBgColor, true);
                canvas.DrawRect(rowRect, isSelected ? CyanBorderColor : CyanMutedColor, false, 1.0f);

                string label = entry.Name;
                // Names longer than 30 characters are cut to 30 and get "..", giving 32
                // characters.
                if (label.Length > 30) label = label.Substring(0, 30) + "..";
                canvas.DrawString(font, rowPos + new Vector2(8f, 19f), label, HorizontalAlignment.Left, -1, 10, isSelected ? CyanBorderColor : TextWhiteColor);
                // The level line turns amber while the pilot is below the recipe's required level.
                canvas.DrawString(font, rowPos + new Vector2(8f, 38f), $"LV {entry.RequiredPilotLevel} // {entry.OutputItem.Rarity.ToString().ToUpperInvariant()}", HorizontalAlignment.Left, -1, 10, pilotLevel >= entry.RequiredPilotLevel ? CyanMutedColor : AmberColor);
            }

            // An index outside the catalog, such as -1, shows only the notice: no details,
            // material lines or button.
            if (selectedRecipeIndex < 0 || selectedRecipeIndex >= recipes.Length)
            {
                canvas.DrawString(font, panelPos + new Vector2(290f, 120f), "NO BLUEPRINT SELECTED", HorizontalAlignment.Left, -1, 12, CyanMutedColor);
                return;
            }

            CraftingRecipe recipe = recipes[selectedRecipeIndex];
            float detailsX = 290f;
            canvas.DrawString(font, panelPos + new Vector2(detailsX, 120f), $"BLUEPRINT: {recipe.Name}", HorizontalAlignment.Left, -1, 12, CyanBorderColor);
            canvas.DrawString(font, panelPos + new Vector2(detailsX, 150f), $"OUTPUT: {recipe.OutputItem.SlotKind} // {recipe.OutputItem.Rarity}", HorizontalAlignment.Left, -1, 11, TextWhiteColor);
            canvas.DrawString(font, panelPos + new Vector2(detailsX, 175f), $"REQUIRED PILOT LEVEL: {recipe.RequiredPilotLevel} (Current: {pilotLevel})", HorizontalAlignment.Left, -1, 11, pilotLevel >= recipe.RequiredPilotLevel ? TextWhiteColor : AmberColor);

            canvas.DrawString(font, panelPos + new Vector2(detailsX, 210f), "REQUIRED MINERALS:", HorizontalAlignment.Left, -1, 11, CyanBorderColor);
            // Only the materials FactoryCraftingResolver checks and consumes are listed, each
            // skipped at zero; as on the Reinforce tab a shortfall turns its line amber.
            float lineY = 235f;
            // The column origin has y = 0, so lineY is an absolute offset from the panel; with
            // only ore and chips required they land at y 235 and 260.
            DrawMaterialLine(canvas, panelPos + new Vector2(detailsX, 0f), font, rpg, "Refined Titanium Ore", FactoryCraftingResolver.TitaniumOreItemId, recipe.RequiredTitaniumOre, ref lineY);
            DrawMaterialLine(canvas, panelPos + new Vector2(detailsX, 0f), font, rpg, "Hyper-Alloy Scrap", FactoryCraftingResolver.HyperAlloyItemId, recipe.RequiredHyperAlloy, ref lineY);
            DrawMaterialLine(canvas, panelPos + new Vector2(detailsX, 0f), font, rpg, "Advanced Microchip", FactoryCraftingResolver.MicrochipItemId, recipe.RequiredMicrochips, ref lineY);
            DrawMaterialLine(canvas, panelPos + new Vector2(detailsX, 0f), font, rpg, "Plasma Energy Core", FactoryCraftingResolver.EnergyCoreItemId, recipe.RequiredEnergyCores, ref lineY);
            // A zero token item id skips the line; a non-zero id with a zero requirement is still
            // skipped inside DrawMaterialLine.
            if (recipe.EventTokenItemId != 0u)
            {
                DrawMaterialLine(canvas, panelPos + new Vector2(detailsX, 0f), font, rpg, "Event Token", recipe.EventTokenItemId, recipe.RequiredEventTokens, ref lineY);
            }

            // The button is cyan only when CanCraft accepts the recipe for this inventory and
            // level, and amber otherwise.
            bool canCraft = FactoryCraftingResolver.CanCraft(in recipe, rpg.Inventory, pilotLevel);
            DrawActionButton(canvas, panelPos + new Vector2(300f, 380f), new Vector2(200f, 36f), "[MANUFACTURE]", font, canCraft ? CyanBorderColor : AmberColor);
        }

        /// <summary>
        /// Draws one material line at lineY below the column origin and moves lineY to the next
        /// row; a zero requirement draws nothing and keeps the row free.
        /// </summary>
        private static void DrawMaterialLine(Control canvas, Vector2 columnPos, Font font, PilotRpgCoordinator rpg, string materialName, uint itemId, int required, ref float lineY)
        {
            // Negative requirements are skipped the same way as zero, so lineY does not advance.
            if (required <= 0) return;

            int available = rpg.Inventory.CountItem(itemId);
            canvas.DrawString(font, columnPos + new Vector2(0f, lineY), $"- {materialName}: {required} (Available: {available})", HorizontalAlignment.Left, -1, 11, available >= required ? TextWhiteColor : AmberColor);
            lineY += 25f;
        }

        /// <summary>
        /// Lists the card's non-zero stat changes, signed, e.g. "DMG +30  DEF -10".
        /// </summary>
        private static string FormatCardModifiers(EquipmentStats mods)
        {
            // Sized for the six stats checked below.
            var parts = new System.Collections.Generic.List<string>(6);
            // The "+0;-0" format rounds to a whole number and always shows a sign, e.g. 29.6 gives
            // "+30" and -10 gives "-10".
            if (mods.BonusDamage != 0f) parts.Add($"DMG {mods.BonusDamage:+0;-0}");
            if (mods.BonusDefense != 0f) parts.Add($"DEF {mods.BonusDefense:+0;-0}");
            if (mods.BonusMaxHull != 0f) parts.Add($"HULL {mods.BonusMaxHull:+0;-0}");
            if (mods.BonusMaxShield != 0f) parts.Add($"SHIELD {mods.BonusMaxShield:+0;-0}");
            if (mods.BonusEvasion != 0f) parts.Add($"EVA {mods.BonusEvasion:+0;-0}");
            if (mods.BonusAfterburnerSpeed != 0f) parts.Add($"AB SPD {mods.BonusAfterburnerSpeed:+0;-0}");
            // Entries are joined by two spaces; with no non-zero stat the fixed placeholder is
            // returned instead.
            return parts.Count > 0 ? string.Join("  ", parts) : "NO STAT MODIFIERS";
        }

        /// <summary>
        /// Index of the inventory slot the Salvage tab previews and the disassemble button acts
        /// on, or -1 when the hold carries no equipment.
        /// </summary>
        public static int FindFirstSalvageSlot(PilotRpgCoordinator rpg)
        {
            ArgumentNullException.ThrowIfNull(rpg);

            // Scans upward from slot 0, so the lowest-index slot with equipment wins; a zero or
            // negative Capacity returns -1.
            for (int i = 0; i < rpg.Inventory.Capacity; i++)
            {
                var item = rpg.Inventory.GetSlot(i);
                // IsEmpty is checked first so the equipment test only runs on occupied slots.
                if (!item.IsEmpty && item.Item.EquipmentData.HasValue)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Draws the seven loadout rows; rpg is not null-checked here because both callers check it
        /// first.
        /// </summary>
        private static void DrawSlotSelector(Control canvas, Vector2 panelPos, Font font, PilotRpgCoordinator rpg, EquipmentSlotKind selectedSlot)
        {
            // This order sets the row order: StandardPrimaryWeapon in row 0 at y 95, and each next
            // row 44 lower, so AccessoryCountermeasure sits at y 359. It must match the slot list
            // that TacticalWorkbenchNode hit-tests.
            EquipmentSlotKind[] slots = {
                EquipmentSlotKind.StandardPrimaryWeapon, EquipmentSlotKind.AdvancedSecondaryWeapon,
                EquipmentSlotKind.EngineThruster, EquipmentSlotKind.ArmorPlating,
                EquipmentSlotKind.RadarAvionics, EquipmentSlotKind.CpuComputer,
                EquipmentSlotKind.AccessoryCountermeasure
            };

            for (int i = 0; i < slots.Length; i++)
            {
                Vector2 rowPos = panelPos + new Vector2(24f, 95f + (i * 44f));
                // Rows are 38 px tall on a 44 px pitch, leaving a 6 px gap between them.
                Rect2 rowRect = new Rect2(rowPos, new Vector2(220f, 38f));
                bool isSelected = (selectedSlot == slots[i]);

                canvas.DrawRect(rowRect, isSelected ? CyanBorderColor * 0.2f : NavyBgColor, true);
                canvas.DrawRect(rowRect, isSelected ? CyanBorderColor : CyanMutedColor, false, 1.0f);

                var eqOpt = rpg.Loadout.GetSlot(slots[i]);
                // An empty slot shows its enum name in angle brackets, e.g. "<ArmorPlating>".
                string label = eqOpt.HasValue ? eqOpt.Value.DisplayName : $"<{slots[i]}>";
                // Labels longer than 24 characters are cut to 24 and get "..".
                if (label.Length > 24) label = label.Substring(0, 24) + "..";

                canvas.DrawString(font, rowPos + new Vector2(8f, 24f), label, HorizontalAlignment.Left, -1, 10, isSelected ? CyanBorderColor : TextWhiteColor);
            }
        }

        /// <summary>
        /// Fills the rectangle with the colour at one fifth strength, outlines it at full colour
        /// 1.5 px wide and insets the text by 14, 23; only canvas is null-checked.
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
