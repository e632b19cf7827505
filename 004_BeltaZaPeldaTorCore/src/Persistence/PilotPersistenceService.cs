using System;
using System.IO;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace BeltaZa.PeldaTor.Core.Persistence;

/// <summary>
/// Disk-backed persistence for pilot profiles:
///   - Checkpoints are written atomically through async file streams, keeping the previous one as a backup.
///   - A write-ahead log mirrors every transaction entry line-by-line to disk,
///     not in process memory alone, supporting hard-crash resumption.
///
/// On-disk layout under a root directory:
///   <root>/profiles/<pilotId>.json     — atomic snapshot (write tmp -> replace)
///   <root>/wal/<pilotId>.wal           — line-delimited JSON transaction log
/// </summary>
public sealed class PilotPersistenceService : IDisposable
{
    private readonly string _profilesDirectory;
    private readonly string _walDirectory;
    /// <summary>
    /// Count of 1 makes this a mutex that works across awaits, unlike lock.
    /// </summary>
    private readonly SemaphoreSlim _lock = new(1, 1);

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true,
        // Vector3 and Quaternion keep X, Y, Z (and W) in fields, which are skipped without this.
        IncludeFields = true
    };

    private static readonly JsonSerializerOptions CompactJsonOptions = new()
    {
        WriteIndented = false,
        PropertyNameCaseInsensitive = true
    };

    public PilotPersistenceService(string rootDirectory)
    {
        // Empty or whitespace roots are rejected so the files never land relative to the working
        // directory by accident.
        ArgumentException.ThrowIfNullOrWhiteSpace(rootDirectory);
        _profilesDirectory = Path.Combine(rootDirectory, "profiles");
        _walDirectory = Path.Combine(rootDirectory, "wal");

        Directory.CreateDirectory(_profilesDirectory);
        Directory.CreateDirectory(_walDirectory);
    }

    public string GetProfilePath(ulong pilotId) => Path.Combine(_profilesDirectory, $"{pilotId}.json");
    public string GetWalPath(ulong pilotId) => Path.Combine(_walDirectory, $"{pilotId}.wal");

    /// <summary>
    /// Appends a profile change as a transaction entry line to the pilot's write-ahead log.
    /// Uses async file writes so the caller is not blocked by I/O.
    /// </summary>
    public async ValueTask AppendWalEntryAsync(WalTransactionEntry entry, CancellationToken ct = default)
    {
        // All public operations share one semaphore, so appends, checkpoints and recovery never
        // overlap, even for different pilots.
        await _lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            var walPath = GetWalPath(entry.PilotId);
            var json = JsonSerializer.Serialize(entry, CompactJsonOptions);
            // One entry per line; recovery reads the log line by line, so each entry must
            // serialize without line breaks, which the compact options give.
            var line = json + Environment.NewLine;
            if (WalEndsMidLine(walPath))
            {
                // Start on a fresh line so a partial line left by a crash stays separate.
                line = Environment.NewLine + line;
            }

            await File.AppendAllTextAsync(walPath, line, ct).ConfigureAwait(false);
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <summary>
    /// Atomic checkpoint (write tmp -> flip) that preserves the previous
    /// checkpoint as a rotating backup so partial writes can never corrupt the active profile file.
    /// </summary>
    public async ValueTask CreateCheckpointAsync(PilotPersistentProfile profile, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(profile);

        await _lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            var targetPath = GetProfilePath(profile.PilotId);
            var tempPath = targetPath + ".tmp";
            var backupPath = targetPath + ".bak";

            // Write the snapshot to a temporary file using an async FileStream.
            await using (var fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None, bufferSize: 4096, useAsync: true))
            {
                await JsonSerializer.SerializeAsync(fs, profile, JsonOptions, ct).ConfigureAwait(false);
                await fs.FlushAsync(ct).ConfigureAwait(false);
            }

            // Preserve last-known-good checkpoint before replacing
            if (File.Exists(targetPath))
            {
                // The backup is copied before the replace so the previous snapshot survives even
                // if the new one turns out unreadable; an existing .bak is overwritten, so only
                // one generation is kept.
                File.Copy(targetPath, backupPath, overwrite: true);
            }

            // File.Move with overwrite replaces the profile in one step, so a reader sees either
            // the old or the new snapshot, never a half-written one; a crash before this line
            // leaves only the .tmp file behind.
            File.Move(tempPath, targetPath, overwrite: true);

            // WAL no longer needed once the snapshot is authoritative
            var walPath = GetWalPath(profile.PilotId);
            if (File.Exists(walPath))
            {
                // Deleting the log only after the move means a crash between the two steps leaves
                // entries that are replayed on top of a snapshot that already holds them.
                File.Delete(walPath);
            }
        }
        finally
        {
            _lock.Release();
        }
    }

    /// <summary>
    /// Load the latest checkpoint and replay any trailing WAL entries to reconstruct state.
    /// </summary>
    public async ValueTask<PilotPersistentProfile?> RecoverPilotProfileAsync(ulong pilotId, CancellationToken ct = default)
    {
        await _lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            PilotPersistentProfile? profile = null;

            var targetPath = GetProfilePath(pilotId);
            if (File.Exists(targetPath))
            {
                var json = await File.ReadAllTextAsync(targetPath, ct).ConfigureAwait(false);
                profile = JsonSerializer.Deserialize<PilotPersistentProfile>(json, JsonOptions);
            }

            // Replay WAL for hard-crash resumption
            var walPath = GetWalPath(pilotId);
            if (!File.Exists(walPath))
            {
                return profile;
            }

            // A log with no snapshot still yields a profile: entries are replayed onto a default
            // one, whose name is built from the id, for example pilot 42 becomes "Pilot_42".
            profile ??= PilotPersistentProfile.CreateDefault(pilotId, $"Pilot_{pilotId}", 1, 1);

            var walLines = await File.ReadAllLinesAsync(walPath, ct).ConfigureAwait(false);
            foreach (var line in walLines)
            {
                if (string.IsNullOrWhiteSpace(line))
                {
                    continue;
                }

                try
                {
                    var entry = JsonSerializer.Deserialize<WalTransactionEntry>(line, CompactJsonOptions);
                    profile = ReplayWalEntry(profile, entry);
                }
                catch (JsonException)
                {
                    // Tolerate partial trailing line from a hard crash mid-append.
                }
            }

            return profile;
        }
        finally
        {
            _lock.Release();
        }
    }

    private static PilotPersistentProfile ReplayWalEntry(PilotPersistentProfile current, in WalTransactionEntry entry)
    {
        // Unknown types and payloads that don't parse as numbers leave the profile unchanged.
        // LevelUp sets the level outright, while AddCredits adds to the points, so replaying the
        // same AddCredits line twice counts it twice.
        return entry.TransactionType switch
        {
            "LevelUp" when int.TryParse(entry.PayloadJson, out var newLevel)
                => current with { Level = newLevel },
            "AddCredits" when long.TryParse(entry.PayloadJson, out var add)
                => current with { WarContributionPoints = current.WarContributionPoints + add },
            _ => current
        };
    }

    private static bool WalEndsMidLine(string walPath)
    {
        var info = new FileInfo(walPath);
        if (!info.Exists || info.Length == 0)
        {
            return false;
        }

        using var fs = new FileStream(walPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        fs.Seek(-1, SeekOrigin.End);
        return fs.ReadByte() != '\n';
    }

    public void Dispose() => _lock.Dispose();
}
