/*
 * Shows one tab of an account warehouse vault as a centred 720 × 500 panel with a grid of 6 rows
 * by 8 columns, and turns clicks into close, tab-change and withdraw callbacks. UpdateState copies
 * the chosen tab's slots and the stored credits into fields that _Draw reads. Clicking a tab only
 * moves the highlight and raises TabChanged; the grid keeps its old contents until UpdateState
 * runs again. Mouse motion records the hovered cell, and a later left click withdraws that cell.
 * Input handling and drawing both recompute the panel position from the viewport size, so their
 * geometry must stay identical.
 */
using System;
using System.Globalization;
using Godot;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Client.Hud;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Tactical Account Warehouse Vault Control: draws the tabbed vault slots and raises withdraw, tab and close requests.
/// </summary>
public partial class TacticalWarehouseNode : Control
{
    /// <summary>
    /// Set both by UpdateState, where it is clamped, and by tab clicks. It is passed as the first
    /// argument of WithdrawRequested.
    /// </summary>
    private int _selectedTabIndex;
    private long _storedCredits;
    /// <summary>
    /// 48 = 6 rows × 8 columns, one entry per grid cell, indexed as row × 8 + col.
    /// </summary>
    private readonly InventorySlot[] _displayedSlots = new InventorySlot[48];
    /// <summary>
    /// -1 means no cell is under the cursor; otherwise it is the row-major index into
    /// _displayedSlots.
    /// </summary>
    private int _hoveredSlotIndex = -1;
    /// <summary>
    /// Kept without the panel offset because the tooltip is drawn at control coordinates.
    /// </summary>
    private Vector2 _mousePos = Vector2.Zero;

    private static readonly Color NavyBgColor = new Color(0.039f, 0.078f, 0.141f, 0.96f);
    private static readonly Color CyanBorderColor = new Color(0f, 0.941f, 1f, 0.9f);
    private static readonly Color CyanMutedColor = new Color(0f, 0.941f, 1f, 0.35f);
    private static readonly Color AmberColor = new Color(1f, 0.720f, 0.180f, 0.95f);
    private static readonly Color TextWhiteColor = new Color(0.95f, 0.98f, 1f, 0.95f);

    /// <summary>
    /// Arguments are the tab index and the slot index within that tab.
    /// </summary>
    public Action<int, int>? WithdrawRequested { get; set; }
    public Action<int>? TabChanged { get; set; }
    public Action? CloseRequested { get; set; }

    public override void _Ready()
    {
        // Stop keeps clicks on the panel from reaching controls underneath. The node starts hidden
        // until the host shows it.
        MouseFilter = MouseFilterEnum.Stop;
        Visible = false;
    }

    public void UpdateState(AccountWarehouseVault vault, int activeTabIndex)
    {
        ArgumentNullException.ThrowIfNull(vault);
        // A vault with zero tabs makes the upper bound -1, below the lower bound 0, and Math.Clamp
        // throws in that case.
        _selectedTabIndex = Math.Clamp(activeTabIndex, 0, vault.TabCount - 1);
        _storedCredits = vault.StoredCredits;

        var tab = vault.GetTab(_selectedTabIndex);
        var source = tab.Slots;
        // At most 48 slots are copied; a larger tab shows only its first 48.
        int count = Math.Min(source.Length, _displayedSlots.Length);
        for (int i = 0; i < count; i++) _displayedSlots[i] = source[i];
        QueueRedraw();
    }

    public override void _GuiInput(InputEvent @event)
    {
        var vp = GetViewportRect();
        var size = vp.Size;
        var panelSize = new Vector2(720f, 500f);
        // Centres the panel in the viewport. For a 1920 × 1080 viewport, panelPos is (600, 290).
        var panelPos = (size - panelSize) * 0.5f;

        if (@event is InputEventMouseMotion motion)
        {
            _mousePos = motion.Position;
            var local = motion.Position - panelPos;
            // Hover is tested in panel space, while _mousePos keeps the unshifted position for the
            // tooltip.
            UpdateHover(local);
            return;
        }

        if (@event is InputEventMouseButton btn && btn.Pressed && btn.ButtonIndex == MouseButton.Left)
        {
            var local = btn.Position - panelPos;
            HandleClick(local, panelSize);
        }
    }

    private void UpdateHover(Vector2 local)
    {
        // Clearing the hover first means the 6 px gaps between cells and everything outside the
        // grid leave no cell hovered.
        _hoveredSlotIndex = -1;
        for (int row = 0; row < 6; row++)
        {
            for (int col = 0; col < 8; col++)
            {
                int absIdx = row * 8 + col;
                // Cells are 76 × 50 on an 82 × 56 stride. For example, the local point (120, 160)
                // falls in column 1 (x 112 to 188) and row 1 (y 156 to 206), giving index 9.
                var cellRect = new Rect2(30f + col * 82f, 100f + row * 56f, 76f, 50f);
                if (cellRect.HasPoint(local))
                {
                    _hoveredSlotIndex = absIdx;
                    QueueRedraw();
                    return;
                }
            }
        }
        QueueRedraw();
    }

    private void HandleClick(Vector2 local, Vector2 panelSize)
    {
        // The 25 px square sits near the top-right corner and covers the [X] drawn at panelSize.X
        // - 30.
        var closeRect = new Rect2(panelSize.X - 35f, 10f, 25f, 25f);
        if (closeRect.HasPoint(local))
        {
            CloseRequested?.Invoke();
            AcceptEvent();
            return;
        }

        for (int i = 0; i < 4; i++)
        {
            // These rects must match the tab rects in _Draw, or clicks will miss the drawn tabs.
            var tabRect = new Rect2(30f + i * 160f, 52f, 150f, 32f);
            if (tabRect.HasPoint(local))
            {
                _selectedTabIndex = i;
                TabChanged?.Invoke(i);
                AcceptEvent();
                QueueRedraw();
                return;
            }
        }

        // The withdraw target is the cell recorded by the last motion event, not one recomputed
        // from this click's position.
        if (_hoveredSlotIndex >= 0 && _hoveredSlotIndex < _displayedSlots.Length && !_displayedSlots[_hoveredSlotIndex].IsEmpty)
        {
            WithdrawRequested?.Invoke(_selectedTabIndex, _hoveredSlotIndex);
            AcceptEvent();
        }
    }

    public override void _Draw()
    {
        if (!Visible) return;

        var size = GetViewportRect().Size;
        var panelSize = new Vector2(720f, 500f);
        var panelPos = (size - panelSize) * 0.5f;
        var font = ThemeDB.FallbackFont;

        // Panel Band Frame
        DrawRect(new Rect2(panelPos, panelSize), NavyBgColor);
        DrawRect(new Rect2(panelPos, panelSize), CyanBorderColor, false, 2f);

        string vaultPoolText = string.Format(CultureInfo.InvariantCulture, "VAULT CREDITS: {0:N0} CR", _storedCredits);
        DrawString(font, panelPos + new Vector2(30f, 32f), "SPACEPORT ACCOUNT WAREHOUSE VAULT", HorizontalAlignment.Left, -1f, 14, CyanBorderColor);
        DrawString(font, panelPos + new Vector2(panelSize.X - 250f, 32f), vaultPoolText, HorizontalAlignment.Left, -1f, 12, AmberColor);
        DrawString(font, panelPos + new Vector2(panelSize.X - 30f, 28f), "[X]", HorizontalAlignment.Left, -1f, 12, AmberColor);

        // Tab Bar
        string[] tabs = { "1. GENERAL", "2. ARMORY", "3. MINERALS", "4. SHARED" };
        for (int i = 0; i < 4; i++)
        {
            var tabP = panelPos + new Vector2(30f + i * 160f, 52f);
            var tabR = new Rect2(tabP, new Vector2(150f, 32f));
            bool active = (i == _selectedTabIndex);

            // The active tab uses a faint cyan fill and white text; inactive tabs keep the navy
            // fill and muted text.
            DrawRect(tabR, active ? CyanMutedColor * 0.5f : NavyBgColor);
            DrawRect(tabR, active ? CyanBorderColor : CyanMutedColor, false, 1f);
            DrawString(font, tabP + new Vector2(10f, 21f), tabs[i], HorizontalAlignment.Left, -1f, 11, active ? TextWhiteColor : CyanMutedColor);
        }

        // The grid is drawn before the tooltip so the tooltip appears on top of the cells.
        DrawGridCells(panelPos, font);

        // Tooltip
        if (_hoveredSlotIndex >= 0 && _hoveredSlotIndex < _displayedSlots.Length && !_displayedSlots[_hoveredSlotIndex].IsEmpty)
        {
            var emptyLoadout = FrameLoadout.Empty;
            InventoryCanvasPainter.DrawTooltip(this, _mousePos, font, in _displayedSlots[_hoveredSlotIndex], in emptyLoadout);
        }
    }

    private void DrawGridCells(Vector2 panelPos, Font font)
    {
        int slotSize = 76;
        for (int row = 0; row < 6; row++)
        {
            for (int col = 0; col < 8; col++)
            {
                int absIdx = row * 8 + col;
                var cellP = panelPos + new Vector2(30f + col * 82f, 100f + row * 56f);
                var cellR = new Rect2(cellP, new Vector2(slotSize, 50));

                ref readonly var slot = ref _displayedSlots[absIdx];
                DrawRect(cellR, NavyBgColor);
                if (slot.IsEmpty)
                {
                    DrawRect(cellR, CyanMutedColor * 0.4f, false, 1f);
                }
                else
                {
                    DrawRect(cellR, CyanBorderColor, false, 1.5f);
                    // Names longer than 9 characters are cut to fit the 76 px cell at font size 9.
                    string name = slot.Item.Name.Length > 9 ? slot.Item.Name.Substring(0, 9) : slot.Item.Name;
                    DrawString(font, cellP + new Vector2(4f, 18f), name, HorizontalAlignment.Left, -1f, 9, CyanBorderColor);
                    // Stackable items show their count, and other items show their total weight
                    // rounded to whole kilograms.
                    string qtyText = slot.Item.IsStackable ? $"x{slot.Quantity}" : $"{slot.TotalWeightKg:F0}kg";
                    DrawString(font, cellP + new Vector2(4f, 38f), qtyText, HorizontalAlignment.Left, -1f, 9, TextWhiteColor);
                }
            }
        }
    }
}
