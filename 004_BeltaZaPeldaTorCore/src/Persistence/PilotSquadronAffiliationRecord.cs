namespace BeltaZa.PeldaTor.Core.Persistence;

/// <summary>
/// Persistent snapshot of a pilot's squadron membership.
/// </summary>
public readonly record struct PilotSquadronAffiliationRecord(
    uint SquadronId,
    byte SquadronRole,
    ulong ContributionPoints,
    DateTime JoinedUtc);
