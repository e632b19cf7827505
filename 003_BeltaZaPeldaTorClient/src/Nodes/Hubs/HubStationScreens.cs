using System;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Crafting;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Npc.Dialogue;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.Skills;
using BeltaZa.PeldaTor.Core.Trading;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes.Hubs;

/// <summary>
/// The station screens that the brokers' dialogue actions open: trade terminal, warehouse vault
/// (with the pilot's cargo grid to deposit from), skill tree and enhancement workbench. Their
/// requests run through Core's storefront prices, station services, warehouse vault, skill tree
/// progression and workbench coordinator, all on the pilot's one RPG coordinator.
/// </summary>
public sealed class HubStationScreens
{
    private const int CannonAmmoMax = 500;
    private const int MissileAmmoMax = 20;

    private static readonly Color CyanColor = new(0f, 0.941f, 1f, 0.9f);
    private static readonly Color AmberColor = new(1f, 0.72f, 0.18f, 0.95f);

    private readonly PilotRpgCoordinator _rpg;
    private readonly Action<bool> _setModalOpen;
    private Xoroshiro128StarStar _upgradeRng = Xoroshiro128StarStar.Create(74UL);
    // The hub keeps the frame's magazines and hull between visits to the services tab; they start
    // where the terminal's own defaults do.
    private int _cannonAmmo = 250;
    private int _missileAmmo = 10;
    private FrameVitalsState _vitals;
    private int _warehouseTab;

    public TacticalTradeTerminalNode TradeTerminal { get; }
    public TacticalWarehouseNode Warehouse { get; }
    public ModernInventoryGridNode WarehouseCargo { get; }
    public TacticalSkillTreeModalNode SkillTree { get; }
    public TacticalEnhancementWorkbenchNode EnhancementWorkbench { get; }

    public AccountWarehouseVault Vault { get; } = AccountWarehouseVault.CreateDefault();
    public PilotSkillTreeProgression SkillProgression { get; } = new();
    public PilotWorkbenchCoordinator WorkbenchCoordinator { get; }

    public bool IsAnyOpen => TradeTerminal.Visible || Warehouse.Visible || SkillTree.Visible || EnhancementWorkbench.Visible;

    private HubStationScreens(Node parent, PilotRpgCoordinator rpg, Action<bool> setModalOpen)
    {
        _rpg = rpg;
        _setModalOpen = setModalOpen;
        _vitals = rpg.ComputeEffectiveVitals(FrameVitalsState.CreateDefault());
        WorkbenchCoordinator = new PilotWorkbenchCoordinator(rpg);

        // The terminal, vault, skill tree and workbench draw centred in the viewport, so they span
        // all of it (anchored before they enter the tree, where anchoring keeps the current size).
        TradeTerminal = new TacticalTradeTerminalNode { Name = "TradeTerminal" };
        TradeTerminal.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        TradeTerminal.BuyRequested = Buy;
        TradeTerminal.SellRequested = Sell;
        TradeTerminal.RefillCannonRequested = () => RunService(RefillCannon);
        TradeTerminal.RefillMissilesRequested = () => RunService(RefillMissiles);
        TradeTerminal.RepairHullRequested = () => RunService(RepairHull);
        TradeTerminal.RepairAllRequested = () => RunService(RepairAll);
        TradeTerminal.CloseRequested = () => setModalOpen(false);
        parent.AddChild(TradeTerminal);

        Warehouse = new TacticalWarehouseNode { Name = "Warehouse" };
        Warehouse.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        Warehouse.WithdrawRequested = Withdraw;
        Warehouse.TabChanged = tab => { _warehouseTab = tab; RefreshWarehouse(); };
        Warehouse.CloseRequested = () => { CloseAll(); setModalOpen(false); };
        parent.AddChild(Warehouse);

        // Right of the centred vault panel (which ends at x 1320 on a 1920 wide viewport), added
        // after it so it takes its own clicks; a click on a cargo slot deposits that stack into the
        // vault tab shown.
        WarehouseCargo = new ModernInventoryGridNode { Name = "WarehouseCargo", Position = new Vector2(1336f, 290f), Visible = false };
        WarehouseCargo.SlotClicked = Deposit;
        parent.AddChild(WarehouseCargo);

        SkillTree = new TacticalSkillTreeModalNode { Name = "SkillTree" };
        SkillTree.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        SkillTree.CloseRequested = () => setModalOpen(false);
        parent.AddChild(SkillTree);

        EnhancementWorkbench = new TacticalEnhancementWorkbenchNode { Name = "EnhancementWorkbench" };
        EnhancementWorkbench.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        EnhancementWorkbench.EnhanceRequested = Enhance;
        EnhancementWorkbench.CloseRequested = () => setModalOpen(false);
        parent.AddChild(EnhancementWorkbench);
    }

    public static HubStationScreens CreateAndBind(Node parent, PilotRpgCoordinator rpg, Action<bool> setModalOpen)
    {
        ArgumentNullException.ThrowIfNull(parent);
        ArgumentNullException.ThrowIfNull(rpg);
        ArgumentNullException.ThrowIfNull(setModalOpen);
        return new HubStationScreens(parent, rpg, setModalOpen);
    }

    /// <summary>
    /// Opens the screen of a dialogue action; false for an action that has no station screen
    /// (or a workbench with no primary weapon mounted), which leaves every screen closed.
    /// </summary>
    public bool TryOpen(DialogueActionKind action)
    {
        CloseAll();
        switch (action)
        {
            case DialogueActionKind.OpenShop:
                SynchronizeTradeTerminal();
                TradeTerminal.Visible = true;
                return true;
            case DialogueActionKind.OpenWarehouse:
                Warehouse.Visible = true;
                WarehouseCargo.Visible = true;
                RefreshWarehouse();
                return true;
            case DialogueActionKind.OpenSkills:
                SkillTree.SetState(SkillProgression, _rpg.Progression, _rpg.ActiveRole);
                SkillTree.Visible = true;
                return true;
            case DialogueActionKind.OpenRefinery:
            case DialogueActionKind.OpenWorkbench:
                if (_rpg.Loadout.GetSlot(EquipmentSlotKind.StandardPrimaryWeapon) is not { } weapon)
                {
                    return false;
                }

                EnhancementWorkbench.Open(weapon, WorkbenchCoordinator.ConsecutiveUpgradeFailures);
                return true;
            default:
                return false;
        }
    }

    public void CloseAll()
    {
        TradeTerminal.Visible = false;
        Warehouse.Visible = false;
        WarehouseCargo.Visible = false;
        SkillTree.Visible = false;
        EnhancementWorkbench.Visible = false;
    }

    /// <summary>
    /// Buys at the unit price the buy tab shows (the storefront price with no faction discount or
    /// zone tax), once the wallet covers it and the cargo hold has room.
    /// </summary>
    private void Buy(uint itemId, int quantity)
    {
        if (!TradeCatalog.TryGetTradeItem(itemId, out var commodity) || !ItemCatalog.TryGetItemData(itemId, out var item))
        {
            TradeTerminal.SetStatusBanner("ITEM NOT STOCKED AT THIS TERMINAL.", AmberColor);
            return;
        }

        long cost = MerchantStorefrontResolver.CalculateBuyPrice(commodity.BasePriceCredits, 0f, 0f) * quantity;
        if (_rpg.Credits < cost)
        {
            TradeTerminal.SetStatusBanner($"INSUFFICIENT CREDITS: {cost:N0} CR REQUIRED.", AmberColor);
            return;
        }

        if (!TradeInventoryCapacityHelper.CanAcceptItem(_rpg.Inventory.Slots, in item, quantity))
        {
            TradeTerminal.SetStatusBanner("INSUFFICIENT CARGO SPACE.", AmberColor);
            return;
        }

        _rpg.Credits -= cost;
        _rpg.Inventory.TryAddItem(item, quantity, out _);
        TradeTerminal.SetStatusBanner($"PURCHASED {quantity}x {commodity.Name} FOR {cost:N0} CR.", CyanColor);
    }

    /// <summary>
    /// Sells at the station bid the sell tab shows; cargo the trade catalog does not list has no bid.
    /// </summary>
    private void Sell(uint itemId, int quantity)
    {
        if (!TradeCatalog.TryGetTradeItem(itemId, out var commodity))
        {
            TradeTerminal.SetStatusBanner("NO STATION BID FOR THIS CARGO.", AmberColor);
            return;
        }

        if (!_rpg.Inventory.TryRemoveItem(itemId, quantity))
        {
            TradeTerminal.SetStatusBanner("NOT ENOUGH CARGO TO SELL.", AmberColor);
            return;
        }

        long payout = MerchantStorefrontResolver.CalculateSellPrice(commodity.BasePriceCredits) * quantity;
        _rpg.Credits += payout;
        TradeTerminal.SetStatusBanner($"SOLD {quantity}x {commodity.Name} FOR {payout:N0} CR.", CyanColor);
    }

    private delegate bool StationService(ref long credits, out string report);

    private void RunService(StationService service)
    {
        long credits = _rpg.Credits;
        bool done = service(ref credits, out string report);
        _rpg.Credits = credits;
        SynchronizeTradeTerminal();
        TradeTerminal.SetStatusBanner(report, done ? CyanColor : AmberColor);
    }

    private bool RefillCannon(ref long credits, out string report)
    {
        bool done = TradeServiceMaintenanceResolver.TryReplenishCannonAmmo(ref credits, ref _cannonAmmo, CannonAmmoMax, out int rounds, out long spent, out string failure);
        report = done ? $"CANNON REARMED: +{rounds} ROUNDS FOR {spent:N0} CR." : failure;
        return done;
    }

    private bool RefillMissiles(ref long credits, out string report)
    {
        bool done = TradeServiceMaintenanceResolver.TryReplenishMissileAmmo(ref credits, ref _missileAmmo, MissileAmmoMax, out int missiles, out long spent, out string failure);
        report = done ? $"MISSILES REARMED: +{missiles} FOR {spent:N0} CR." : failure;
        return done;
    }

    private bool RepairHull(ref long credits, out string report)
    {
        bool done = TradeServiceMaintenanceResolver.TryRepairHull(ref credits, ref _vitals, out float hp, out long spent, out string failure);
        report = done ? $"HULL REPAIRED: +{hp:F0} HP FOR {spent:N0} CR." : failure;
        return done;
    }

    /// <summary>Runs the three services in turn; it succeeds when any of them did.</summary>
    private bool RepairAll(ref long credits, out string report)
    {
        long before = credits;
        bool cannon = RefillCannon(ref credits, out _);
        bool missiles = RefillMissiles(ref credits, out _);
        bool hull = RepairHull(ref credits, out string hullReport);
        bool done = cannon || missiles || hull;
        report = done ? $"REARM & REPAIR COMPLETE FOR {before - credits:N0} CR." : hullReport;
        return done;
    }

    private void SynchronizeTradeTerminal() =>
        TradeTerminal.Synchronize(_rpg, in _vitals, _cannonAmmo, CannonAmmoMax, _missileAmmo, MissileAmmoMax);

    /// <summary>Withdraws the whole stack of a vault slot into the cargo hold.</summary>
    private void Withdraw(int tabIndex, int slotIndex)
    {
        int quantity = Vault.GetTab(tabIndex).Bag.GetSlot(slotIndex).Quantity;
        Vault.TryWithdraw(tabIndex, slotIndex, _rpg.Inventory, quantity: quantity);
        RefreshWarehouse();
    }

    /// <summary>Deposits the whole stack of a cargo slot into the vault tab shown.</summary>
    private void Deposit(int bagSlotIndex)
    {
        int quantity = _rpg.Inventory.GetSlot(bagSlotIndex).Quantity;
        Vault.TryDeposit(_rpg.Inventory, bagSlotIndex, _warehouseTab, quantity: quantity);
        RefreshWarehouse();
    }

    private void RefreshWarehouse()
    {
        Warehouse.UpdateState(Vault, _warehouseTab);
        WarehouseCargo.SetInventory(_rpg.Inventory);
    }

    /// <summary>
    /// Upgrades the mounted item through the workbench coordinator, which spends the materials and
    /// keeps the failure streak; a refused attempt (no materials, or at the cap) reports nothing.
    /// </summary>
    private void Enhance(EquipmentItem equipment, bool hasStabilizer)
    {
        if (WorkbenchCoordinator.TryUpgradeMountedEquipment(equipment.SlotKind, _upgradeRng.NextSingle(), hasStabilizer, out var result))
        {
            EnhancementWorkbench.ReportOutcome(result);
        }
    }
}
