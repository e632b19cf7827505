/*
 * Keeps a squadron's shared credits, three mineral counters and blueprints, and records each
 * accepted change in a fixed-size audit ring. Every Try method validates first, then changes a
 * balance or the blueprint archive, then calls RecordLog, so a rejected call changes nothing and
 * logs nothing. Withdrawals need FlightOfficer or higher, while deposits take no role.
 * CopyRecentAuditLogs reads the ring back newest first.
 */
using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Squadrons;

public sealed class SquadronVaultCoordinator
{
    /// <summary>
    /// Capacity of the audit ring; once it is full, each new entry overwrites the oldest.
    /// </summary>
    public const int MaxAuditLogEntries = 64;

    private readonly SquadronBlueprintArchive _archive = new SquadronBlueprintArchive();
    private readonly SquadronVaultLogEntry[] _auditLogs = new SquadronVaultLogEntry[MaxAuditLogEntries];
    
    public ulong Credits { get; private set; }
    public uint HyperiumOre { get; private set; }
    public uint TitaniumAlloy { get; private set; }
    public uint PlasmaCores { get; private set; }

    public ReadOnlySpan<SquadronBlueprintEntry> Blueprints => _archive.Blueprints;
    public int AuditLogCount => _auditLogCount;

    private int _auditLogCount;
    /// <summary>
    /// Slot the next entry is written to, so the newest entry sits just before it.
    /// </summary>
    private int _auditLogHead;

    public bool TryDepositCredits(uint pilotId, ulong amount, ulong timestampUtc)
    {
        if (amount == 0) return false;
        Credits += amount;
        // Credit entries put 0 in the resource/blueprint field and store the amount as a positive
        // long.
        var entry = new SquadronVaultLogEntry(timestampUtc, pilotId, SquadronVaultActionType.DepositCurrency, 0, (long)amount);
        RecordLog(entry);
        return true;
    }

    public bool TryWithdrawCredits(uint pilotId, SquadronRole actorRole, ulong amount, ulong timestampUtc)
    {
        // Only FlightOfficer and higher ranks may withdraw, and a withdrawal never takes Credits below
        // zero; a rejected call leaves no log entry.
        if (actorRole < SquadronRole.FlightOfficer || amount == 0 || Credits < amount)
            return false;

        Credits -= amount;
        var entry = new SquadronVaultLogEntry(timestampUtc, pilotId, SquadronVaultActionType.WithdrawCurrency, 0, -(long)amount);
        RecordLog(entry);
        return true;
    }

    public bool TryDepositMinerals(uint pilotId, uint hyperium, uint titanium, uint plasma, ulong timestampUtc)
    {
        // At least one mineral must be non-zero, and each non-zero mineral then gets its own log
        // entry.
        if (hyperium == 0 && titanium == 0 && plasma == 0)
            return false;

        HyperiumOre += hyperium;
        TitaniumAlloy += titanium;
        PlasmaCores += plasma;

        // Resource kinds in the log are 1 hyperium, 2 titanium and 3 plasma; depositing 5 hyperium
        // and 2 plasma writes two entries.
        if (hyperium > 0)
        {
            var logH = new SquadronVaultLogEntry(timestampUtc, pilotId, SquadronVaultActionType.DepositMinerals, 1, hyperium);
            RecordLog(logH);
        }
        if (titanium > 0)
        {
            var logT = new SquadronVaultLogEntry(timestampUtc, pilotId, SquadronVaultActionType.DepositMinerals, 2, titanium);
            RecordLog(logT);
        }
        if (plasma > 0)
        {
            var logP = new SquadronVaultLogEntry(timestampUtc, pilotId, SquadronVaultActionType.DepositMinerals, 3, plasma);
            RecordLog(logP);
        }
        return true;
    }

    public bool TryWithdrawMinerals(uint pilotId, SquadronRole actorRole, uint hyperium, uint titanium, uint plasma, ulong timestampUtc)
    {
        // Role, then stock, then the all-zero case are checked before any counter moves, so the
        // three minerals are withdrawn together or not at all.
        if (actorRole < SquadronRole.FlightOfficer) return false;
        if (HyperiumOre < hyperium || TitaniumAlloy < titanium || PlasmaCores < plasma)
            return false;
        if (hyperium == 0 && titanium == 0 && plasma == 0) return false;

        HyperiumOre -= hyperium;
        TitaniumAlloy -= titanium;
        PlasmaCores -= plasma;

        if (hyperium > 0)
        {
            var logH = new SquadronVaultLogEntry(timestampUtc, pilotId, SquadronVaultActionType.WithdrawMinerals, 1, -(long)hyperium);
            RecordLog(logH);
        }
        if (titanium > 0)
        {
            var logT = new SquadronVaultLogEntry(timestampUtc, pilotId, SquadronVaultActionType.WithdrawMinerals, 2, -(long)titanium);
            RecordLog(logT);
        }
        if (plasma > 0)
        {
            var logP = new SquadronVaultLogEntry(timestampUtc, pilotId, SquadronVaultActionType.WithdrawMinerals, 3, -(long)plasma);
            RecordLog(logP);
        }
        return true;
    }

    public bool TryDepositBlueprint(uint pilotId, uint blueprintId, uint tier, uint quantity, ulong timestampUtc)
    {
        // The archive decides whether the deposit is accepted, and only then is the quantity
        // logged under the blueprint id.
        if (!_archive.TryDeposit(blueprintId, tier, quantity)) return false;
        var entry = new SquadronVaultLogEntry(timestampUtc, pilotId, SquadronVaultActionType.DepositBlueprint, blueprintId, (long)quantity);
        RecordLog(entry);
        return true;
    }

    public bool TryWithdrawBlueprint(uint pilotId, SquadronRole actorRole, uint blueprintId, uint tier, uint quantity, ulong timestampUtc)
    {
        // The role is checked before the archive is touched.
        if (actorRole < SquadronRole.FlightOfficer) return false;
        if (!_archive.TryWithdraw(blueprintId, tier, quantity)) return false;

        var entry = new SquadronVaultLogEntry(timestampUtc, pilotId, SquadronVaultActionType.WithdrawBlueprint, blueprintId, -(long)quantity);
        RecordLog(entry);
        return true;
    }

    public int CopyRecentAuditLogs(Span<SquadronVaultLogEntry> destination)
    {
        // A short destination receives only the newest entries.
        int copyCount = Math.Min(destination.Length, _auditLogCount);
        for (int i = 0; i < copyCount; i++)
        {
            // Walks backwards from the newest, and adding 64 keeps the index non-negative: head 0
            // after a wrap with i 0 gives 63, and head 5 with i 2 gives 2.
            int buffIdx = (_auditLogHead - 1 - i + MaxAuditLogEntries) % MaxAuditLogEntries;
            destination[i] = _auditLogs[buffIdx];
        }
        return copyCount;
    }

    /// <summary>
    /// Writes at the head and advances it modulo 64; the count stops at 64, after which older
    /// entries are overwritten.
    /// </summary>
    private void RecordLog(in SquadronVaultLogEntry entry)
    {
        _auditLogs[_auditLogHead] = entry;
        _auditLogHead = (_auditLogHead + 1) % MaxAuditLogEntries;
        if (_auditLogCount < MaxAuditLogEntries)
        {
            _auditLogCount++;
        }
    }
}
