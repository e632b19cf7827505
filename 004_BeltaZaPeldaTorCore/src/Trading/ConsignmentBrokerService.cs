/*
 * Runs an in-memory consignment market: sellers list items at a fixed price, buyers search and buy
 * them instantly, and sellers can cancel their own open listings. Listings are immutable records
 * kept in one list, and each state change swaps in a copy flagged sold or cancelled. A buyout
 * charges the buyer and fills their inventory straight away, then mails the seller's proceeds
 * through ConsignmentEscrowMailDispatcher. ProcessExpiredListingsAsync must be called periodically
 * to close expired listings and mail their items back to sellers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Persistence;
using BeltaZa.PeldaTor.Core.Progression;

namespace BeltaZa.PeldaTor.Core.Trading
{
    /// <summary>
    /// Broker engine modeling marketplace listings, broker fee deductions,
    /// and asynchronous escrow mailbox settlements.
    /// </summary>
    public sealed class ConsignmentBrokerService
    {
        /// <summary>
        /// Fraction of the sale price kept by the broker; a 1000-credit sale pays the seller 950,
        /// with any fraction of a credit dropped.
        /// </summary>
        public const float BrokerCutPercentage = 0.05f;

        private readonly UniverseLedgerRepository? _repository;
        /// <summary>
        /// Entries are replaced by flagged copies, never removed, so this list and
        /// ActiveListingCount also include sold, cancelled and expired listings.
        /// </summary>
        private readonly List<ConsignmentListing> _listings = new();
        /// <summary>
        /// Incremented before use, so the first listing gets id 1001.
        /// </summary>
        private ulong _nextListingId = 1000ul;

        public ConsignmentBrokerService(UniverseLedgerRepository? repository = null)
        {
            _repository = repository;
        }

        public int ActiveListingCount => _listings.Count;

        /// <summary>
        /// Places an item up for sale on the auction house.
        /// </summary>
        public ConsignmentListing CreateListing(
            ulong sellerPilotId,
            string sellerName,
            EquipmentItem item,
            FrameRole frameRole,
            long priceCredits,
            int durationHours,
            long currentUtcTimestamp)
        {
            ArgumentException.ThrowIfNullOrWhiteSpace(sellerName);
            ArgumentOutOfRangeException.ThrowIfNegativeOrZero(priceCredits);

            // Only 12 and 48 are kept; any other value, including zero or negatives, becomes 24.
            int durationHoursClamped = durationHours switch
            {
                12 => 12,
                48 => 48,
                _ => 24
            };

            // Adds the duration in seconds; a 24-hour listing created at timestamp 1000 expires at
            // 87400.
            long expiration = currentUtcTimestamp + (durationHoursClamped * 3600);
            ulong id = Interlocked.Increment(ref _nextListingId);

            var listing = new ConsignmentListing(
                ListingId: id,
                SellerPilotId: sellerPilotId,
                SellerName: sellerName,
                Item: item,
                FrameRole: frameRole,
                PriceCredits: priceCredits,
                CreatedUtcTimestamp: currentUtcTimestamp,
                ExpirationUtcTimestamp: expiration,
                IsSold: false,
                IsCancelled: false);

            _listings.Add(listing);
            return listing;
        }

        /// <summary>
        /// Queries available commodity trade listings matching an explicit search filter criteria context.
        /// </summary>
        public IReadOnlyList<ConsignmentListing> SearchListings(in ConsignmentSearchFilter filter, long currentUtcTimestamp)
        {
            var matches = new List<ConsignmentListing>();
            for (int i = 0; i < _listings.Count; i++)
            {
                // The matcher also drops sold, cancelled and expired listings, and the result is a
                // new list, so callers get a snapshot of open listings.
                if (ConsignmentFilterMatcher.Matches(_listings[i], in filter, currentUtcTimestamp))
                {
                    matches.Add(_listings[i]);
                }
            }

            return matches;
        }

        /// <summary>
        /// Executes an instant buyout, verifying buyer funds, granting the item, and asynchronously
        /// delivering the remaining payout to the seller's offline escrow mailbox.
        /// </summary>
        public async ValueTask<bool> TryInstantBuyoutAsync(
            ulong buyerPilotId,
            PilotRpgCoordinator buyerCoordinator,
            ulong listingId,
            long currentUtcTimestamp,
            CancellationToken ct = default)
        {
            ArgumentNullException.ThrowIfNull(buyerCoordinator);

            // Only open listings can be bought; an unknown, sold or cancelled id returns false
            // with nothing changed.
            int index = _listings.FindIndex(l => l.ListingId == listingId && !l.IsSold && !l.IsCancelled);
            if (index < 0) return false;

            var listing = _listings[index];
            // Expiry is checked here as well because an expired listing stays open until
            // ProcessExpiredListingsAsync flags it.
            if (currentUtcTimestamp >= listing.ExpirationUtcTimestamp)
            {
                return false;
            }

            if (buyerCoordinator.Credits < listing.PriceCredits)
            {
                return false;
            }

            var invItem = InventoryItemData.FromEquipment(listing.Item);
            // Funds and capacity are both checked before anything changes, so a rejected buyout
            // leaves the buyer and the listing untouched.
            if (!TradeInventoryCapacityHelper.CanAcceptItem(buyerCoordinator.Inventory.Slots, in invItem, 1))
            {
                return false;
            }

            // Charge the buyer and store equipment in local buyer pack
            buyerCoordinator.Credits -= listing.PriceCredits;
            int storedQty;
            buyerCoordinator.Inventory.TryAddItem(invItem, 1, out storedQty);

            // Mark listing complete
            _listings[index] = listing with { IsSold = true };

            // Offline escrow dispatch to mailbox
            long payoutCredits = (long)(listing.PriceCredits * (1.0f - BrokerCutPercentage));
            // Runs after the buyer is charged and the listing is flagged sold, so those changes
            // stand even if this delivery throws or is cancelled; with no repository nothing is
            // saved.
            await ConsignmentEscrowMailDispatcher.DeliverProceedsAsync(_repository, listing.SellerPilotId, payoutCredits, ct).ConfigureAwait(false);

            return true;
        }

        /// <summary>
        /// Cancels an active marketplace listing, returning the listed equipment to the seller.
        /// </summary>
        public bool TryCancelListing(ulong pilotId, ulong listingId, out EquipmentItem returnedItem)
        {
            returnedItem = default;
            // Matches only the seller's own open listing; the item is returned through the out
            // parameter rather than mailed, and stays default when this returns false.
            int index = _listings.FindIndex(l => l.ListingId == listingId && l.SellerPilotId == pilotId && !l.IsSold && !l.IsCancelled);
            if (index < 0) return false;

            var listing = _listings[index];
            _listings[index] = listing with { IsCancelled = true };
            returnedItem = listing.Item;
            return true;
        }

        /// <summary>
        /// Sweeps expired contract expirations, transferring unsold assets back to seller escrow mailboxes automatically.
        /// </summary>
        public async ValueTask<int> ProcessExpiredListingsAsync(long currentUtcTimestamp, CancellationToken ct = default)
        {
            int count = 0;
            for (int i = 0; i < _listings.Count; i++)
            {
                var l = _listings[i];
                // An expired open listing is flagged cancelled before its item is mailed back, and
                // deliveries are awaited one at a time in list order.
                if (!l.IsSold && !l.IsCancelled && currentUtcTimestamp >= l.ExpirationUtcTimestamp)
                {
                    _listings[i] = l with { IsCancelled = true };
                    count++;
                    await ConsignmentEscrowMailDispatcher.DeliverItemAsync(_repository, l.SellerPilotId, l.Item, ct).ConfigureAwait(false);
                }
            }

            // Counts only the listings closed by this sweep.
            return count;
        }
    }
}
