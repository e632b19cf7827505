namespace BeltaZa.PeldaTor.Core.Persistence;

using System.Numerics;

/// <summary>
/// The full persistent profile of a pilot.
///
/// Carries everything Orys 6.1 defines as persistent (Section 6):
/// identity, progression, skills, loadout, cargo, warehouse, continuity,
/// and war contribution. Every field can be defaulted via CreateDefault,
/// so a fresh pilot can be materialized without special-casing at the
/// call site.
/// </summary>
public sealed record PilotPersistentProfile(
    /// <summary>Schema version. Bump when fields are added / removed.</summary>
    int SchemaVersion,

    /// <summary>Canonical, server-issued pilot id.</summary>
    ulong PilotId,

    /// <summary>Public callsign.</summary>
    string Callsign,

    /// <summary>Wire-level faction id.</summary>
    byte FactionId,

    /// <summary>Wire-level frame role id.</summary>
    byte FrameRoleId,

    /// <summary>
    /// Wire-level airframe / visual model id currently selected by the
    /// pilot; used when rematerializing the controlled ship at login.
    /// </summary>
    uint AirframeModelId,

    /// <summary>Current pilot level.</summary>
    int Level,

    /// <summary>Lifetime experience accumulated.</summary>
    long TotalExperiencePoints,

    /// <summary>Stat points earned but not yet distributed.</summary>
    int UnspentStatPoints,

    /// <summary>Stat allocation per primary stat.
    /// Layout: Attack, Defense, Evasion, Fuel, Spirit, Agility.</summary>
    int AllocatedAttack,
    int AllocatedDefense,
    int AllocatedEvasion,
    int AllocatedFuel,
    int AllocatedSpirit,
    int AllocatedAgility,

    /// <summary>Unlocked skill ids from the skill tree.</summary>
    IReadOnlyList<uint> UnlockedSkillIds,

    /// <summary>Current rank per unlocked skill id.</summary>
    IReadOnlyDictionary<uint, int> SkillRanks,

    /// <summary>Unspent skill points.</summary>
    int RemainingSkillPoints,

    /// <summary>
    /// Quick-slot bindings: an ordered list of active-skill ids the pilot
    /// has put on their hotbar.
    /// Empty list is valid and means "no quick slots bound".
    /// </summary>
    IReadOnlyList<uint> QuickSlotBindings,

    /// <summary>Items currently worn / mounted.</summary>
    IReadOnlyList<PersistentItemRecord> EquippedItems,

    /// <summary>
    /// Items in transport cargo.
    /// What the pilot has on their person when logged in.
    /// </summary>
    IReadOnlyList<PersistentItemRecord> CargoItems,

    /// <summary>
    /// Items stored in the faction warehouse. Independent of where the
    /// pilot currently is.
    /// </summary>
    IReadOnlyList<PersistentItemRecord> WarehouseItems,

    /// <summary>
    /// Last safe Spaceport / hub the pilot docked at. Orys Section 13.6:
    /// continuity means landing at this hub on next login.
    /// </summary>
    uint LastSpaceportHubId,

    /// <summary>Last zone the pilot was in.</summary>
    uint ActiveZoneId,

    /// <summary>Last known world position.</summary>
    Vector3 Position,

    /// <summary>Last known orientation (view direction).</summary>
    Quaternion Orientation,

    /// <summary>Accrued Faction War contribution / progression.</summary>
    long WarContributionPoints,

    /// <summary>UTC of the last successful save (for debugging / TTL).</summary>
    DateTime LastSavedUtc)
{
    /// <summary>Current schema version.</summary>
    public const int CurrentSchemaVersion = 2;

    /// <summary>
    /// Creates a fresh, never-logged-in pilot record with sensible defaults:
    /// level 1, no items, start in zone 10 docked at hub 100, position
    /// (0, 40, 0), identity orientation.
    /// </summary>
    public static PilotPersistentProfile CreateDefault(
        ulong pilotId,
        string callsign,
        byte factionId,
        byte frameRoleId = 1) => new(
            SchemaVersion: CurrentSchemaVersion,
            PilotId: pilotId,
            Callsign: callsign,
            FactionId: factionId,
            FrameRoleId: frameRoleId,
            // Default airframe model id so a fresh pilot can materialize
            // a ship without us having to guess their loadout first.
            AirframeModelId: 1,
            Level: 1,
            TotalExperiencePoints: 0,
            UnspentStatPoints: 0,
            AllocatedAttack: 0,
            AllocatedDefense: 0,
            AllocatedEvasion: 0,
            AllocatedFuel: 0,
            AllocatedSpirit: 0,
            AllocatedAgility: 0,
            UnlockedSkillIds: Array.Empty<uint>(),
            SkillRanks: new Dictionary<uint, int>(),
            RemainingSkillPoints: 0,
            QuickSlotBindings: Array.Empty<uint>(),
            EquippedItems: Array.Empty<PersistentItemRecord>(),
            CargoItems: Array.Empty<PersistentItemRecord>(),
            WarehouseItems: Array.Empty<PersistentItemRecord>(),
            LastSpaceportHubId: 100,
            ActiveZoneId: 10,
            Position: new Vector3(0, 40, 0),
            Orientation: Quaternion.Identity,
            WarContributionPoints: 0,
            LastSavedUtc: DateTime.UtcNow);
}
