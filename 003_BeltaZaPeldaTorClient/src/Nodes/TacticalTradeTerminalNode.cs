/*
 * A Godot control that draws a centered 720x540 panel with four tabs (buy, sell, services,
 * peer-to-peer) and turns left clicks into requests raised through Action callbacks. The host
 * pushes state in through Synchronize and SetStatusBanner, and each of these queues a redraw.
 * _Draw hands the drawing to TacticalTradeTerminalTabRenderer, and the click handlers reuse that
 * renderer's row and button rectangles, so the clickable areas match what is drawn. The active tab
 * index picks both the draw method and the click handler. Only the peer-to-peer tab advances a
 * model object itself; the other tabs only raise events, and nothing is drawn until Synchronize
 * supplies a coordinator.
 */
using Godot;
using System;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.Trading;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Orchestrator UI multi-tab interactif coordonnant les rendus visuels tactiques de commerce.
/// </summary>
public partial class TacticalTradeTerminalNode : Control
{
    /// <summary>
    /// Cyan is also the default and success color for the banner, and amber marks a swap that
    /// returned a message.
    /// </summary>
    private static readonly Color CyanBorderColor = new(0.0f, 0.941f, 1.0f, 0.9f);
    private static readonly Color AmberColor = new(1.0f, 0.72f, 0.18f, 0.95f);

    private int _activeTab;
    private int _selectedBuyIndex;
    /// <summary>
    /// -1 means no sell slot is selected; the unsigned bounds check in HandleSellTabClicks rejects
    /// it.
    /// </summary>
    private int _selectedSellSlotIndex = -1;
    private string _statusBanner = string.Empty;
    private Color _statusBannerColor = CyanBorderColor;

    private PilotRpgCoordinator? _rpg;
    /// <summary>
    /// These defaults apply until the first Synchronize. The ammo values below are the same as
    /// Synchronize's optional parameter defaults.
    /// </summary>
    private FrameVitalsState _vitals = FrameVitalsState.CreateDefault(500f, 1000f, 300f, 350f, 150f, 180);
    private P2PTradeExchangeSession? _p2pSession;
    private int _cannonAmmoCurrent = 250;
    private int _cannonAmmoMax = 500;
    private int _missileAmmoCurrent = 10;
    private int _missileAmmoMax = 20;

    /// <summary>Événement déclenché pour demander un achat.</summary>
    public Action<uint, int>? BuyRequested { get; set; }
    public Action<uint, int>? SellRequested { get; set; }
    public Action? RefillCannonRequested { get; set; }
    public Action? RefillMissilesRequested { get; set; }
    public Action? RepairHullRequested { get; set; }
    public Action? RepairAllRequested { get; set; }

    /// <summary>Événement de notification fermeture du panneau.</summary>
    public Action? CloseRequested { get; set; }

    /// <inheritdoc />
    public override void _Ready()
    {
        // Stop makes this control consume the mouse events it receives, so clicks on the panel do
        // not pass to nodes behind it.
        MouseFilter = MouseFilterEnum.Stop;
        Visible = false;
    }

    /// <summary>
    /// Replaces all displayed state at once. Omitted ammo arguments fall back to 250/500 and 10/20,
    /// and omitting p2pSession clears any earlier session, which makes the P2P tab ignore clicks.
    /// </summary>
    public void Synchronize(PilotRpgCoordinator rpg, in FrameVitalsState vitals, int cannonAmmo = 250, int cannonAmmoMax = 500, int missileAmmo = 10, int missileAmmoMax = 20, P2PTradeExchangeSession? p2pSession = null)
    {
        _rpg = rpg;
        _vitals = vitals;
        _cannonAmmoCurrent = cannonAmmo;
        _cannonAmmoMax = cannonAmmoMax;
        _missileAmmoCurrent = missileAmmo;
        _missileAmmoMax = missileAmmoMax;
        _p2pSession = p2pSession;
        QueueRedraw();
    }

    /// <summary>
    /// The banner stays until the next call or until a tab switch clears it.
    /// </summary>
    public void SetStatusBanner(string message, Color color)
    {
        _statusBanner = message;
        _statusBannerColor = color;
        QueueRedraw();
    }

    /// <inheritdoc />
    public override void _UnhandledInput(InputEvent @event)
    {
        // A hidden panel lets Escape go to other handlers instead of consuming it.
        if (!Visible)
        {
            return;
        }

        if (@event is InputEventKey keyEvent
            && keyEvent.Pressed
            && keyEvent.Keycode == Key.Escape)
        {
            // The close callback runs before the panel hides. Marking the input as handled stops
            // Escape from reaching other nodes.
            CloseRequested?.Invoke();
            Visible = false;
            GetViewport()?.SetInputAsHandled();
        }
    }

    /// <inheritdoc />
    public override void _GuiInput(InputEvent @event)
    {
        if (@event is InputEventMouseButton mouseEvent && mouseEvent.Pressed && mouseEvent.ButtonIndex == MouseButton.Left)
        {
            // This geometry must match _Draw. For example, a 1920x1080 viewport gives origin
            // (600,270), so a click at (1300,285) becomes local (700,15), which is inside the
            // close button at x 685..710, y 10..35.
            var bgSize = GetViewportRect().Size;
            var panelSize = new Vector2(720f, 540f);
            var panelOrigin = (bgSize - panelSize) * 0.5f;
            var localPos = mouseEvent.Position - panelOrigin;

            var closeBtnRect = new Rect2(panelSize.X - 35f, 10f, 25f, 25f);
            if (closeBtnRect.HasPoint(localPos))
            {
                CloseRequested?.Invoke();
                Visible = false;
                AcceptEvent();
                return;
            }

            for (var i = 0; i < 4; i++)
            {
                // Tabs are 155 wide on a 165 stride, so tab 2 spans x 354..509. Switching tabs
                // clears the banner but keeps both list selections.
                var tabRect = new Rect2(24f + (i * 165f), 48f, 155f, 30f);
                if (tabRect.HasPoint(localPos))
                {
                    _activeTab = i;
                    _statusBanner = string.Empty;
                    AcceptEvent();
                    QueueRedraw();
                    return;
                }
            }

            HandleTabClicks(localPos);
        }
    }

    private void HandleTabClicks(Vector2 local)
    {
        // The tab loop only ever sets values 0 to 3, so each value has a handler here.
        if (_activeTab == 0)
        {
            HandleBuyTabClicks(local);
        }
        else if (_activeTab == 1)
        {
            HandleSellTabClicks(local);
        }
        else if (_activeTab == 2)
        {
            HandleServicesTabClicks(local);
        }
        else if (_activeTab == 3)
        {
            HandleP2PTabClicks(local);
        }
    }

    private void HandleBuyTabClicks(Vector2 local)
    {
        var items = TradeCatalog.AllItems;
        // Only the first MaxListRows catalog items are drawn and clickable.
        int rows = Math.Min(items.Length, TacticalTradeTerminalTabRenderer.MaxListRows);

        // Purchase one unit of the selected commodity.
        if (TacticalTradeTerminalTabRenderer.ActionButtonRect.HasPoint(local))
        {
            // The unsigned cast turns a negative index into a huge value, so one comparison
            // rejects both ends: with 8 rows, -1 becomes 4294967295 and fails. The button click is
            // consumed even when nothing is sent.
            if ((uint)_selectedBuyIndex < (uint)rows)
            {
                BuyRequested?.Invoke(items[_selectedBuyIndex].ItemId, 1);
            }

            AcceptEvent();
            return;
        }

        for (var i = 0; i < rows; i++)
        {
            if (TacticalTradeTerminalTabRenderer.GetListRowRect(i).HasPoint(local))
            {
                _selectedBuyIndex = i;
                AcceptEvent();
                QueueRedraw();
                return;
            }
        }
    }

    private void HandleSellTabClicks(Vector2 local)
    {
        // The sell list reads the coordinator's cargo, so there is nothing to click without one.
        if (_rpg == null)
        {
            return;
        }

        var slots = _rpg.Inventory.Slots;

        // Sell one unit from the selected slot.
        if (TacticalTradeTerminalTabRenderer.ActionButtonRect.HasPoint(local))
        {
            // An empty slot is also skipped, so a slot that emptied after it was selected sends no
            // request.
            if ((uint)_selectedSellSlotIndex < (uint)slots.Length && !slots[_selectedSellSlotIndex].IsEmpty)
            {
                SellRequested?.Invoke(slots[_selectedSellSlotIndex].Item.ItemId, 1);
            }

            AcceptEvent();
            return;
        }

        // Display rows are not slot indices. The renderer translates each row to a slot, a
        // negative result ends the visible list, and the stored selection is the slot index rather
        // than the row.
        for (var row = 0; row < TacticalTradeTerminalTabRenderer.MaxListRows; row++)
        {
            int slotIndex = TacticalTradeTerminalTabRenderer.GetSellSlotIndexAtRow(slots, row);
            if (slotIndex < 0)
            {
                break;
            }

            if (TacticalTradeTerminalTabRenderer.GetListRowRect(row).HasPoint(local))
            {
                _selectedSellSlotIndex = slotIndex;
                AcceptEvent();
                QueueRedraw();
                return;
            }
        }
    }

    private void HandleServicesTabClicks(Vector2 local)
    {
        // Autocanons
        var cannonBtnRect = new Rect2(50, 220, 260, 36);
        if (cannonBtnRect.HasPoint(local))
        {
            RefillCannonRequested?.Invoke();
            AcceptEvent();
            return;
        }

        // Missiles
        var missileBtnRect = new Rect2(360, 220, 260, 36);
        if (missileBtnRect.HasPoint(local))
        {
            RefillMissilesRequested?.Invoke();
            AcceptEvent();
            return;
        }

        // Hull
        var hullBtnRect = new Rect2(50, 360, 260, 36);
        if (hullBtnRect.HasPoint(local))
        {
            RepairHullRequested?.Invoke();
            AcceptEvent();
            return;
        }

        // RepairAll
        var repairAllBtnRect = new Rect2(360, 360, 260, 36);
        if (repairAllBtnRect.HasPoint(local))
        {
            RepairAllRequested?.Invoke();
            AcceptEvent();
            return;
        }
    }

    private void HandleP2PTabClicks(Vector2 local)
    {
        if (_p2pSession == null)
        {
            return;
        }

        // One button drives both parties from this client using PartyA and PartyB. Only PartyA's
        // message reaches the banner; PartyB's is discarded.
        var actionBtnRect = new Rect2(240, 400, 220, 36);
        // The action button's effect depends on session state: locked terms execute the swap,
        // confirmed terms lock both parties, any other state confirms both parties.
        if (actionBtnRect.HasPoint(local))
        {
            if (_p2pSession.State == P2PTradeSessionState.Locked)
            {
                _p2pSession.TryExecuteSwap(out var swapMsg);
                // An empty message from the swap counts as success and is shown in cyan; any text
                // is shown in amber.
                SetStatusBanner(string.IsNullOrEmpty(swapMsg) ? "TRADE EXECUTED ATOMICALLY." : swapMsg, string.IsNullOrEmpty(swapMsg) ? CyanBorderColor : AmberColor);
            }
            else if (_p2pSession.State == P2PTradeSessionState.Confirmed)
            {
                _p2pSession.TryLockTrade(_p2pSession.PartyA.PilotId, out var msgA);
                _p2pSession.TryLockTrade(_p2pSession.PartyB.PilotId, out _);
                // The lock and confirm banners stay cyan even when PartyA returns a message.
                SetStatusBanner(string.IsNullOrEmpty(msgA) ? "TRADE LOCKED." : msgA, CyanBorderColor);
            }
            else
            {
                _p2pSession.TryConfirmTrade(_p2pSession.PartyA.PilotId, out var confA);
                _p2pSession.TryConfirmTrade(_p2pSession.PartyB.PilotId, out _);
                SetStatusBanner(string.IsNullOrEmpty(confA) ? "TERMS CONFIRMED." : confA, CyanBorderColor);
            }

            AcceptEvent();
            QueueRedraw();
        }
    }

    /// <inheritdoc />
    public override void _Draw()
    {
        // Drawing needs the coordinator for credits and the sell list, so nothing is drawn before
        // Synchronize.
        if (!Visible || _rpg == null)
        {
            return;
        }

        // The same centering as _GuiInput, so drawn positions and click positions share one
        // origin.
        var bgSize = GetViewportRect().Size;
        var panelSize = new Vector2(720f, 540f);
        var panelOrigin = (bgSize - panelSize) * 0.5f;
        var font = ThemeDB.FallbackFont;

        TacticalTradeTerminalTabRenderer.DrawFrameAndTabs(this, panelOrigin, panelSize, font, _activeTab, _rpg.Credits);

        if (_activeTab == 0)
        {
            TacticalTradeTerminalTabRenderer.DrawBuyTab(this, panelOrigin, font, _selectedBuyIndex);
        }
        else if (_activeTab == 1)
        {
            TacticalTradeTerminalTabRenderer.DrawSellTab(this, panelOrigin, font, _rpg, _selectedSellSlotIndex);
        }
        else if (_activeTab == 2)
        {
            TacticalTradeTerminalTabRenderer.DrawServicesTab(this, panelOrigin, font, _vitals, _cannonAmmoCurrent, _cannonAmmoMax, _missileAmmoCurrent, _missileAmmoMax);
        }
        else
        {
            // Any tab value other than 0 to 2 draws the P2P tab, and the session passed here may
            // be null.
            TacticalTradeTerminalTabRenderer.DrawP2PTab(this, panelOrigin, font, _p2pSession);
        }

        // Bannière d'état temporaire
        if (!string.IsNullOrEmpty(_statusBanner))
        {
            // The banner sits at y 510, near the bottom of the 540-high panel, at font size 12
            // with no width limit (-1).
            DrawString(font, panelOrigin + new Vector2(24f, 510f), _statusBanner, HorizontalAlignment.Left, -1, 12, _statusBannerColor);
        }
    }
}
