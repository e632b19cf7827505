/*
 * Runs small scenarios through the pilot progression and economy rules: skill upgrades, ability
 * slots with energy, buffs and cooldowns, quest rewards, courier objectives, equipment durability,
 * generated mob loadouts, warehouse deposits, merchant buyback and two kinds of pilot-to-pilot
 * trade. The items are looked up in the catalog once, into static fields. Each test builds its own
 * coordinators, bags and sessions, so no state passes from one test to another. The trade tests
 * share one helper that seeds both pilots and another that confirms and locks a session before
 * calling the swap last.
 */
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Buffs;
using BeltaZa.PeldaTor.Core.Crafting;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Npc;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.PvE;
using BeltaZa.PeldaTor.Core.Quests;
using BeltaZa.PeldaTor.Core.Skills;
using BeltaZa.PeldaTor.Core.Trading;

namespace PeldaTor.Tests.Core;

public class RpgLogicTests
{
    /// <summary>
    /// Asserts that the id is in the catalog instead of returning an unusable value. The static
    /// fields below call it, so a missing id throws during type initialization and fails every test
    /// in the class.
    /// </summary>
    private static InventoryItemData Item(uint id)
    {
        Assert.True(ItemCatalog.TryGetItemData(id, out InventoryItemData item));
        return item;
    }

    private static readonly InventoryItemData Ore = Item(CommodityCatalog.RefinedTitaniumOreId);
    private static readonly InventoryItemData Cannon = Item(1001);
    private static readonly InventoryItemData Ammo = Item(8006); // stacks to 50

    [Fact]
    public void Skill_upgrades_need_a_point_the_role_tree_the_prerequisite_and_stop_at_the_cap()
    {
        // With no points at the start, the first Frenzy attempt can only fail for want of a point.
        var tree = new PilotSkillTreeProgression(startingSkillPoints: 0);
        var pilot = PilotProgressionState.CreateInitial();
        bool Upgrade(SkillId id) => tree.TryUpgradeSkill(id, pilot, FrameRole.Interceptor, out _);

        Assert.False(Upgrade(SkillId.IFrameFrenzy));
        tree.AwardSkillPoints(5);
        Assert.False(Upgrade(SkillId.IFrameSnapTurn180));
        Assert.False(Upgrade(SkillId.BFrameCarpetBombing));
        Assert.True(Upgrade(SkillId.IFrameFrenzy) && Upgrade(SkillId.IFrameFrenzy) && Upgrade(SkillId.IFrameFrenzy));
        // The fourth Frenzy rank is refused at the cap and not for lack of points, since two
        // points are still left.
        Assert.False(Upgrade(SkillId.IFrameFrenzy));
        Assert.True(Upgrade(SkillId.IFrameSnapTurn180));
        // Five points minus three Frenzy ranks and one SnapTurn rank leaves one unallocated.
        Assert.Equal((3, 1, 1), (tree.GetSkillRank(SkillId.IFrameFrenzy), tree.GetSkillRank(SkillId.IFrameSnapTurn180), tree.UnallocatedSkillPoints));
    }

    [Fact]
    public void Ability_slot_spends_energy_buffs_by_rank_and_cycles_through_cooldown()
    {
        var pilot = new PilotRpgCoordinator();
        // Slot 1 takes a Bomber skill at rank 9, above its cap, to show later how an oversized
        // rank is treated.
        pilot.AbilityEngine.AssignSlot(0, SkillId.IFrameFrenzy, rank: 2);
        pilot.AbilityEngine.AssignSlot(1, SkillId.BFrameCarpetSweep, rank: 9);
        float energy = 20f;
        string Refusal(int slot, uint tick)
        {
            Assert.False(pilot.TryActivateAbilitySlot(slot, ref energy, tick, out string reason));
            return reason;
        }

        // 20 energy is too little for Frenzy, and the next assert shows that a refusal leaves the
        // energy untouched.
        Assert.Equal("Insufficient Boost Energy", Refusal(0, 100));
        Assert.Equal(20f, energy);
        Assert.Equal("Role mismatch", Refusal(1, 100));

        energy = 30f;
        Assert.True(pilot.TryActivateAbilitySlot(0, ref energy, 100, out _));
        // One activation costs 25 energy here: 30 becomes 5.
        Assert.Equal(5f, energy);
        // Rank 2 adds a tenth of Frenzy's +45%.
        Assert.Equal(1.495f, pilot.Buffs.ComputeMultiplier(BuffEffectKind.DamageMultiplier), 4);
        // A second press one tick later, while the buff still runs, is refused as busy and not as
        // on cooldown.
        Assert.Equal("Ability busy", Refusal(0, 101));

        // 480 ticks active, then 600 of cooldown.
        pilot.StepTick(580);
        // The buff started at tick 100 and lasts 480 ticks, so by tick 580 it has expired and the
        // multiplier is back to the neutral 1.
        Assert.Equal(1f, pilot.Buffs.ComputeMultiplier(BuffEffectKind.DamageMultiplier));
        energy = 30f;
        // The cooldown runs from 580 to 1180, so tick 1179 is one tick short and 1180 is the first
        // tick that works.
        Assert.Equal("Ability on cooldown", Refusal(0, 1179));
        pilot.StepTick(1180);
        Assert.True(pilot.TryActivateAbilitySlot(0, ref energy, 1180, out _));

        // Rank 9 is trained as the cap, 3: the flat +35 pierce grows by two tenths.
        pilot.ActiveRole = FrameRole.Bomber;
        energy = 30f;
        // Energy was topped up to 30 again because the activation at tick 1180 spent 25.
        Assert.True(pilot.TryActivateAbilitySlot(1, ref energy, 1200, out _));
        // 35 plus two tenths of 35 gives 42. Rank 2 of Frenzy added one tenth, so each rank above
        // the first adds a tenth.
        Assert.Equal(42f, pilot.Buffs.ComputeFlatSum(BuffEffectKind.PierceFlat), 3);
    }

    [Fact]
    public void Quest_reward_pays_experience_credits_and_item_once_after_the_objectives()
    {
        var quests = new QuestCoordinator();
        var pilot = new PilotRpgCoordinator();
        Assert.True(quests.TryAcceptQuest(101));
        // Two SwarmDrone kills leave quest 101 unfinished, so the claim fails; the third kill
        // completes it.
        for (int kill = 0; kill < 2; kill++) quests.RecordMobKill(MobArchetype.SwarmDrone, EliteModifierKind.None);
        Assert.False(quests.TryClaimReward(pilot));

        quests.RecordMobKill(MobArchetype.SwarmDrone, EliteModifierKind.None);
        Assert.True(quests.TryClaimReward(pilot));
        // A second claim after a success is refused, so the reward is paid once.
        Assert.False(quests.TryClaimReward(pilot));
        // The payout is 250 experience, 500 credits and one titanium ore.
        Assert.Equal((250UL, 500L, 1), (pilot.Progression.TotalExperience, pilot.Credits, pilot.Inventory.CountItem(FactoryCraftingResolver.TitaniumOreItemId)));
    }

    [Fact]
    public void Courier_objective_counts_only_the_right_item_to_the_right_trader()
    {
        // The objective wants 5 of item 404 handed to trader 3, and its count starts at 0.
        var courier = new QuestObjective("Deliver cores", 0, 5, false, DeliveryItemId: new ItemId(404), DeliveryTraderId: new TraderId(3));
        QuestObjective Deliver(QuestObjective o, uint item, int count, uint trader = 3) => o.WithDeliveryCheck(new ItemId(item), count, new TraderId(trader));

        // A delivery of the wrong item returns an objective equal to the original, so nothing is
        // counted.
        Assert.Equal(courier, Deliver(courier, 401, 5));
        Assert.Equal(courier, Deliver(courier, 404, 5, trader: 4));
        // 3 and then 4 more would make 7, but the count stops at the target of 5 and the objective
        // completes.
        QuestObjective partial = Deliver(courier, 404, 3), done = Deliver(partial, 404, 4);
        Assert.Equal((3, false, 5, true), (partial.CurrentCount, partial.IsCompleted, done.CurrentCount, done.IsCompleted));
        // With no trader set on the objective, a delivery to any trader counts.
        Assert.True(Deliver(courier with { DeliveryTraderId = null }, 404, 5, trader: 9).IsCompleted);

        // The result depends on the second argument: 2 takes in the unfinished partial and fails,
        // while 1 passes. An empty array with 0 is reported as not completed.
        Assert.False(QuestObjectiveEvaluator.AreAllObjectivesCompleted(new[] { done, partial }, 2));
        Assert.True(QuestObjectiveEvaluator.AreAllObjectivesCompleted(new[] { done, partial }, 1));
        Assert.False(QuestObjectiveEvaluator.AreAllObjectivesCompleted(Array.Empty<QuestObjective>(), 0));
    }

    [Fact]
    public void Rolled_equipment_clamps_durability_and_breaks_at_zero()
    {
        // A durability of 150 is clamped to 100, and -5 is clamped to 0, which counts as broken.
        Assert.True(ItemCatalog.TryCreateEquipment(1001, 0, 7, 150, out EquipmentItem fresh));
        Assert.Equal((100, false), (fresh.CurrentDurability, fresh.IsBroken));
        Assert.True(ItemCatalog.TryCreateEquipment(1001, 0, 7, -5, out EquipmentItem spent));
        Assert.Equal((0, true), (spent.CurrentDurability, spent.IsBroken));
    }

    [Fact]
    public void Generated_loadout_fills_the_rolled_slots_and_leaves_skipped_ones_empty()
    {
        // A fixed seed makes the rolled loadout repeatable, so exact item ids can be asserted.
        var prng = new Xoroshiro128StarStar(3, 4);
        // A tier-1 drone flies (an engine) but is too low for a secondary or countermeasure.
        FrameLoadout drone = ProceduralLoadoutGenerator.GenerateLoadout(MobArchetype.SwarmDrone, 1, EliteSpawnModifier.CreateStandard(),
            FactionDoctrine.BeltaZaDirectorate, ref prng);
        // The expected ids follow the array order below. An empty slot maps through e?.ItemId to
        // null.
        Assert.Equal(new uint?[] { 1001, 4001, 5001, 6001, 3001, null, null },
            new[] { drone.StandardPrimary, drone.ArmorPlating, drone.RadarAvionics, drone.CpuComputer, drone.EngineThruster,
                drone.AdvancedSecondary, drone.AccessoryCountermeasure }.Select(e => e?.ItemId));
    }

    [Fact]
    public void Warehouse_deposit_into_a_named_slot_moves_all_or_nothing()
    {
        var vault = AccountWarehouseVault.CreateDefault();
        InventoryBag tab = vault.GetTab(0).Bag;
        var bag = new InventoryBag(4);
        // The bag holds 30 ammo in slot 0 and tab slot 0 holds 40. With a stack size of 50, only
        // 10 more fit there.
        bag.TryAddItem(Ammo, 30, out _);
        tab.TryAddItem(Ammo, 40, out _);

        // Asking for 30 into a slot with room for 10 moves nothing, not even a partial 10, as the
        // next line checks.
        Assert.Equal(WarehouseTransferResult.DestinationFull, vault.TryDeposit(bag, 0, 0, targetSlotIndex: 0, quantity: 30));
        Assert.Equal((40, 30), (tab.GetSlot(0).Quantity, bag.GetSlot(0).Quantity));

        Assert.Equal(WarehouseTransferResult.Success, vault.TryDeposit(bag, 0, 0, targetSlotIndex: 0, quantity: 10));
        // The remaining 20 go into the empty slot 1, and bag slot 0 ends empty after all 30 have
        // moved.
        Assert.Equal(WarehouseTransferResult.Success, vault.TryDeposit(bag, 0, 0, targetSlotIndex: 1, quantity: 20));
        Assert.Equal((50, 20), (tab.GetSlot(0).Quantity, tab.GetSlot(1).Quantity));
        Assert.True(bag.GetSlot(0).IsEmpty);
    }

    [Fact]
    public void Buyback_needs_cargo_room_for_the_whole_stack()
    {
        var shop = new MerchantStorefrontResolver();
        // Records one sale of ammo. The buyback below returns 10 ammo and costs 100 credits.
        shop.RecordSoldItem(1, 8006, 10, 100);
        var bag = new InventoryBag(2);
        bag.TryAddItem(Ammo, 45, out _);
        bag.TryAddItem(Item(8001), 1, out _);
        long credits = 1000;

        // Five more fit on the ammo stack and the other slot is taken.
        Assert.False(shop.TryRepurchaseItem(8006, ref credits, bag, out string reason));
        Assert.Equal("Insufficient inventory cargo space for buyback.", reason);
        // A refused buyback charges nothing.
        Assert.Equal(1000L, credits);

        // Freeing the second slot gives room for the whole 10: 5 on the ammo stack and 5 in the
        // freed slot.
        bag.TryRemoveItem(8001, 1);
        Assert.True(shop.TryRepurchaseItem(8006, ref credits, bag, out _));
        // 1000 - 100 = 900 credits, and 45 + 10 = 55 ammo.
        Assert.Equal((900L, 55), (credits, bag.CountItem(8006)));
    }

    /// <summary>
    /// Ada starts with 1000 credits and 10 ore, and Bo with 50 credits and a full bag. Pilot ids 1
    /// and 2 are the ids the sessions use later.
    /// </summary>
    private static (PilotRpgCoordinator Ada, PilotRpgCoordinator Bo, P2PTradeExchangeSession Trade) NewTrade()
    {
        var ada = new PilotRpgCoordinator { Credits = 1000 };
        var bo = new PilotRpgCoordinator { Credits = 50 };
        ada.Inventory.TryAddItem(Ore, 10, out _);
        // Bo's every slot holds a cannon, which does not stack.
        bo.Inventory.TryAddItem(Cannon, bo.Inventory.Capacity, out _);
        return (ada, bo, new P2PTradeExchangeSession(1, "Ada", ada, 2, "Bo", bo));
    }

    /// <summary>
    /// Both pilots confirm and then lock before the swap is run. The results of those steps are
    /// discarded, so only the swap result is checked.
    /// </summary>
    private static bool LockAndExecute(P2PTradeExchangeSession trade, out string reason)
    {
        trade.TryConfirmTrade(1, out _);
        trade.TryConfirmTrade(2, out _);
        trade.TryLockTrade(1, out _);
        trade.TryLockTrade(2, out _);
        return trade.TryExecuteSwap(out reason);
    }

    [Fact]
    public void P2P_trade_needs_cargo_room_and_counts_the_slot_the_receiver_gives_up()
    {
        var (ada, bo, trade) = NewTrade();
        trade.TryOfferItem(1, 0, 4, out _);
        // Bo's bag is full, so the swap fails, cancels the session and leaves all 10 of Ada's ore
        // in place.
        Assert.False(LockAndExecute(trade, out string reason));
        Assert.Equal("Pilot Bo lacks cargo space to receive the traded items.", reason);
        Assert.Equal(P2PTradeSessionState.Cancelled, trade.State);
        Assert.Equal(10, ada.Inventory.CountItem(Ore.ItemId));

        (ada, bo, trade) = NewTrade();
        trade.TryOfferItem(1, 0, 4, out _);
        // Bo gives up one cannon from slot 0. That slot counts as free for the incoming ore, so
        // the same offer now succeeds.
        trade.TryOfferItem(2, 0, 1, out _);
        Assert.True(LockAndExecute(trade, out reason), reason);
        Assert.Equal((6, 1), (ada.Inventory.CountItem(Ore.ItemId), ada.Inventory.CountItem(1001)));
        // Bo ends with 35 cannons after giving one away, so the bag filled with one cannon per
        // slot has 36 slots.
        Assert.Equal((4, 35), (bo.Inventory.CountItem(Ore.ItemId), bo.Inventory.CountItem(1001)));
    }

    [Fact]
    public void Direct_escrow_refuses_offers_that_together_ask_more_than_the_slot_holds()
    {
        // The direct escrow lets one slot be offered twice; together the offers ask more than it holds.
        var (ada, bo, _) = NewTrade();
        var escrow = new DirectTradeEscrowSession(1, "Ada", ada, 2, "Bo", bo);
        // Two offers of 6 from slot 0 are both accepted, and together they ask 12 of the 10 ore
        // held.
        Assert.True(escrow.TryOfferItem(1, 0, 6, out _) && escrow.TryOfferItem(1, 0, 6, out _));
        // The anti-scam timer is run out before locking. Here locking comes before confirming, the
        // reverse of the P2P helper's order.
        escrow.AdvanceTimer(DirectTradeEscrowSession.AntiScamDurationSeconds);
        foreach (uint pilot in new uint[] { 1, 2 }) escrow.TryLockTrade(pilot, out _);
        foreach (uint pilot in new uint[] { 1, 2 }) escrow.TryConfirmTrade(pilot, out _);
        Assert.False(escrow.TryCommitAtomicEscrow(out string reason));
        Assert.Equal("Pilot Ada no longer holds enough Refined Titanium Ore to fulfill trade.", reason);
        // The failed commit moves nothing: Ada still has all 10 ore and Bo none.
        Assert.Equal((10, 0), (ada.Inventory.CountItem(Ore.ItemId), bo.Inventory.CountItem(Ore.ItemId)));
    }
}
