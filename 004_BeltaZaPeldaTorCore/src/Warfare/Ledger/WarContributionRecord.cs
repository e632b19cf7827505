/*
 * An immutable value record tallying one pilot's war damage, kills, healing and rewards under a
 * faction byte.
 */
using System;

namespace BeltaZa.PeldaTor.Core.Warfare.Ledger;

public readonly record struct WarContributionRecord(
    UInt64 PilotId,
    Byte FactionId,
    Single ObjectiveDamage,
    Single EnemyPlayerDamage,
    UInt32 EnemyKills,
    Single AllyHealing,
    UInt32 WarPoints,
    Byte PrestigeRank
);
