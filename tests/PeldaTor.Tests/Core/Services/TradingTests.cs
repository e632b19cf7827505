/*
 * Tests for trading. They cover a consignment broker backed by an on-disk ledger in a per-instance
 * temporary folder, and two-party trade sessions built on pilot coordinators. They also cover a
 * merchant storefront with a buyback ring, station services that spend only what credits cover,
 * and a bonus manager feeding trade prices. Helpers build pilots holding one stack and run a
 * standard ore-for-credits offer through confirm and then lock, the order a swap requires. Dispose
 * removes the folder.
 */
using BeltaZa.PeldaTor.Core.Bonuses;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Persistence;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.Trading;

namespace PeldaTor.Tests.Core;

public sealed class TradingTests : IDisposable
{
    /// <summary>
    /// A fresh random folder per test instance keeps ledger files from different runs apart;
    /// Dispose deletes it with everything inside.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    private static readonly InventoryItemData Ore = InventoryItemData.CreateMineral(9001, "Ore");

    public void Dispose()
    {
        if (Directory.Exists(_root)) Directory.Delete(_root, recursive: true);
    }

    /// <summary>
    /// Builds a pilot with the given credits and a single stack of the item. On the empty inventory
    /// that stack is what the offers below address as slot 0.
    /// </summary>
    private static PilotRpgCoordinator Pilot(long credits, InventoryItemData item, int quantity)
    {
        var pilot = new PilotRpgCoordinator { Credits = credits };
        pilot.Inventory.TryAddItem(item, quantity, out _);
        return pilot;
    }

    /// <summary>
    /// Pilot 1 offers 20 units from slot 0 and pilot 2 offers 300 credits; both must succeed before
    /// anyone can confirm.
    /// </summary>
    private static P2PTradeExchangeSession OfferOreForCredits(PilotRpgCoordinator a, PilotRpgCoordinator b)
    {
        var session = new P2PTradeExchangeSession(1, "Ace", a, 2, "Bolt", b);
        Assert.True(session.TryOfferItem(1, 0, 20, out _));
        Assert.True(session.TrySetCreditOffer(2, 300, out _));
        return session;
    }

    /// <summary>
    /// Both parties confirm before either locks. The P2P test shows that locking before
    /// confirmation is refused.
    /// </summary>
    private static void ConfirmAndLock(P2PTradeExchangeSession session)
    {
        Assert.True(session.TryConfirmTrade(1, out _) && session.TryConfirmTrade(2, out _));
        Assert.True(session.TryLockTrade(1, out _) && session.TryLockTrade(2, out _));
    }

    [Fact]
    public async Task Broker_sells_pays_the_seller_by_escrow_mail_and_returns_expired_items()
    {
        using var ledger = new UniverseLedgerRepository(_root);
        var broker = new ConsignmentBrokerService(ledger);
        // The durability of 80 is carried through to the item later returned by escrow mail.
        var item = new EquipmentItem(1001, "Vulcan", EquipmentSlotKind.StandardPrimaryWeapon, ItemRarity.Rare, 5, default, CurrentDurability: 80);
        // An unsupported duration becomes 24 hours.
        var sold = broker.CreateListing(77, "Seller", item, FrameRole.Interceptor, 1000, 36, 1000);
        // 86,400 seconds is 24 hours added to the creation time of 1000.
        Assert.Equal(1000 + 86_400, sold.ExpirationUtcTimestamp);
        // A Universal role filter still matches the Interceptor listing, and level 5 and Rare pass
        // minimums of 5 and Rare, so the minimums are inclusive.
        Assert.Single(broker.SearchListings(new ConsignmentSearchFilter(FrameRole.Universal, MinLevel: 5, MinRarity: ItemRarity.Rare), 1000));

        // A buyer with 999 credits cannot meet the 1000 price. A buyer whose inventory holds 36 ×
        // 999 ore is also refused, and that failed attempt leaves its 5000 credits untouched.
        Assert.False(await broker.TryInstantBuyoutAsync(2, new PilotRpgCoordinator { Credits = 999 }, sold.ListingId, 2000));
        var fullBuyer = Pilot(5000, Ore, 36 * 999);
        Assert.False(await broker.TryInstantBuyoutAsync(2, fullBuyer, sold.ListingId, 2000));
        Assert.Equal(5000, fullBuyer.Credits);

        var buyer = new PilotRpgCoordinator { Credits = 1500 };
        // A successful buyout takes the 1000 price and delivers item 1001, and the listing cannot
        // be bought again. The seller's escrow mailbox receives 950, which is 50 less than the
        // price.
        Assert.True(await broker.TryInstantBuyoutAsync(2, buyer, sold.ListingId, 2000));
        Assert.Equal((500L, 1), (buyer.Credits, buyer.Inventory.CountItem(1001)));
        Assert.False(await broker.TryInstantBuyoutAsync(3, new PilotRpgCoordinator { Credits = 5000 }, sold.ListingId, 2000));
        Assert.Equal(950, (await ledger.LoadEscrowMailboxAsync(77))!.UnclaimedCredits);

        // Listings of 12 and 48 hours are created at time 1000, and only seller 77 may cancel. At
        // 1000 + 43,200, exactly 12 hours, the short listing expires; a second pass finds nothing
        // left to process.
        var expiring = broker.CreateListing(77, "Seller", item, FrameRole.Interceptor, 400, 12, 1000);
        var cancelled = broker.CreateListing(77, "Seller", item, FrameRole.Interceptor, 400, 48, 1000);
        Assert.False(broker.TryCancelListing(78, cancelled.ListingId, out _));
        Assert.True(broker.TryCancelListing(77, cancelled.ListingId, out _));
        Assert.Equal(1, await broker.ProcessExpiredListingsAsync(1000 + 43_200));
        Assert.Equal(0, await broker.ProcessExpiredListingsAsync(1000 + 43_200));
        // The expired listing is gone even at a time before its expiry, so it cannot be bought.
        Assert.False(await broker.TryInstantBuyoutAsync(2, buyer, expiring.ListingId, 1000));
        var mailbox = await ledger.LoadEscrowMailboxAsync(77);
        // The mailbox holds a single item, the expired one, so the cancelled listing's item was
        // not mailed.
        Assert.Equal((950L, 1001u, 80), (mailbox!.UnclaimedCredits, mailbox.UnclaimedItems.Single().ItemId, mailbox.UnclaimedItems.Single().Durability));
    }

    [Fact]
    public void P2P_trade_swaps_after_both_confirm_and_lock_and_any_change_asks_again()
    {
        // Pilot a starts with 100 credits and 50 ore, and pilot b with 1000 credits and 5 kits.
        var a = Pilot(100, Ore, 50);
        var b = Pilot(1000, InventoryItemData.CreateConsumable(8001, "Kit"), 5);
        var session = OfferOreForCredits(a, b);
        // A further offer from slot 0 is refused, as is an offer from pilot 3, who is not in the
        // session. Pilot 1 cannot offer 101 credits while holding 100, and locking before
        // confirmation fails.
        Assert.False(session.TryOfferItem(1, 0, 5, out _));
        Assert.False(session.TryOfferItem(3, 1, 1, out _));
        Assert.False(session.TrySetCreditOffer(1, 101, out _));
        Assert.False(session.TryLockTrade(1, out _));
        Assert.True(session.TryConfirmTrade(1, out _) && session.TryConfirmTrade(2, out _));
        // Any change after both confirmed returns the session to ItemsOffered and clears the
        // confirmations, so both must confirm again.
        Assert.True(session.TryOfferItem(2, 0, 1, out _));
        Assert.Equal((P2PTradeSessionState.ItemsOffered, false), (session.State, session.PartyA.IsConfirmed));

        ConfirmAndLock(session);
        // Once both have locked, offers are frozen.
        Assert.False(session.TryOfferItem(1, 0, 1, out _));
        // In the swap, a gains 300 credits and 1 kit and gives 20 ore: 100 + 300 = 400, and 50 −
        // 20 = 30. Pilot b pays 300 and the kit: 1000 − 300 = 700, and 5 − 1 = 4.
        Assert.True(session.TryExecuteSwap(out _));
        Assert.Equal((400L, 30, 1), (a.Credits, a.Inventory.CountItem(9001), a.Inventory.CountItem(8001)));
        Assert.Equal((700L, 20, 4), (b.Credits, b.Inventory.CountItem(9001), b.Inventory.CountItem(8001)));
    }

    [Fact]
    public void Trades_with_a_missing_item_are_cancelled_and_direct_escrow_waits_out_its_cooldown()
    {
        var a = Pilot(100, Ore, 50);
        var b = new PilotRpgCoordinator { Credits = 1000 };
        var session = OfferOreForCredits(a, b);
        ConfirmAndLock(session);
        // Emptying a's slot after the lock makes the swap fail with a reason and cancels the
        // session, and b's 1000 credits stay put.
        a.Inventory.TryDeductFromSlot(0, 50);
        Assert.False(session.TryExecuteSwap(out string reason));
        Assert.Contains("no longer holds", reason);
        Assert.Equal((P2PTradeSessionState.Cancelled, 1000L), (session.State, b.Credits));

        // In direct escrow, an offer starts a cooldown, so locking is refused until AdvanceTimer
        // has covered AntiScamDurationSeconds. Pilot 1's confirmation is still refused right after
        // its lock.
        var escrow = new DirectTradeEscrowSession(1, "Ace", Pilot(0, Ore, 50), 2, "Bolt", b);
        Assert.True(escrow.TryOfferItem(1, 0, 10, out _));
        Assert.False(escrow.TryLockTrade(1, out _));
        escrow.AdvanceTimer(DirectTradeEscrowSession.AntiScamDurationSeconds);
        Assert.True(escrow.TryLockTrade(1, out _));
        Assert.False(escrow.TryConfirmTrade(1, out _));
    }

    [Fact]
    public void Storefront_prices_buyback_and_station_services_charge_what_credits_cover()
    {
        // Discount and tax are capped at half each.
        Assert.Equal(75, MerchantStorefrontResolver.CalculateBuyPrice(100, 0.9f, 0.9f));

        var store = new MerchantStorefrontResolver();
        var bag = new InventoryBag();
        // The sale is recorded with item 8001, quantity 3 and a buyback cost of 60. Fifty credits
        // are refused, while 100 leaves 40 and returns all 3 units; after that the entry is gone.
        store.RecordSoldItem(10, 8001, 3, 60);
        long credits = 50;
        Assert.False(store.TryRepurchaseItem(8001, ref credits, bag, out _));
        credits = 100;
        Assert.True(store.TryRepurchaseItem(8001, ref credits, bag, out _));
        Assert.Equal((40L, 3), (credits, bag.CountItem(8001)));
        Assert.False(store.TryRepurchaseItem(8001, ref credits, bag, out _));
        // The ring keeps the last 16 sales, so the 9001 sale is gone after 16 more.
        for (uint i = 0; i < 17; i++) store.RecordSoldItem(20 + i, i == 0 ? 9001u : 9002u, 1, 1);
        Assert.False(store.TryRepurchaseItem(9001, ref credits, bag, out _));

        // With 100 credits, 50 rounds and a cap of 200, only 50 rounds are bought and all 100
        // credits are spent, which is 2 credits a round.
        long wallet = 100;
        int ammo = 50;
        Assert.True(TradeServiceMaintenanceResolver.TryReplenishCannonAmmo(ref wallet, ref ammo, 200, out int rounds, out _, out _));
        Assert.Equal((50, 0L, 100), (rounds, wallet, ammo));
        // Repair stops where credits run out. Of 23 credits, 20 buy 4 hull points at 5 a point,
        // and the remaining 3 buy nothing.
        var vitals = FrameVitalsState.CreateDefault(maxHull: 100f) with { HullIntegrity = 80f };
        long purse = 23;
        Assert.True(TradeServiceMaintenanceResolver.TryRepairHull(ref purse, ref vitals, out _, out _, out _));
        Assert.Equal((3L, 84f), (purse, vitals.HullIntegrity));
    }

    [Fact]
    public void Bonuses_multiply_by_scope_expire_and_clamp_trade_prices()
    {
        // The bonuses are a scripted global buy multiplier of 1.5, a runtime multiplier of 0.8 on
        // item 5 expiring at tick 200, and a sell multiplier of 10 for trader 1.
        var bonuses = new BonusManager();
        bonuses.ReplaceScriptedBonuses([new Bonus(BonusKind.BuyPrice, BonusScope.Global, 0, 1.5f)]);
        bonuses.AddRuntimeBonus(new Bonus(BonusKind.BuyPrice, BonusScope.Item, 5, 0.8f, ExpiresAtTick: 200));
        bonuses.AddRuntimeBonus(new Bonus(BonusKind.SellPrice, BonusScope.Trader, 1, 10f));

        // For item 5 at tick 100 the price is 10 × 1.5 × 0.8 = 12, and item 6 gets only 1.5,
        // giving 15. At tick 200 the item bonus no longer applies, so the expiry tick itself
        // counts as expired.
        Assert.Equal(12, TradePriceCalculator.ComputeBuyPrice(10, 5u, 1u, bonuses, 100));
        Assert.Equal(15, TradePriceCalculator.ComputeBuyPrice(10, 6u, 1u, bonuses, 100));
        Assert.Equal(15, TradePriceCalculator.ComputeBuyPrice(10, 5u, 1u, bonuses, 200));
        // 10x is clamped to the 4x ceiling; another trader gets no sell bonus; zero is floored at 1.
        Assert.Equal(40, TradePriceCalculator.ComputeSellPrice(10, 5u, 1u, bonuses, 100));
        Assert.Equal(10, TradePriceCalculator.ComputeSellPrice(10, 5u, 2u, bonuses, 100));
        Assert.Equal(1, TradePriceCalculator.ComputeSellPrice(0, 5u, 2u, bonuses, 100));
        // After pruning at tick 200 only the global 1.5 remains for item 5.
        bonuses.PruneExpired(200);
        Assert.Equal(1.5f, bonuses.GetMultiplier(BonusKind.BuyPrice, 5u, 1u, 0));
    }
}
