using System;
using System.Threading;
using System.Threading.Tasks;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Persistence;

namespace BeltaZa.PeldaTor.Core.Trading
{
    /// <summary>
    /// Offline queue manager depositing marketplace proceeds asynchronously into recipient escrow entries.
    /// </summary>
    public static class ConsignmentEscrowMailDispatcher
    {
        private static readonly SemaphoreSlim MailboxGate = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Sends asynchronous offline credits escrow payout deposits directly to the seller's mailbox.
        /// </summary>
        public static async ValueTask DeliverProceedsAsync(
            UniverseLedgerRepository? repo,
            ulong sellerPilotId,
            long credits,
            CancellationToken ct)
        {
            // Without a repository the proceeds are silently dropped.
            if (repo == null) return;

            await MailboxGate.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                var mailbox = await repo.LoadEscrowMailboxAsync(sellerPilotId, ct).ConfigureAwait(false);
                // A missing mailbox starts from zero credits and no items.
                long currentCredits = mailbox?.UnclaimedCredits ?? 0L;
                var currentItems = mailbox?.UnclaimedItems ?? Array.Empty<PersistentItemRecord>();

                var updated = new EscrowMailboxRecord(
                    PilotId: sellerPilotId,
                    UnclaimedCredits: currentCredits + credits,
                    UnclaimedItems: currentItems);

                // The whole mailbox is rewritten from the loaded copy; the gate keeps deliveries
                // in this dispatcher from interleaving between load and save.
                await repo.SaveEscrowMailboxAsync(updated, ct).ConfigureAwait(false);
            }
            finally
            {
                MailboxGate.Release();
            }
        }

        /// <summary>
        /// Dispatches cancelled or expired listing cargo directly back to the seller escrow mailboxes as physical items.
        /// </summary>
        public static async ValueTask DeliverItemAsync(
            UniverseLedgerRepository? repo,
            ulong sellerPilotId,
            EquipmentItem item,
            CancellationToken ct)
        {
            // Without a repository the returned item is silently dropped.
            if (repo == null) return;

            await MailboxGate.WaitAsync(ct).ConfigureAwait(false);
            try
            {
                var mailbox = await repo.LoadEscrowMailboxAsync(sellerPilotId, ct).ConfigureAwait(false);
                long currentCredits = mailbox?.UnclaimedCredits ?? 0L;
                var currentItems = mailbox?.UnclaimedItems ?? Array.Empty<PersistentItemRecord>();

                // Copies existing items so the loaded record is not mutated.
                var items = new System.Collections.Generic.List<PersistentItemRecord>(currentItems);
                // Only id, upgrade level and durability survive; instance id, slot and acquisition
                // data are reset to 0.
                items.Add(new PersistentItemRecord(
                    InstanceId: 0ul,
                    ItemId: item.ItemId,
                    SlotIndex: 0,
                    UpgradeLevel: item.UpgradeLevel,
                    AcquiredSector: 0u,
                    AcquiredShipClass: 0u,
                    AcquiredUtcUnix: 0L,
                    Durability: item.CurrentDurability,
                    Quantity: 1));

                // Credits are carried over unchanged.
                var updated = new EscrowMailboxRecord(
                    PilotId: sellerPilotId,
                    UnclaimedCredits: currentCredits,
                    UnclaimedItems: items);

                await repo.SaveEscrowMailboxAsync(updated, ct).ConfigureAwait(false);
            }
            finally
            {
                MailboxGate.Release();
            }
        }
    }
}
