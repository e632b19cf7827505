namespace BeltaZa.PeldaTor.Core.Chat;

/// <summary>
/// Immutable routing profile for a registered pilot within the MMO Zone Server's participant map.
/// </summary>
public readonly record struct ChatParticipant(
    uint ClientId,
    string Callsign,
    byte FactionId,
    uint ZoneId,
    uint SquadronId);
