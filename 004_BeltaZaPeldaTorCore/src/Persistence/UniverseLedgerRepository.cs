/*
 * Stores game records as one JSON file per record under a root directory, and appends security
 * audit entries to a single log file. UniverseLedgerRepository creates its subfolders when it is
 * built and runs every save, load and audit append through one SemaphoreSlim, so file work inside
 * one instance runs one call at a time. Its saves write a ".tmp" sibling and then move it over the
 * target. ZoneWorldStateRepository is static and takes no lock; each save keeps the previous zone
 * file as ".bak", and loads fall back to that copy when the primary file is missing or fails to
 * parse.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BeltaZa.PeldaTor.Core.Persistence;

/// <summary>
/// Saved under squadrons with SquadronId as the file name, so saving two records with the same id
/// leaves only the later one.
/// </summary>
public sealed record PersistentSquadronRecord(
    ulong SquadronId,
    string Name,
    string Tag,
    ulong LeaderPilotId,
    int Level,
    IReadOnlyList<PersistentSquadronMemberRecord> Members,
    IReadOnlyList<PersistentItemRecord> VaultItems,
    int SavedFormationKind);

public sealed record PersistentPilotCodexRecord(
    ulong PilotId,
    IReadOnlyList<uint> CompletedDialogueBranchIds,
    IReadOnlyDictionary<uint, int> ActiveBountyCounters,
    IReadOnlyList<uint> DiscoveredMapSectorIds,
    IReadOnlyList<uint> UnlockedCodexEntryIds);

/// <summary>
/// Each append writes one JSON object to audit.log; because the shared options indent output, an
/// entry spans several lines, not one.
/// </summary>
public readonly record struct SecurityAuditLogRecord(
    long TimestampUtc,
    string IssuerCallsign,
    string CommandKind,
    string TargetCallsign,
    string Reason,
    string CryptographicHash);

public sealed class UniverseLedgerRepository : IDisposable
{
    /// <summary>
    /// PropertyNameCaseInsensitive matters only when reading, so files whose property names differ
    /// in case still load.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true
    };

    private readonly string _rootDir;
    /// <summary>
    /// A semaphore with a count of one acts as an async mutex shared by all record kinds, so a
    /// market save also waits for a squadron load to finish.
    /// </summary>
    private readonly SemaphoreSlim _lock = new(1, 1);

    /// <summary>
    /// CreateDirectory does nothing when a folder already exists, so building a second repository
    /// on the same root is harmless; zones is not among these folders.
    /// </summary>
    public UniverseLedgerRepository(string rootDirectory)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(rootDirectory);
        _rootDir = rootDirectory;
        _ = Directory.CreateDirectory(Path.Combine(rootDirectory, "market"));
        _ = Directory.CreateDirectory(Path.Combine(rootDirectory, "escrow"));
        _ = Directory.CreateDirectory(Path.Combine(rootDirectory, "merchants"));
        _ = Directory.CreateDirectory(Path.Combine(rootDirectory, "squadrons"));
        _ = Directory.CreateDirectory(Path.Combine(rootDirectory, "security"));
    }

    public async ValueTask SaveMarketListingAsync(MarketConsignmentRecord listing, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(listing);
        // The file name is the decimal id, for example listing 42 maps to market/42.json.
        string path = Path.Combine(this._rootDir, "market", $"{listing.ListingId}.json");
        await this.WriteAtomicJsonAsync(path, listing, ct).ConfigureAwait(false);
    }

    /// <summary>
    /// Returns null when no file exists for the id.
    /// </summary>
    public async ValueTask<MarketConsignmentRecord?> LoadMarketListingAsync(ulong listingId, CancellationToken ct = default)
    {
        string path = Path.Combine(this._rootDir, "market", $"{listingId}.json");
        return await this.ReadJsonAsync<MarketConsignmentRecord>(path, ct).ConfigureAwait(false);
    }

    public async ValueTask SaveEscrowMailboxAsync(EscrowMailboxRecord mailbox, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(mailbox);
        string path = Path.Combine(this._rootDir, "escrow", $"{mailbox.PilotId}.json");
        await this.WriteAtomicJsonAsync(path, mailbox, ct).ConfigureAwait(false);
    }

    public async ValueTask<EscrowMailboxRecord?> LoadEscrowMailboxAsync(ulong pilotId, CancellationToken ct = default)
    {
        string path = Path.Combine(this._rootDir, "escrow", $"{pilotId}.json");
        return await this.ReadJsonAsync<EscrowMailboxRecord>(path, ct).ConfigureAwait(false);
    }

    public async ValueTask SaveSquadronAsync(PersistentSquadronRecord squadron, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(squadron);
        string path = Path.Combine(this._rootDir, "squadrons", $"{squadron.SquadronId}.json");
        await this.WriteAtomicJsonAsync(path, squadron, ct).ConfigureAwait(false);
    }

    public async ValueTask<PersistentSquadronRecord?> LoadSquadronAsync(ulong squadronId, CancellationToken ct = default)
    {
        string path = Path.Combine(this._rootDir, "squadrons", $"{squadronId}.json");
        return await this.ReadJsonAsync<PersistentSquadronRecord>(path, ct).ConfigureAwait(false);
    }

    public async ValueTask AppendSecurityAuditLogAsync(SecurityAuditLogRecord record, CancellationToken ct = default)
    {
        string path = Path.Combine(this._rootDir, "security", "audit.log");
        // The record is serialized before the lock is taken, so the lock covers only the append
        // itself.
        string line = JsonSerializer.Serialize(record, JsonOptions) + Environment.NewLine;
        await this._lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            await File.AppendAllTextAsync(path, line, ct).ConfigureAwait(false);
        }
        finally
        {
            _ = this._lock.Release();
        }
    }

    /// <summary>
    /// Writes the whole document to a ".tmp" file and then moves it over the target, so the target
    /// holds either the old or the new content and never a partial write.
    /// </summary>
    private async ValueTask WriteAtomicJsonAsync<T>(string filePath, T data, CancellationToken ct)
    {
        await this._lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            string tempPath = filePath + ".tmp";
            {
                // The inner block disposes the stream before the move, because the file is opened
                // with FileShare.None and cannot be moved while it is still open.
                await using var fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, useAsync: true);
                await JsonSerializer.SerializeAsync(fs, data, JsonOptions, ct).ConfigureAwait(false);
                await fs.FlushAsync(ct).ConfigureAwait(false);
            }

            // If serialization throws, execution never reaches this move, so the old target stays
            // intact and the ".tmp" file is left behind.
            File.Move(tempPath, filePath, overwrite: true);
        }
        finally
        {
            _ = this._lock.Release();
        }
    }

    /// <summary>
    /// The existence check runs before the lock, so a missing file returns null without waiting.
    /// Parse errors are not caught here and reach the caller.
    /// </summary>
    private async ValueTask<T?> ReadJsonAsync<T>(string filePath, CancellationToken ct)
        where T : class
    {
        if (!File.Exists(filePath))
        {
            return null;
        }

        await this._lock.WaitAsync(ct).ConfigureAwait(false);
        try
        {
            string json = await File.ReadAllTextAsync(filePath, ct).ConfigureAwait(false);
            return JsonSerializer.Deserialize<T>(json, JsonOptions);
        }
        finally
        {
            _ = this._lock.Release();
        }
    }

    public void Dispose() => this._lock.Dispose();
}

public static class ZoneWorldStateRepository
{
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        PropertyNameCaseInsensitive = true
    };

    /// <summary>
    /// The new data is fully written to ".tmp" before the backup step, so a serialization failure
    /// leaves both the target and the backup untouched.
    /// </summary>
    public static async ValueTask SaveSnapshotAsync(string rootDir, ZoneWorldStateSnapshot snapshot, CancellationToken ct = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(rootDir);
        ArgumentNullException.ThrowIfNull(snapshot);

        string zonesDir = Path.Combine(rootDir, "zones");
        _ = Directory.CreateDirectory(zonesDir);

        string targetPath = Path.Combine(zonesDir, $"{snapshot.ZoneId}.json");
        string tempPath = targetPath + ".tmp";
        string backupPath = targetPath + ".bak";

        // Step 1: Write to temporary shadow file
        {
            await using var fs = new FileStream(tempPath, FileMode.Create, FileAccess.Write, FileShare.None, 4096, useAsync: true);
            await JsonSerializer.SerializeAsync(fs, snapshot, JsonOptions, ct).ConfigureAwait(false);
            await fs.FlushAsync(ct).ConfigureAwait(false);
        }

        // Step 2: Copy the existing file to backup location before overwriting
        if (File.Exists(targetPath))
        {
            // The backup always holds the version from the save before the current one.
            File.Copy(targetPath, backupPath, overwrite: true);
        }

        // Step 3: Replace target file with the temporary shadow copy
        File.Move(tempPath, targetPath, overwrite: true);
    }

    /// <summary>
    /// Trace: if the primary file is corrupt and a backup exists, the backup is parsed. If both are
    /// corrupt, the result is null. Only IO errors are thrown to the caller.
    /// </summary>
    public static async ValueTask<ZoneWorldStateSnapshot?> LoadSnapshotAsync(string rootDir, uint zoneId, CancellationToken ct = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(rootDir);
        string targetPath = Path.Combine(rootDir, "zones", $"{zoneId}.json");
        string backupPath = Path.Combine(rootDir, "zones", $"{zoneId}.json.bak");

        // Prefer primary file, fall back to backup if primary doesn't exist
        string? pathToRead = File.Exists(targetPath) ? targetPath : (File.Exists(backupPath) ? backupPath : null);
        if (pathToRead == null)
        {
            return null;
        }

        try
        {
            string json = await File.ReadAllTextAsync(pathToRead, ct).ConfigureAwait(false);
            return JsonSerializer.Deserialize<ZoneWorldStateSnapshot>(json, JsonOptions);
        }
        catch (JsonException) when (pathToRead != backupPath && File.Exists(backupPath))
        {
            // Reached only when the primary file failed to parse; the filter skips this branch
            // when the backup itself was the file that failed.
            try
            {
                string backupJson = await File.ReadAllTextAsync(backupPath, ct).ConfigureAwait(false);
                return JsonSerializer.Deserialize<ZoneWorldStateSnapshot>(backupJson, JsonOptions);
            }
            catch (JsonException)
            {
                return null;
            }
        }
        catch (JsonException)
        {
            // Also covers the case where only the backup existed and it failed to parse.
            return null;
        }
    }
}
