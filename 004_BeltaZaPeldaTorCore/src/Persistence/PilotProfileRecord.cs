namespace BeltaZa.PeldaTor.Core.Persistence;

/// <summary>
/// Persistent snapshot of a pilot's profile and account-level progression.
/// </summary>
public readonly record struct PilotProfileRecord(
    ulong PilotId,
    string Callsign,
    byte FactionId,
    ulong Credits,
    ulong ExperiencePoints,
    uint Level,
    byte FrameTypeId,
    DateTime CreatedUtc,
    DateTime LastPlayedUtc);
