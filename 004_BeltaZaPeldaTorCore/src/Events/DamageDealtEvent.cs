namespace BeltaZa.PeldaTor.Core.Events;

/// <summary>
/// Simulation event announcing that damage was dealt from an attacker entity to a target entity.
/// </summary>
/// <param name="Tick">Authoritative simulation tick at which the damage occurred.</param>
/// <param name="AttackerEntityId">Entity ID of the attacker dealing damage.</param>
/// <param name="TargetEntityId">Entity ID of the target receiving damage.</param>
/// <param name="DamageAmount">Total raw damage amount dealt before armor/shield absorption.</param>
/// <param name="ShieldAbsorbed">Amount of damage absorbed by the target's shields.</param>
/// <param name="HullDamage">Amount of damage allocated to the target's hull.</param>
/// <param name="IsCritical">True if the hit was critical.</param>
/// <param name="IsGlancing">True if the hit was glancing.</param>
public readonly record struct DamageDealtEvent(
    ulong Tick,
    uint AttackerEntityId,
    uint TargetEntityId,
    float DamageAmount,
    float ShieldAbsorbed,
    float HullDamage,
    bool IsCritical,
    bool IsGlancing);
