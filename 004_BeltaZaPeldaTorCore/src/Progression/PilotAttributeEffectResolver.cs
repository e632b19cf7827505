using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Progression;

/// <summary>
/// Pure stat-resolution curves scaling gameplay vectors based on assigned pilot attributes.
/// </summary>
public static class PilotAttributeEffectResolver
{
    // ── Scaling Coefficients ───────────────────────────────────────────────────
    // Attack (Damage): +1.5% weapon damage output per point above 10
    public const float DamageBonusPerPoint = 0.015f;
    
    // Attack (Piercing): +2.0 flat Mythium killzone depth cutting bonus per point above 10
    public const float PierceBonusPerPoint = 2.0f;

    // Defense: +8.0 flat Mythium damage armor reduction per point above 10
    public const float DefenseRatingPerPoint = 8.0f;

    // Evasion: +8.0 flat evasion vector rating per point above 10
    public const float EvasionRatingPerPoint = 8.0f;

    // Fuel: +2.5 flat specific thermal energy reservoir capacity per point above 10
    public const float EnergyCapacityPerPoint = 2.5f;

    // Fuel: +0.5 flat thermal regeneration rate per point above 10
    public const float EnergyRegenPerPoint = 0.5f;

    // Spirit: +65.0 flat Mythium personal shield capacity per point above 10
    public const float ShieldCapacityPerPoint = 65.0f;

    // Spirit: reduces shield recharge delay by 2 ticks per point above 10 (minimum delay: 60 ticks)
    public const uint ShieldDelayReductionPerPoint = 2;
    /// <summary>
    /// Floor for the recharge delay; ComputeShieldRechargeDelayTicks never returns less than this,
    /// even when the base delay is already below it.
    /// </summary>
    public const uint MinShieldDelayTicks = 60;

    // Agility: +15.0 kg inventory cargo capacity per point above 10
    public const float CarryCapacityPerPoint = 15.0f;

    // Agility: increases ships turn angular velocity rate by 0.8% per point above 10
    public const float TurnRateBonusPerPoint = 0.008f;

    // ── Resolution Curves ──────────────────────────────────────────────────────

    public static float ComputeDamageMultiplier(int attack)
        => 1.0f + Math.Max(0, attack - 10) * DamageBonusPerPoint;

    /// <summary>
    /// All curves count only points above 10, so attributes at or below 10 add nothing and never
    /// subtract.
    /// </summary>
    public static float ComputePierceBonus(int attack)
        => Math.Max(0, attack - 10) * PierceBonusPerPoint;

    public static float ComputeDefenseRating(float baseDefense, int defense)
        => baseDefense + Math.Max(0, defense - 10) * DefenseRatingPerPoint;

    public static float ComputeEvasionRating(float baseEvasion, int evasion)
        => baseEvasion + Math.Max(0, evasion - 10) * EvasionRatingPerPoint;

    public static float ComputeMaxSpecificEnergy(float baseEnergy, int fuel)
        => baseEnergy + Math.Max(0, fuel - 10) * EnergyCapacityPerPoint;

    /// <summary>
    /// Uses the literal 0.5 rather than EnergyRegenPerPoint, so changing that constant does not
    /// affect this result.
    /// </summary>
    public static float ComputeEnergyRegenRate(float baseRegen, int fuel)
        => baseRegen + Math.Max(0, fuel - 10) * 0.5f;

    public static float ComputeMaxShieldPoints(float baseShield, int spirit)
        => baseShield + Math.Max(0, spirit - 10) * ShieldCapacityPerPoint;

    /// <summary>
    /// Example: base 120 ticks, spirit 30 gives a reduction of 40, and 120 &gt; 100 so the result
    /// is 80; spirit 40 gives 60, and 120 is not above 120, so the result is 60.
    /// </summary>
    public static uint ComputeShieldRechargeDelayTicks(uint baseDelayTicks, int spirit)
    {
        // Multiplying int by uint promotes to long, so the cast back to uint truncates only at
        // very large spirit values.
        uint reduction = (uint)(Math.Max(0, spirit - 10) * ShieldDelayReductionPerPoint);
        // Comparing against reduction plus the floor avoids unsigned underflow from subtracting
        // more than the base.
        return baseDelayTicks > reduction + MinShieldDelayTicks ? baseDelayTicks - reduction : MinShieldDelayTicks;
    }

    public static float ComputeMaxCarryWeightKg(float baseCapacityKg, int agility)
        => baseCapacityKg + Math.Max(0, agility - 10) * CarryCapacityPerPoint;

    /// <summary>
    /// Example: agility 35 gives 1 + 25 × 0.008 = 1.2.
    /// </summary>
    public static float ComputeTurnRateMultiplier(int agility)
        => 1.0f + Math.Max(0, agility - 10) * TurnRateBonusPerPoint;
}
