/*
 * A Godot control that draws a centered 680x520 workbench panel with four tabs and turns left
 * clicks into requests raised through the Action properties, which a host subscribes to.
 * Synchronize supplies the coordinators; until it is called, nothing is drawn and no action button
 * raises a request, because both paths return early while the RPG coordinator is null. Input
 * converts the mouse position to panel-local coordinates and tests it against fixed rectangles
 * that mirror those drawn here and by TacticalWorkbenchTabRenderer. A layout change must therefore
 * be made in both places. The selected slot, card and recipe persist across tab switches and are
 * read by both input handling and drawing.
 */
using System;
using Godot;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.Crafting;

namespace BeltaZa.PeldaTor.Client.Nodes
{
    public partial class TacticalWorkbenchNode : Control
    {
        // Style Palette
        private static readonly Color NavyBgColor = new Color(0.039f, 0.078f, 0.141f, 0.96f);
        private static readonly Color CyanBorderColor = new Color(0f, 0.941f, 1f, 0.9f);
        private static readonly Color CyanMutedColor = new Color(0f, 0.941f, 1f, 0.35f);
        private static readonly Color AmberColor = new Color(1f, 0.72f, 0.18f, 0.95f);
        private static readonly Color TextWhiteColor = new Color(0.95f, 0.98f, 1f, 0.95f);

        // Tab State
        private int _activeTab = 0; // 0 = Reinforce, 1 = Enchant, 2 = Factory, 3 = Salvage
        /// <summary>
        /// The Reinforce and Enchant tabs share this slot, so a slot picked on one tab stays
        /// selected on the other.
        /// </summary>
        private EquipmentSlotKind _selectedSlot = EquipmentSlotKind.StandardPrimaryWeapon;
        /// <summary>
        /// Index into EnchantCardCatalog.AllCards. Clicks can only set 0 to 5, and the value is
        /// checked against the catalog length before it is used.
        /// </summary>
        private int _selectedCardIndex = 0;
        private int _selectedRecipeIndex = 0;
        private string _statusBanner = string.Empty;
        private Color _statusBannerColor = CyanBorderColor;

        // Dependencies
        private PilotRpgCoordinator? _rpg;
        private PilotWorkbenchCoordinator? _workbench;

        // Events
        public Action<EquipmentSlotKind, bool>? UpgradeRequested { get; set; }
        /// <summary>
        /// The uint is the card's CardId taken from the catalog entry, not the selection index.
        /// </summary>
        public Action<EquipmentSlotKind, uint>? EnchantRequested { get; set; }
        public Action<uint>? CraftRequested { get; set; }
        /// <summary>
        /// The int is the index returned by TacticalWorkbenchTabRenderer.FindFirstSalvageSlot.
        /// </summary>
        public Action<int>? SalvageRequested { get; set; }
        public Action? CloseRequested { get; set; }

        public override void _Ready()
        {
            // Stop makes this control consume mouse clicks so they do not reach nodes behind the
            // panel. It starts hidden until a host sets Visible.
            MouseFilter = MouseFilterEnum.Stop;
            Visible = false;
        }

        public void Synchronize(PilotRpgCoordinator rpg, PilotWorkbenchCoordinator workbench)
        {
            _rpg = rpg;
            _workbench = workbench;
            QueueRedraw();
        }

        public void SetStatusBanner(string message, Color color)
        {
            _statusBanner = message;
            _statusBannerColor = color;
            QueueRedraw();
        }

        public override void _GuiInput(InputEvent @event)
        {
            // Only the press of the left button is handled; releases and other buttons pass
            // through.
            if (@event is InputEventMouseButton mb && mb.Pressed && mb.ButtonIndex == MouseButton.Left)
            {
                Vector2 viewportSize = GetViewportRect().Size;
                Vector2 panelSize = new Vector2(680, 520);
                // The panel is centered in the viewport. For example, a 1280x720 viewport gives a
                // panelStart of (300,100).
                Vector2 panelStart = (viewportSize - panelSize) * 0.5f;

                // Continuing the example, a click at (960,115) becomes local (660,15), which falls
                // inside the close rectangle spanning x 645 to 670 and y 10 to 35.
                Vector2 local = mb.Position - panelStart;

                // Close Button
                Rect2 closeBtn = new Rect2(panelSize.X - 35, 10, 25, 25);
                if (closeBtn.HasPoint(local))
                {
                    CloseRequested?.Invoke();
                    AcceptEvent();
                    return;
                }

                // Tab Buttons
                for (int i = 0; i < 4; i++)
                {
                    // Tabs are 145 wide and start every 155 pixels, leaving a 10-pixel gap. Tab 2
                    // spans x 334 to 479.
                    Rect2 tabRect = new Rect2(24 + (i * 155), 48, 145, 30);
                    if (tabRect.HasPoint(local))
                    {
                        _activeTab = i;
                        // Switching tabs clears any feedback from the previous tab's action.
                        _statusBanner = string.Empty;
                        AcceptEvent();
                        QueueRedraw();
                        return;
                    }
                }

                // Clicks that hit neither the close button nor a tab fall through to the active
                // tab's controls.
                HandleTabClicks(local);
            }
        }

        private void HandleTabClicks(Vector2 local)
        {
            if (_activeTab == 0 || _activeTab == 1)
            {
                // Subsystem / Card Slot selector (left column)
                HandleSlotSelectorClick(local);
            }

            if (_activeTab == 1)
            {
                // Rune / Card selector
                HandleCardSelectorClick(local);
            }

            if (_activeTab == 2)
            {
                // Blueprint selector
                HandleRecipeSelectorClick(local);
            }

            // This runs for every tab after the selectors. For the Reinforce, Enchant and Factory
            // tabs, the selector columns (x up to 264, or card rows starting at x 270 and ending
            // above y 353) never overlap the action button at x 300 to 500, y 380 to 416.
            HandleActionButtonClick(local);
        }

        /// <summary>
        /// Raises the active tab's request when its action button is clicked. The rectangles match
        /// the buttons TacticalWorkbenchTabRenderer draws, and a request is raised only while the
        /// tab draws its button.
        /// </summary>
        private void HandleActionButtonClick(Vector2 local)
        {
            // Before Synchronize, no request can be raised.
            if (_rpg == null) return;

            if (_activeTab == 3)
            {
                // The disassemble button acts on the item the Salvage tab previews.
                Rect2 salvageBtn = new Rect2(24, 320, 220, 36);
                // A negative index means there is nothing to salvage, so the button does nothing.
                int salvageIdx = TacticalWorkbenchTabRenderer.FindFirstSalvageSlot(_rpg);
                if (salvageIdx >= 0 && salvageBtn.HasPoint(local))
                {
                    SalvageRequested?.Invoke(salvageIdx);
                }
                // The Salvage tab uses its own button only and never checks the shared action
                // button.
                return;
            }

            Rect2 actionBtn = new Rect2(300, 380, 200, 36);
            if (!actionBtn.HasPoint(local)) return;

            if (_activeTab == 0)
            {
                // The workbench has no protection-card control, so upgrades are requested
                // without one.
                if (_rpg.Loadout.GetSlot(_selectedSlot).HasValue)
                {
                    UpgradeRequested?.Invoke(_selectedSlot, false);
                }
            }
            else if (_activeTab == 1)
            {
                ReadOnlySpan<EnchantCardDefinition> cards = EnchantCardCatalog.AllCards;
                if (_rpg.Loadout.GetSlot(_selectedSlot).HasValue && _selectedCardIndex < cards.Length)
                {
                    // The slot must hold an item, and the stored index is bounds-checked because
                    // the catalog could have fewer cards than the index allows.
                    EnchantRequested?.Invoke(_selectedSlot, cards[_selectedCardIndex].CardId);
                }
            }
            else if (_activeTab == 2)
            {
                ReadOnlySpan<CraftingRecipe> recipes = FactoryCraftingCatalog.AllRecipes;
                if (_selectedRecipeIndex < recipes.Length)
                {
                    CraftRequested?.Invoke(recipes[_selectedRecipeIndex].RecipeId);
                }
            }
        }

        private void HandleSlotSelectorClick(Vector2 local)
        {
            // The array order fixes the row order: row i sits at y 95 + 44i and is 38 tall. The
            // seventh row ends at y 397.
            EquipmentSlotKind[] slots = new[] {
                EquipmentSlotKind.StandardPrimaryWeapon, EquipmentSlotKind.AdvancedSecondaryWeapon, EquipmentSlotKind.EngineThruster,
                EquipmentSlotKind.ArmorPlating, EquipmentSlotKind.RadarAvionics, EquipmentSlotKind.CpuComputer,
                EquipmentSlotKind.AccessoryCountermeasure
            };

            for (int i = 0; i < slots.Length; i++)
            {
                Rect2 rect = new Rect2(24, 95 + (i * 44), 220, 38);
                if (rect.HasPoint(local))
                {
                    _selectedSlot = slots[i];
                    QueueRedraw();
                    return;
                }
            }
        }

        private void HandleCardSelectorClick(Vector2 local)
        {
            ReadOnlySpan<EnchantCardDefinition> cards = EnchantCardCatalog.AllCards;
            // Only the first six catalog cards get clickable rows, 44 pixels apart.
            for (int i = 0; i < Math.Min(6, cards.Length); i++)
            {
                Rect2 rect = new Rect2(270, 95 + (i * 44), 380, 38);
                if (rect.HasPoint(local))
                {
                    _selectedCardIndex = i;
                    QueueRedraw();
                    return;
                }
            }
        }

        private void HandleRecipeSelectorClick(Vector2 local)
        {
            ReadOnlySpan<CraftingRecipe> recipes = FactoryCraftingCatalog.AllRecipes;
            for (int i = 0; i < recipes.Length; i++)
            {
                // Recipe rows are 55 pixels apart and 48 tall. Every catalog recipe gets a row,
                // with no cap.
                Rect2 rect = new Rect2(24, 95 + (i * 55), 240, 48);
                if (rect.HasPoint(local))
                {
                    _selectedRecipeIndex = i;
                    QueueRedraw();
                    return;
                }
            }
        }

        public override void _Draw()
        {
            // Nothing is drawn while the control is hidden or before Synchronize has supplied the
            // RPG coordinator.
            if (!Visible || _rpg == null) return;

            Vector2 viewportSize = GetViewportRect().Size;
            Vector2 panelSize = new Vector2(680, 520);
            // This must stay identical to the geometry in _GuiInput, or clicks will not line up
            // with what is drawn.
            Vector2 panelStart = (viewportSize - panelSize) * 0.5f;

            Font font = ThemeDB.FallbackFont;
            DrawRect(new Rect2(panelStart, panelSize), NavyBgColor);
            // The outline is drawn after the fill so that the 2-pixel border stays visible.
            DrawRect(new Rect2(panelStart, panelSize), CyanBorderColor, false, 2.0f);

            DrawString(font, panelStart + new Vector2(24, 30), "ZENTRIX WORKBENCH // ENCHANTING, UPGRADES & FACTORY", HorizontalAlignment.Left, -1, 13, CyanBorderColor);
            // The [X] label is placed over the close rectangle tested in _GuiInput.
            DrawString(font, panelStart + new Vector2(panelSize.X - 30, 26), "[X]", HorizontalAlignment.Left, -1, 12, AmberColor);

            string[] tabs = new[] { "[1] REINFORCE", "[2] ENCHANT", "[3] FACTORY", "[4] SALVAGE" };
            for (int i = 0; i < 4; i++)
            {
                Vector2 btnPos = panelStart + new Vector2(24 + (i * 155), 48);
                Rect2 rect = new Rect2(btnPos, new Vector2(145, 30));
                bool isActive = _activeTab == i;
                // Multiplying a Color by 0.25 scales alpha too, so the active tab gets a faint
                // translucent cyan fill.
                DrawRect(rect, isActive ? CyanBorderColor * 0.25f : NavyBgColor);
                DrawRect(rect, isActive ? CyanBorderColor : CyanMutedColor, false, 1.0f);
                DrawString(font, btnPos + new Vector2(12, 20), tabs[i], HorizontalAlignment.Left, -1, 11, isActive ? CyanBorderColor : TextWhiteColor);
            }

            if (_activeTab == 0)
            {
                // Only the Reinforce tab receives the workbench coordinator, which may still be
                // null.
                TacticalWorkbenchTabRenderer.DrawReinforceTab(this, panelStart, font, _rpg, _workbench, _selectedSlot);
            }
            else if (_activeTab == 1)
            {
                TacticalWorkbenchTabRenderer.DrawEnchantTab(this, panelStart, font, _rpg, _selectedSlot, _selectedCardIndex);
            }
            else if (_activeTab == 2)
            {
                TacticalWorkbenchTabRenderer.DrawFactoryTab(this, panelStart, font, _rpg, _selectedRecipeIndex);
            }
            else
            {
                // This else branch handles tab 3 and any other value of _activeTab.
                TacticalWorkbenchTabRenderer.DrawSalvageTab(this, panelStart, font, _rpg);
            }

            // Feedback banner
            if (!string.IsNullOrEmpty(_statusBanner))
            {
                // The banner sits in the bottom band of the panel. It is replaced by
                // SetStatusBanner and cleared when the tab changes.
                DrawString(font, panelStart + new Vector2(24, 495), _statusBanner, HorizontalAlignment.Left, -1, 12, _statusBannerColor);
            }
        }
    }
}
