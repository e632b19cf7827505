namespace BeltaZa.PeldaTor.Core.Persistence;

/// <summary>
/// Abstract contract for pilot persistence. 
/// Allows infrastructure gateways to supply file-based or database backends.
/// </summary>
public interface IPilotPersistenceRepository
{
    /// <summary>
    /// Pilots are keyed by callsign; this contract does not define what happens when none exists.
    /// </summary>
    ValueTask<BeltaZa.PeldaTor.Core.Persistence.PilotSaveData> LoadPilotAsync(string callsign, CancellationToken ct = default);
    ValueTask SavePilotAsync(BeltaZa.PeldaTor.Core.Persistence.PilotSaveData data, CancellationToken ct = default);
    ValueTask<bool> ExistsAsync(string callsign, CancellationToken ct = default);
    /// <summary>
    /// Returns whether a pilot was deleted, so a missing callsign can be reported without an
    /// exception.
    /// </summary>
    ValueTask<bool> DeletePilotAsync(string callsign, CancellationToken ct = default);
    /// <summary>
    /// Callers get a read-only list and cannot change the repository through it.
    /// </summary>
    ValueTask<IReadOnlyList<string>> ListAllCallsignsAsync(CancellationToken ct = default);
}
