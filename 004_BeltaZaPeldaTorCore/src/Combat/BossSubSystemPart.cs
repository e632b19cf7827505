using System;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.Combat;

/// <summary>
/// Represents an individual subsystem (shield projector, thruster, missile battery, turret, vent, reactor) on a mega-boss.
/// </summary>
public readonly record struct BossSubSystemPart(
    byte PartId,
    BossSubSystemType SubSystemType,
    OrientedBoundingBox LocalBounds,
    float CurrentHp,
    float MaxHp,
    float DefenseRating)
{
    public bool IsDestroyed => CurrentHp <= 0f;

    /// <summary>
    /// A part with zero or negative MaxHp reports 0 instead of dividing by zero.
    /// </summary>
    public float HealthRatio => MaxHp > 0f ? Math.Clamp(CurrentHp / MaxHp, 0f, 1f) : 0f;

    /// <summary>
    /// Applies damage, reduced by a quarter of the defense rating (minimum 1), to this boss subsystem.
    /// </summary>
    public BossSubSystemPart WithDamage(float damage)
    {
        // Damage at or below a quarter of the defense rating still removes 1 HP, so every hit
        // counts; with rating 150, a hit of 40 removes 1 and a hit of 100 removes 62.5.
        float subtraction = Math.Max(1f, damage - (DefenseRating * 0.25f));
        float newHp = Math.Max(0f, CurrentHp - subtraction);
        return this with { CurrentHp = newHp };
    }
}
