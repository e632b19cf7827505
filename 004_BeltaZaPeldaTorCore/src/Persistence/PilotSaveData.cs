namespace BeltaZa.PeldaTor.Core.Persistence;

/// <summary>
/// Root DTO for a pilot's authoritative save state and progression snapshot.
/// </summary>
public sealed record PilotSaveData(
    uint SchemaVersion,
    PilotProfileRecord Profile,
    IReadOnlyList<PilotGearSlotRecord> EquippedGear,
    IReadOnlyList<PilotGearSlotRecord> CargoItems,
    IReadOnlyList<PilotQuestProgressRecord> Quests,
    PilotSquadronAffiliationRecord? Squadron)
{
    /// <summary>
    /// The schema version produced by this build.
    /// </summary>
    public const uint CurrentSchemaVersion = 1;

    /// <summary>
    /// Creates an empty save payload suitable for a new pilot creation pass.
    /// </summary>
    public static PilotSaveData CreateDefault(
        ulong pilotId,
        string callsign,
        byte factionId,
        byte frameTypeId = 1)
    {
        // The clock is read once so CreatedUtc and LastPlayedUtc start identical; two separate
        // reads could differ by a tick.
        var createdUtc = DateTime.UtcNow;

        // A new pilot starts at level 1 with zero credits and experience, empty gear, cargo and
        // quest lists rather than null, and no squadron, which is the only optional part of the
        // save.
        return new PilotSaveData(
            CurrentSchemaVersion,
            new PilotProfileRecord(
                PilotId: pilotId,
                Callsign: callsign,
                FactionId: factionId,
                Credits: 0UL,
                ExperiencePoints: 0UL,
                Level: 1U,
                FrameTypeId: frameTypeId,
                CreatedUtc: createdUtc,
                LastPlayedUtc: createdUtc),
            Array.Empty<PilotGearSlotRecord>(),
            Array.Empty<PilotGearSlotRecord>(),
            Array.Empty<PilotQuestProgressRecord>(),
            null);
    }
}
