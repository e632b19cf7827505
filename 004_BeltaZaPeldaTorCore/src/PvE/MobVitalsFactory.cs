/*
 * Builds a mob's starting FrameVitalsState from its archetype's base figures and an elite
 * modifier. Base health, shield, defense and evasion are chosen per archetype. HealthMultiplier
 * then scales both hull and shield, while the defense and evasion bonuses add on. The recharge
 * rate of 150 and delay of 180 ticks are the same for every mob.
 */
using System.Runtime.CompilerServices;
using BeltaZa.PeldaTor.Core.Combat;

namespace BeltaZa.PeldaTor.Core.PvE;

public static class MobVitalsFactory
{
    /// <summary>
    /// Evaluates base profile characteristics and computes active health/shield boundaries 
    /// with spawn elite modifier scaling.
    /// </summary>
    public static FrameVitalsState CreateVitals(
        MobArchetype archetype,
        in EliteSpawnModifier modifier)
    {
        float baseMaxHealth;
        float baseMaxShield;
        float baseDefense;
        float baseEvasion;

        switch (archetype)
        {
            // The siege tank shares the turret's ground-plane vitals, as it shares its flak cannon.
            case MobArchetype.GroundSiegeTank:
            case MobArchetype.GroundFlakTurret:
                baseMaxHealth = 2500.0f;
                baseMaxShield = 3500.0f;
                baseDefense = 300.0f;
                baseEvasion = 40.0f;
                break;

            case MobArchetype.AirCruiserBoss:
                baseMaxHealth = 15000.0f;
                baseMaxShield = 25000.0f;
                baseDefense = 400.0f;
                baseEvasion = 20.0f;
                break;

            // Any archetype not listed gets the drone's figures.
            case MobArchetype.SwarmDrone:
            default:
                baseMaxHealth = 1500.0f;
                baseMaxShield = 800.0f;
                baseDefense = 150.0f;
                baseEvasion = 200.0f;
                break;
        }

        // For example, AirCruiserBoss with OverchargedCrimson gets hull 15000 * 2.5 = 37500,
        // shield 25000 * 2.5 = 62500, defense 400 + 120 = 520 and evasion 20 + 60 = 80.
        float ScaledMaxHealth = baseMaxHealth * modifier.HealthMultiplier;
        float ScaledMaxShield = baseMaxShield * modifier.HealthMultiplier;
        float ScaledDefense = baseDefense + modifier.DefenseBonus;
        float ScaledEvasion = baseEvasion + modifier.EvasionBonus;

        return FrameVitalsState.CreateDefault(
            maxHull: ScaledMaxHealth,
            maxShield: ScaledMaxShield,
            defense: ScaledDefense,
            evasion: ScaledEvasion,
            rechargeRate: 150.0f,
            delayTicks: 180u
        );
    }
}
