/*
 * Declares the immutable records that hold saved PvE world state for mobs, bosses, strategic
 * points and salvage pods. They carry data only, with no behavior.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Numerics;
using System.Text.Json.Serialization;
using BeltaZa.PeldaTor.Core.PvE;

namespace BeltaZa.PeldaTor.Core.Persistence;

/// <summary>
/// PvE world persistence schemas.
/// </summary>
public readonly record struct PersistentMobState(
    uint EntityId,
    MobArchetype Archetype,
    EliteModifierKind EliteKind,
    Vector3 Position,
    Vector3 HomeAnchor,
    float HullIntegrity,
    float ShieldPoints,
    bool IsAlive,
    float RespawnCountdownSeconds);

/// <summary>
/// A reference record, unlike its neighbours. Its generated equality compares SubsystemHp by
/// reference, so two states whose lists hold equal values but are separate instances are unequal.
/// </summary>
public sealed record PersistentBossState(
    uint BossEntityId,
    int CurrentPhase,
    ulong SubsystemDestructionBitmask,
    IReadOnlyList<float> SubsystemHp,
    long RespawnLockoutUtcTimestamp);

/// <summary>
/// Readonly struct: each assignment copies the whole value, and equality compares every field.
/// </summary>
public readonly record struct PersistentStrategicPointState(
    uint PointId,
    byte ControllingFactionId,
    float CoreIntegrity,
    bool IsUnderSiege,
    float SiegeOrPeaceTimerSeconds,
    bool AreFlakTurretsOperational);

public readonly record struct PersistentSalvagePodRecord(
    uint PodId,
    Vector3 Position,
    float RemainingLifetimeSeconds,
    ulong OwnerLootLockPilotId);
