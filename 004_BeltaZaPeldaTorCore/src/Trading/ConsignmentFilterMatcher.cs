using System;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;

namespace BeltaZa.PeldaTor.Core.Trading
{
    /// <summary>
    /// Pure static matcher testing a listing record against constraint queries:
    /// frame roles, slot kinds, equipment levels and minimum rarity tiers.
    /// </summary>
    public static class ConsignmentFilterMatcher
    {
        /// <summary>
        /// Evaluates if a marketplace listing matches parameter filter conditions.
        /// </summary>
        public static bool Matches(ConsignmentListing listing, in ConsignmentSearchFilter filter, long nowUtc)
        {
            // Listings that are sold, cancelled or expired never match, whatever the filter.
            ArgumentNullException.ThrowIfNull(listing);

            if (listing.IsSold || listing.IsCancelled || nowUtc >= listing.ExpirationUtcTimestamp)
            {
                return false;
            }

            // A Universal role filter matches every listing role.
            if (filter.FrameRole.HasValue &&
                filter.FrameRole.Value != FrameRole.Universal &&
                listing.FrameRole != filter.FrameRole.Value)
            {
                return false;
            }

            if (filter.SlotKind.HasValue && listing.Item.SlotKind != filter.SlotKind.Value)
            {
                return false;
            }

            // Minimum and maximum level are inclusive bounds on the item's required level.
            if (filter.MinLevel.HasValue && listing.Item.RequiredLevel < filter.MinLevel.Value)
            {
                return false;
            }

            if (filter.MaxLevel.HasValue && listing.Item.RequiredLevel > filter.MaxLevel.Value)
            {
                return false;
            }

            // Rarity is compared by enum order, so higher-ordered rarities pass.
            if (filter.MinRarity.HasValue && listing.Item.Rarity < filter.MinRarity.Value)
            {
                return false;
            }

            return true;
        }
    }
}
