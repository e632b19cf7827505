namespace BeltaZa.PeldaTor.Core.Squadrons.Comms;

/// <summary>
/// Lightweight, in-memory squadron chat entry.
/// </summary>
public readonly record struct SquadronChatMessage(
    ulong TimestampUtc,
    uint SenderPilotId,
    string SenderCallsign,
    string Text,
    bool IsUrgent = false);
