/*
 * An immutable set of per-spawn stat adjustments: a kind tag, multipliers for health, damage,
 * speed and drop rate, and additive bonuses for evasion and defense. Static factories return the
 * neutral set and three elite presets. MobVitalsFactory multiplies a mob's base health and shield
 * by HealthMultiplier and adds the two bonuses to its defense and evasion.
 */
using System.Runtime.InteropServices;

namespace BeltaZa.PeldaTor.Core.PvE;

[StructLayout(LayoutKind.Sequential)]
public readonly record struct EliteSpawnModifier(
    EliteModifierKind Kind,
    float HealthMultiplier,
    float EvasionBonus,
    float DefenseBonus,
    float DamageMultiplier,
    float SpeedMultiplier,
    float DropRateMultiplier
)
{
    /// <summary>
    /// Only Kind is checked, so a modifier tagged None still reports not elite whatever its
    /// multipliers are.
    /// </summary>
    public bool IsElite => Kind != EliteModifierKind.None;

    /// <summary>
    /// Multiplying by 1 and adding 0 leaves base stats unchanged, so a standard swarm drone keeps
    /// 1500 health.
    /// </summary>
    public static EliteSpawnModifier CreateStandard()
    {
        return new EliteSpawnModifier(
            Kind: EliteModifierKind.None,
            HealthMultiplier: 1.0f,
            EvasionBonus: 0.0f,
            DefenseBonus: 0.0f,
            DamageMultiplier: 1.0f,
            SpeedMultiplier: 1.0f,
            DropRateMultiplier: 1.0f
        );
    }

    /// <summary>
    /// For example, a gold turret gets 2500 * 3.5 = 8750 hull and 300 + 80 = 380 defense.
    /// </summary>
    public static EliteSpawnModifier CreateShinyGold()
    {
        return new EliteSpawnModifier(
            Kind: EliteModifierKind.ShinyGold,
            HealthMultiplier: 3.5f,
            EvasionBonus: 180.0f,
            DefenseBonus: 80.0f,
            DamageMultiplier: 1.35f,
            SpeedMultiplier: 1.2f,
            DropRateMultiplier: 3.0f
        );
    }

    public static EliteSpawnModifier CreateSpectralViolet()
    {
        return new EliteSpawnModifier(
            Kind: EliteModifierKind.SpectralViolet,
            HealthMultiplier: 2.2f,
            EvasionBonus: 300.0f,
            DefenseBonus: 40.0f,
            DamageMultiplier: 1.2f,
            SpeedMultiplier: 1.4f,
            DropRateMultiplier: 2.0f
        );
    }

    public static EliteSpawnModifier CreateOverchargedCrimson()
    {
        return new EliteSpawnModifier(
            Kind: EliteModifierKind.OverchargedCrimson,
            HealthMultiplier: 2.5f,
            EvasionBonus: 60.0f,
            DefenseBonus: 120.0f,
            DamageMultiplier: 1.6f,
            SpeedMultiplier: 1.1f,
            DropRateMultiplier: 2.5f
        );
    }
}
