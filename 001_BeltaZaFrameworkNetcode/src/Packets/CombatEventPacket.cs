using System.Numerics;
using MemoryPack;

namespace BeltaZa.Framework.Netcode.Packets;

/// <summary>
/// Server-to-client immediate combat outcome packet.
/// </summary>
[MemoryPackable]
public readonly partial record struct CombatEventPacket(
    uint EventId,
    uint ServerTick,
    uint AttackerEntityId,
    uint TargetEntityId,
    Vector3 ImpactPosition,
    float DamageDealt,
    float ShieldAbsorbed,
    float HullDamage,
    byte DamageKindId,
    bool IsCritical,
    bool IsGlancing,
    bool WasShieldGated,
    bool IsDestroyed);
