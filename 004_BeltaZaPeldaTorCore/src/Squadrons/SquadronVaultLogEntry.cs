/*
 * One vault audit record, with a positive Amount for deposits and a negative one for withdrawals.
 */
namespace BeltaZa.PeldaTor.Core.Squadrons;

public readonly record struct SquadronVaultLogEntry(
    ulong TimestampUtc,
    uint PilotId,
    SquadronVaultActionType Action,
    uint ResourceKindOrBlueprintId,
    long Amount);
