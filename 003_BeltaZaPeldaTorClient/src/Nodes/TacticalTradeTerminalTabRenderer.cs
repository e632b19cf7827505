/*
 * Draws the spaceport trade terminal onto a Godot Control supplied by the caller. It draws a frame
 * with a header, the credits and four tabs, then the body of one tab: the buy list, the sell list,
 * services, or peer-to-peer trade. Godot accepts these draw calls only during the control's draw
 * notification, so callers run them from there. Every position is in panel space and is offset by
 * panelPos. The list row geometry and the action button rect are exposed so click handlers can
 * hit-test the same rows. Both the sell list and GetSellSlotIndexAtRow skip empty slots, so row n
 * maps to the same inventory slot in drawing and in hit-testing.
 */
using System;
using Godot;
using BeltaZa.PeldaTor.Core.Trading;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Client.Hud;

namespace BeltaZa.PeldaTor.Client.Nodes;

internal static class TacticalTradeTerminalTabRenderer
{
    /// <summary>
    /// The same five colours are declared in TacticalWarehouseNode, so changing them here alone
    /// makes the two panels differ.
    /// </summary>
    private static readonly Color NavyBgColor = new Color(0.039f, 0.078f, 0.141f, 0.96f);
    private static readonly Color CyanBorderColor = new Color(0f, 0.941f, 1f, 0.9f);
    private static readonly Color CyanMutedColor = new Color(0f, 0.941f, 1f, 0.35f);
    private static readonly Color AmberColor = new Color(1f, 0.720f, 0.180f, 0.95f);
    private static readonly Color TextWhiteColor = new Color(0.95f, 0.98f, 1f, 0.95f);

    /// <summary>
    /// activeTab is 0 to 3 for the four tabs; any other value leaves every tab unhighlighted.
    /// Credits are grouped with N0 in the current culture.
    /// </summary>
    public static void DrawFrameAndTabs(Control canvas, Vector2 panelPos, Vector2 panelSize, Font font, int activeTab, long credits)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        canvas.DrawRect(new Rect2(panelPos, panelSize), NavyBgColor);
        canvas.DrawRect(new Rect2(panelPos, panelSize), CyanBorderColor, false, 2f);

        canvas.DrawString(font, panelPos + new Vector2(24f, 30f), "SPACEPORT LOGISTICS TERMINAL // TRADING & SERVICES", HorizontalAlignment.Left, -1f, 13, CyanBorderColor);
        // The credits text and the [X] marker are placed relative to the right edge, so they stay
        // right-aligned if the panel width changes.
        canvas.DrawString(font, panelPos + new Vector2(panelSize.X - 220f, 30f), $"CREDITS: {credits:N0} CR", HorizontalAlignment.Left, -1f, 12, AmberColor);
        // Only the close marker is drawn here; no hit rect for it is defined in this class.
        canvas.DrawString(font, panelPos + new Vector2(panelSize.X - 30f, 26f), "[X]", HorizontalAlignment.Left, -1f, 12, AmberColor);

        string[] tabs = { "[1] BUY GOODS", "[2] SELL CARGO", "[3] REARM & REPAIR", "[4] SECURE P2P" };
        // Tabs are 155 px wide on a 165 px stride, so tab i spans x = 24 + 165i to 179 + 165i in
        // panel space; tab 3, for example, covers 519 to 674.
        for (int i = 0; i < 4; i++)
        {
            Vector2 tabPos = panelPos + new Vector2(24f + i * 165f, 48f);
            var tabRect = new Rect2(tabPos, new Vector2(155f, 30f));
            bool active = activeTab == i;
            // Godot's Color * float scales all four channels, alpha included, so the active fill
            // is a dim, translucent cyan (alpha 0.9 × 0.25 = 0.225).
            canvas.DrawRect(tabRect, active ? CyanBorderColor * 0.25f : NavyBgColor);
            canvas.DrawRect(tabRect, active ? CyanBorderColor : CyanMutedColor, false, 1f);
            canvas.DrawString(font, tabPos + new Vector2(12f, 20f), tabs[i], HorizontalAlignment.Left, -1f, 11, active ? CyanBorderColor : TextWhiteColor);
        }
    }

    /// <summary>
    /// The buy and sell lists share one row layout: at most 20 rows of 17 px from y = 102 in panel
    /// space, 430 px wide, so the last row ends at y = 442. The click handlers read the same
    /// values.
    /// </summary>
    internal const int MaxListRows = 20;
    internal const float ListTopY = 102f;
    internal const float ListRowHeight = 17f;

    /// <summary>Purchase / sell button in the details column, panel space.</summary>
    internal static readonly Rect2 ActionButtonRect = new Rect2(470f, 400f, 220f, 36f);

    /// <summary>
    /// Rows are 16 px tall on a 17 px stride, which leaves a 1 px gap. For example, row 3 starts at
    /// y = 102 + 3 × 17 = 153. The rect is in panel space, and callers add panelPos before drawing.
    /// </summary>
    internal static Rect2 GetListRowRect(int row) => new Rect2(24f, ListTopY + row * ListRowHeight, 430f, ListRowHeight - 1f);

    /// <summary>
    /// Slot index of the row-th non-empty inventory slot, in slot order; -1 past the last one.
    /// The sell list shows exactly these slots.
    /// </summary>
    internal static int GetSellSlotIndexAtRow(ReadOnlySpan<InventorySlot> slots, int row)
    {
        for (int i = 0; i < slots.Length; i++)
        {
            if (slots[i].IsEmpty)
            {
                continue;
            }

            // row counts down once per occupied slot. For slots [A, empty, B, C] and row 2, A
            // lowers it to 1, the empty slot is skipped, B lowers it to 0, and C returns index 3.
            // A negative row never reaches 0, so it falls through to -1.
            if (row == 0)
            {
                return i;
            }

            row--;
        }

        return -1;
    }

    /// <summary>
    /// The list shows the catalog from its first item, so selectedIndex is both a catalog index and
    /// a row index.
    /// </summary>
    public static void DrawBuyTab(Control canvas, Vector2 panelPos, Font font, int selectedIndex)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        ReadOnlySpan<TradeCommodityDefinition> items = TradeCatalog.AllItems;
        // Catalog items past the first 20 are neither drawn nor selectable on this tab.
        int rows = Math.Min(items.Length, MaxListRows);

        canvas.DrawString(font, panelPos + new Vector2(32f, 96f), "COMMODITY", HorizontalAlignment.Left, -1f, 10, CyanMutedColor);
        canvas.DrawString(font, panelPos + new Vector2(274f, 96f), "CATEGORY", HorizontalAlignment.Left, -1f, 10, CyanMutedColor);
        canvas.DrawString(font, panelPos + new Vector2(364f, 96f), "UNIT PRICE", HorizontalAlignment.Left, -1f, 10, CyanMutedColor);

        for (int i = 0; i < rows; i++)
        {
            Rect2 rowRect = GetListRowRect(i);
            // The shared row rect is in panel space, so it is shifted here into canvas coordinates
            // before drawing.
            rowRect.Position += panelPos;
            bool selected = i == selectedIndex;
            if (selected)
            {
                canvas.DrawRect(rowRect, CyanBorderColor * 0.25f);
            }

            canvas.DrawString(font, rowRect.Position + new Vector2(8f, 12f), items[i].Name, HorizontalAlignment.Left, -1f, 11, selected ? CyanBorderColor : TextWhiteColor);
            canvas.DrawString(font, rowRect.Position + new Vector2(250f, 12f), items[i].Category.ToString().ToUpperInvariant(), HorizontalAlignment.Left, -1f, 10, CyanMutedColor);
            canvas.DrawString(font, rowRect.Position + new Vector2(340f, 12f), $"{items[i].BasePriceCredits:N0} CR", HorizontalAlignment.Left, -1f, 11, AmberColor);
        }

        // The details column and the purchase button appear only for a selected row.
        if ((uint)selectedIndex >= (uint)rows)
        {
            // Casting to uint turns a negative index into a huge value, so -1 (no selection) and
            // any index at or past rows both stop here with one comparison.
            return;
        }

        var item = items[selectedIndex];
        canvas.DrawString(font, panelPos + new Vector2(470f, 110f), item.Name.ToUpperInvariant(), HorizontalAlignment.Left, 230f, 12, CyanBorderColor);
        canvas.DrawString(font, panelPos + new Vector2(470f, 140f), $"CATEGORY: {item.Category.ToString().ToUpperInvariant()}", HorizontalAlignment.Left, -1f, 11, TextWhiteColor);
        canvas.DrawString(font, panelPos + new Vector2(470f, 165f), $"UNIT PRICE: {item.BasePriceCredits:N0} CR", HorizontalAlignment.Left, -1f, 11, AmberColor);
        canvas.DrawString(font, panelPos + new Vector2(470f, 190f), $"STATION STOCK: {item.MaxStock}", HorizontalAlignment.Left, -1f, 11, TextWhiteColor);
        // The button is drawn at the shared ActionButtonRect, so the purchase click handler
        // hit-tests the same area.
        DrawButton(canvas, panelPos + ActionButtonRect.Position, ActionButtonRect.Size, "[PURCHASE x1]", font, CyanBorderColor);
    }

    /// <summary>
    /// selectedSlotIndex is an inventory slot index, not a row index. Rows are assigned only to
    /// occupied slots, in slot order, up to 20.
    /// </summary>
    public static void DrawSellTab(Control canvas, Vector2 panelPos, Font font, PilotRpgCoordinator rpg, int selectedSlotIndex)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        ArgumentNullException.ThrowIfNull(rpg);
        ReadOnlySpan<InventorySlot> slots = rpg.Inventory.Slots;

        canvas.DrawString(font, panelPos + new Vector2(32f, 96f), "CARGO", HorizontalAlignment.Left, -1f, 10, CyanMutedColor);
        canvas.DrawString(font, panelPos + new Vector2(274f, 96f), "QTY", HorizontalAlignment.Left, -1f, 10, CyanMutedColor);
        canvas.DrawString(font, panelPos + new Vector2(364f, 96f), "BID / UNIT", HorizontalAlignment.Left, -1f, 10, CyanMutedColor);

        int row = 0;
        // The loop stops once 20 rows are drawn, so occupied slots after the twentieth are not
        // listed.
        for (int i = 0; i < slots.Length && row < MaxListRows; i++)
        {
            if (slots[i].IsEmpty)
            {
                continue;
            }

            Rect2 rowRect = GetListRowRect(row);
            rowRect.Position += panelPos;
            // The highlight is matched against the slot index i, so it follows the slot wherever
            // that slot lands in the row order.
            bool selected = i == selectedSlotIndex;
            if (selected)
            {
                canvas.DrawRect(rowRect, CyanBorderColor * 0.25f);
            }

            canvas.DrawString(font, rowRect.Position + new Vector2(8f, 12f), slots[i].Item.Name, HorizontalAlignment.Left, -1f, 11, selected ? CyanBorderColor : TextWhiteColor);
            canvas.DrawString(font, rowRect.Position + new Vector2(250f, 12f), $"x{slots[i].Quantity}", HorizontalAlignment.Left, -1f, 10, TextWhiteColor);
            canvas.DrawString(font, rowRect.Position + new Vector2(340f, 12f), FormatSellBid(slots[i].Item.ItemId), HorizontalAlignment.Left, -1f, 11, AmberColor);
            row++;
        }

        // Zero drawn rows means no slot was occupied, so the empty-hold message replaces the
        // details column.
        if (row == 0)
        {
            canvas.DrawString(font, panelPos + new Vector2(200f, 240f), "CARGO HOLD EMPTY // NOTHING TO SELL", HorizontalAlignment.Left, -1f, 13, AmberColor);
            return;
        }

        // The details column and the sell button appear only for a selected, occupied slot.
        if ((uint)selectedSlotIndex >= (uint)slots.Length || slots[selectedSlotIndex].IsEmpty)
        {
            // The uint cast rejects negative indices together with indices past the end, and an
            // empty selected slot also gets no details.
            return;
        }

        var slot = slots[selectedSlotIndex];
        canvas.DrawString(font, panelPos + new Vector2(470f, 110f), slot.Item.Name.ToUpperInvariant(), HorizontalAlignment.Left, 230f, 12, CyanBorderColor);
        canvas.DrawString(font, panelPos + new Vector2(470f, 140f), $"IN HOLD: {slot.Quantity}", HorizontalAlignment.Left, -1f, 11, TextWhiteColor);
        canvas.DrawString(font, panelPos + new Vector2(470f, 165f), $"STATION BID: {FormatSellBid(slot.Item.ItemId)}", HorizontalAlignment.Left, -1f, 11, AmberColor);
        DrawButton(canvas, panelPos + ActionButtonRect.Position, ActionButtonRect.Size, "[SELL x1]", font, AmberColor);
    }

    /// <summary>
    /// The station bids the storefront sell price on the trade catalog's base price; cargo the
    /// catalog does not list has no bid.
    /// </summary>
    private static string FormatSellBid(uint itemId) =>
        TradeCatalog.TryGetTradeItem(itemId, out var item)
            ? $"{MerchantStorefrontResolver.CalculateSellPrice(item.BasePriceCredits):N0} CR"
            : "NO BID";

    /// <summary>
    /// Every label, cost and button here is drawn on each call; hit-testing and the actual charges
    /// happen elsewhere.
    /// </summary>
    public static void DrawServicesTab(Control canvas, Vector2 panelPos, Font font, in FrameVitalsState vitals, int cannonAmmo, int cannonMax, int missileAmmo, int missileMax)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        canvas.DrawString(font, panelPos + new Vector2(50f, 130f), $"PRIMARY CANNON AMMO: {cannonAmmo} / {cannonMax}", HorizontalAlignment.Left, -1f, 12, CyanBorderColor);
        // Math.Max keeps an overfull magazine from showing a negative cost. The 2L literal makes
        // the product a long. For example, cannonMax 500 with cannonAmmo 320 gives 180 × 2 = 360
        // CR.
        canvas.DrawString(font, panelPos + new Vector2(50f, 160f), $"COST TO REFILL: {Math.Max(0, cannonMax - cannonAmmo) * 2L:N0} CR (2 CR / round)", HorizontalAlignment.Left, -1f, 11, TextWhiteColor);
        DrawButton(canvas, panelPos + new Vector2(50f, 220f), new Vector2(260f, 36f), "[REFILL CANNON AMMO]", font, CyanBorderColor);

        canvas.DrawString(font, panelPos + new Vector2(360f, 130f), $"SECONDARY MISSILES: {missileAmmo} / {missileMax}", HorizontalAlignment.Left, -1f, 12, CyanBorderColor);
        canvas.DrawString(font, panelPos + new Vector2(360f, 160f), $"COST TO REFILL: {Math.Max(0, missileMax - missileAmmo) * 25L:N0} CR (25 CR / missile)", HorizontalAlignment.Left, -1f, 11, TextWhiteColor);
        DrawButton(canvas, panelPos + new Vector2(360f, 220f), new Vector2(260f, 36f), "[REFILL MISSILE ORDNANCE]", font, CyanBorderColor);

        // The repair cost comes from TradeServiceMaintenanceResolver. The "5 CR / HP" text below
        // is a fixed label and is not derived from that cost here.
        long repairCost = TradeServiceMaintenanceResolver.CalculateHullRepairCost(in vitals);
        // F0 rounds the hull values to whole numbers for display.
        canvas.DrawString(font, panelPos + new Vector2(50f, 290f), $"HULL INTEGRITY: {vitals.HullIntegrity:F0} / {vitals.MaxHullIntegrity:F0} HP", HorizontalAlignment.Left, -1f, 12, CyanBorderColor);
        canvas.DrawString(font, panelPos + new Vector2(50f, 320f), $"STRUCTURAL REPAIR COST: {repairCost:N0} CR (5 CR / HP)", HorizontalAlignment.Left, -1f, 11, TextWhiteColor);
        DrawButton(canvas, panelPos + new Vector2(50f, 360f), new Vector2(260f, 36f), "[REPAIR HULL STRUCTURE]", font, AmberColor);

        DrawButton(canvas, panelPos + new Vector2(360f, 360f), new Vector2(260f, 36f), "[REARM & REPAIR ALL]", font, CyanBorderColor);
    }

    /// <summary>
    /// A null session shows only a notice and no action button.
    /// </summary>
    public static void DrawP2PTab(Control canvas, Vector2 panelPos, Font font, P2PTradeExchangeSession? session)
    {
        ArgumentNullException.ThrowIfNull(canvas);
        if (session is null)
        {
            canvas.DrawString(font, panelPos + new Vector2(200f, 240f), "NO ACTIVE P2P SECURE TRADE SESSION INITIATED", HorizontalAlignment.Left, -1f, 13, AmberColor);
            return;
        }

        // The party status checks the lock first, so a party that is both locked and confirmed
        // reads LOCKED.
        canvas.DrawString(font, panelPos + new Vector2(50f, 110f), $"PILOT A: {session.PartyA.PilotName} ({(session.PartyA.IsLocked ? "LOCKED" : session.PartyA.IsConfirmed ? "CONFIRMED" : "OFFERING")})", HorizontalAlignment.Left, -1f, 12, CyanBorderColor);
        canvas.DrawString(font, panelPos + new Vector2(50f, 135f), $"OFFERED CREDITS: {session.PartyA.OfferedCredits:N0} CR", HorizontalAlignment.Left, -1f, 11, AmberColor);

        canvas.DrawString(font, panelPos + new Vector2(400f, 110f), $"PILOT B: {session.PartyB.PilotName} ({(session.PartyB.IsLocked ? "LOCKED" : session.PartyB.IsConfirmed ? "CONFIRMED" : "OFFERING")})", HorizontalAlignment.Left, -1f, 12, CyanBorderColor);
        canvas.DrawString(font, panelPos + new Vector2(400f, 135f), $"OFFERED CREDITS: {session.PartyB.OfferedCredits:N0} CR", HorizontalAlignment.Left, -1f, 11, AmberColor);

        // Any state other than confirmed (awaiting the lock) and locked (awaiting the swap) falls
        // through to the confirm label.
        string actionLabel = session.State switch
        {
            P2PTradeSessionState.Confirmed => "[LOCK TRADE OFFER]",
            P2PTradeSessionState.Locked => "[EXECUTE ATOMIC SWAP]",
            _ => "[CONFIRM TERMS]"
        };
        // Only the label changes with the session state; the button's position and size stay the
        // same in every state.
        DrawButton(canvas, panelPos + new Vector2(240f, 400f), new Vector2(220f, 36f), actionLabel, font, CyanBorderColor);
    }

    /// <summary>
    /// The label sits at a fixed 14, 22 offset inside the rect, which suits the 36 px tall buttons
    /// used throughout this class.
    /// </summary>
    private static void DrawButton(Control canvas, Vector2 pos, Vector2 size, string text, Font font, Color color)
    {
        canvas.DrawRect(new Rect2(pos, size), NavyBgColor);
        canvas.DrawRect(new Rect2(pos, size), color, false, 1.5f);
        canvas.DrawString(font, pos + new Vector2(14f, 22f), text, HorizontalAlignment.Left, -1f, 11, color);
    }
}
