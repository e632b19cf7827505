using MemoryPack;
using System.Numerics;

namespace BeltaZa.Framework.Netcode.Packets;

/// <summary>
/// A target-state replication snapshot binding an entity 
/// and its current spatial dynamics and combat variables.
/// </summary>
[MemoryPackable]
public readonly partial record struct EntityKinematicsSnapshot(
    uint EntityId,
    uint ServerTick,
    Vector3 Position, 
    Quaternion Orientation,
    Vector3 LinearVelocity,
    Vector3 AngularVelocity,
    float SpeedMetersPerSec,
    float SpecificEnergy,
    float ShieldPoints,
    float MaxShieldPoints,
    float HullIntegrity,
    float MaxHullIntegrity,
    bool HasShieldGateActive,
    bool IsInvulnerable,
    byte TacticalStateId,
    byte FactionId
);
