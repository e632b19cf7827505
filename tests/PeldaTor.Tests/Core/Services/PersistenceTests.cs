/*
 * Checks recovery of pilot profiles from a checkpoint plus a write-ahead log, atomic replacement
 * in the universe ledger, and client settings with a backup, migration and default fallbacks. Each
 * test instance works under its own temporary root, which Dispose deletes. Profile recovery loads
 * the last checkpoint and applies the log lines in order. Lines that cannot be parsed or applied
 * are skipped.
 */
using System.Numerics;
using BeltaZa.PeldaTor.Core.Config;
using BeltaZa.PeldaTor.Core.Persistence;

namespace PeldaTor.Tests.Core;

public sealed class PersistenceTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own directory and no
    /// files leak between tests.
    /// </summary>
    private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(_root)) Directory.Delete(_root, recursive: true);
    }

    private static WalTransactionEntry Wal(ulong pilot, string type, string payload) => new(pilot, type, payload);

    [Fact]
    public async Task Pilot_profile_recovers_from_its_checkpoint_and_write_ahead_log()
    {
        using var service = new PilotPersistenceService(_root);
        // The checkpoint holds level 3, which the log later raises.
        var profile = PilotPersistentProfile.CreateDefault(7, "Vega", 2) with { Level = 3, Position = new Vector3(1, 2, 3) };
        await service.CreateCheckpointAsync(profile);
        await service.AppendWalEntryAsync(Wal(7, "LevelUp", "5"));
        await service.AppendWalEntryAsync(Wal(7, "AddCredits", "250"));
        // LevelUp sets the level to 5 instead of adding to it. Both AddCredits lines add to
        // WarContributionPoints: 250 + 50 = 300.
        await service.AppendWalEntryAsync(Wal(7, "AddCredits", "50"));

        var recovered = await service.RecoverPilotProfileAsync(7);
        Assert.Equal(("Vega", 5, 300L), (recovered!.Callsign, recovered.Level, recovered.WarContributionPoints));
        Assert.Equal(new Vector3(1, 2, 3), recovered.Position);
        // The orientation was never set, so it comes back as the identity.
        Assert.Equal(Quaternion.Identity, recovered.Orientation);

        // A new checkpoint makes the log redundant and keeps the previous snapshot as a backup.
        await service.CreateCheckpointAsync(recovered);
        // After the checkpoint, the log file is gone and the previous profile is kept with a .bak
        // suffix. Recovery then reads level 5 from the checkpoint alone.
        Assert.False(File.Exists(service.GetWalPath(7)));
        Assert.True(File.Exists(service.GetProfilePath(7) + ".bak"));
        Assert.Equal(5, (await service.RecoverPilotProfileAsync(7))!.Level);
    }

    [Fact]
    public async Task Recovery_replays_a_log_without_snapshot_and_skips_torn_and_unknown_lines()
    {
        using var service = new PilotPersistenceService(_root);
        // With neither snapshot nor log, recovery returns null.
        Assert.Null(await service.RecoverPilotProfileAsync(9));

        await service.AppendWalEntryAsync(Wal(9, "LevelUp", "4"));
        // A LevelUp whose payload is not a number and a Teleport entry are skipped, so the valid
        // lines still apply.
        await service.AppendWalEntryAsync(Wal(9, "LevelUp", "not a number"));
        await service.AppendWalEntryAsync(Wal(9, "Teleport", "1"));
        await service.AppendWalEntryAsync(Wal(9, "AddCredits", "70"));
        // A crash in the middle of an append leaves half a line at the end.
        await File.AppendAllTextAsync(service.GetWalPath(9), "{\"PilotId\":9,\"TransactionType\":\"LevelUp\",\"Payl");

        var recovered = await service.RecoverPilotProfileAsync(9);
        // Without a snapshot, the profile starts with the callsign Pilot_9. The LevelUp and
        // AddCredits lines bring it to level 4 and 70 points, and the torn last line is ignored.
        Assert.Equal(("Pilot_9", 4, 70L), (recovered!.Callsign, recovered.Level, recovered.WarContributionPoints));
    }

    [Fact]
    public async Task Universe_ledger_replaces_records_atomically_and_reads_missing_ones_as_null()
    {
        using var ledger = new UniverseLedgerRepository(_root);
        await ledger.SaveMarketListingAsync(new MarketConsignmentRecord(42, 7, 1001, 3, 900, 5000, false));
        // The second save replaces the first listing, and no .tmp file is left in the market
        // folder.
        await ledger.SaveMarketListingAsync(new MarketConsignmentRecord(42, 7, 1001, 3, 900, 5000, true));
        Assert.True((await ledger.LoadMarketListingAsync(42))!.IsSold);
        Assert.Null(await ledger.LoadMarketListingAsync(43));
        Assert.Empty(Directory.GetFiles(Path.Combine(_root, "market"), "*.tmp"));

        // A mailbox of credits and one item reads back with the same values.
        var item = new PersistentItemRecord(1, 1001, 0, 2, 3, 4, 5, 80, 1);
        await ledger.SaveEscrowMailboxAsync(new EscrowMailboxRecord(7, 950, [item]));
        var mailbox = await ledger.LoadEscrowMailboxAsync(7);
        Assert.Equal((950L, item), (mailbox!.UnclaimedCredits, mailbox.UnclaimedItems.Single()));
    }

    [Fact]
    public async Task Client_settings_round_trip_fall_back_to_the_backup_and_migrate_old_files()
    {
        string path = Path.Combine(_root, "settings", "client.json");
        // A settings file that does not exist loads as the defaults.
        Assert.Equal(ClientPreferencesSnapshot.CreateDefault(), await ClientSettingsRepository.LoadSettingsAsync(path));

        var first = ClientPreferencesSnapshot.CreateDefault() with { MasterVolume = 0.4f, InvertPitch = true };
        await ClientSettingsRepository.SaveSettingsAsync(path, first);
        await ClientSettingsRepository.SaveSettingsAsync(path, first with { MasterVolume = 0.6f });
        Assert.Equal(0.6f, (await ClientSettingsRepository.LoadSettingsAsync(path)).MasterVolume);

        // With the main file deleted, loading falls back to the backup, which holds the save made
        // before the last one.
        File.Delete(path);
        Assert.Equal(first, await ClientSettingsRepository.LoadSettingsAsync(path));

        await File.WriteAllTextAsync(path, "{ \"MasterVolume\": 0.3, \"InvertPitch\": true, \"ResolutionWidth\": 800 }");
        var migrated = await ClientSettingsRepository.LoadSettingsAsync(path);
        // The file has no schema version. It loads as version 2 with the given volume and pitch,
        // while the width reads as 1920 and not 800.
        Assert.Equal((2, 0.3f, true, 1920), (migrated.SchemaVersion, migrated.MasterVolume, migrated.InvertPitch, migrated.ResolutionWidth));

        await File.WriteAllTextAsync(path, "{ \"MasterVolume\": ");
        // A truncated JSON file loads as the defaults.
        Assert.Equal(ClientPreferencesSnapshot.CreateDefault(), await ClientSettingsRepository.LoadSettingsAsync(path));
    }
}
