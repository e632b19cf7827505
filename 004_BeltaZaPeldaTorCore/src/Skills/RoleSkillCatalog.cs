/*
 * Holds a fixed table of twelve skill definitions, three per frame role at tiers 1 to 3, and looks
 * them up by skill id. Each entry ties an id to the frame role that may use it, an energy cost, a
 * cooldown and a buff duration in ticks, and the buff effect and magnitude to apply.
 * PilotSkillTreeState reads this table through TryGetSkill to reject a wrong role or too little
 * energy, then to stamp the cooldown and build the timed buff. The table is built once and exposed
 * only as a read-only span.
 */
namespace BeltaZa.PeldaTor.Core.Skills;

using System;
using BeltaZa.PeldaTor.Core.Buffs;
using BeltaZa.PeldaTor.Core.Frames;

/// <summary>
/// Static data registry containing immutable configurations for all 12 Play-Mode Role Skills.
/// </summary>
/// <remarks>
/// Straight static array, searched linearly by skill ID.
/// </remarks>
public static class RoleSkillCatalog
{
    /// <summary>
    /// In every entry CooldownTicks is larger than DurationTicks, so a buff ends before its skill
    /// can fire again. For example, Frenzy activated at tick 1000 gets a buff that expires at tick
    /// 1480 and a cooldown that ends at tick 1600. No id appears twice, so entry order has no
    /// effect on lookups.
    /// </summary>
    private static readonly SkillDefinition[] AllSkills =
    [
        // I-Frame Interceptor Speed/Evasion Skills
        new(
            SkillId.IFrameFrenzy,
            "Frenzy",
            FrameRole.Interceptor,
            Tier: 1,
            EnergyCost: 25.0f,
            CooldownTicks: 600,
            DurationTicks: 480, // 8.0 seconds
            BuffEffect: BuffEffectKind.DamageMultiplier,
            BuffMagnitude: 1.45f), // +45% fire power buff

        new(
            SkillId.IFrameDecoyFlare,
            "Decoy Flare Burst",
            FrameRole.Interceptor,
            Tier: 2,
            EnergyCost: 20.0f,
            CooldownTicks: 720,
            DurationTicks: 240, // 4.0 seconds
            BuffEffect: BuffEffectKind.ChaffMissileDeflection,
            BuffMagnitude: 1.0f),

        new(
            SkillId.IFrameOverdriveThrust,
            "Overdrive Thrust",
            FrameRole.Interceptor,
            Tier: 3,
            EnergyCost: 35.0f,
            CooldownTicks: 900,
            DurationTicks: 360, // 6.0 seconds
            BuffEffect: BuffEffectKind.AfterburnerSpeedMultiplier,
            BuffMagnitude: 1.35f), // +35% top speed

        // A-Frame Assault Durability/Regeneration Skills
        new(
            SkillId.AFrameDefenseDome,
            "Hardened Defense Dome",
            FrameRole.AssaultHybrid,
            Tier: 1,
            EnergyCost: 30.0f,
            CooldownTicks: 900,
            DurationTicks: 480,
            BuffEffect: BuffEffectKind.DefenseMultiplier,
            BuffMagnitude: 1.6f), // +60% defense

        new(
            SkillId.AFrameCaterpillarOverdrive,
            "Caterpillar Overdrive",
            FrameRole.AssaultHybrid,
            Tier: 2,
            EnergyCost: 25.0f,
            CooldownTicks: 720,
            DurationTicks: 600,
            BuffEffect: BuffEffectKind.ThrustSpeedMultiplier,
            BuffMagnitude: 1.5f),

        new(
            SkillId.AFrameArtilleryBarrage,
            "Siege Artillery Barrage",
            FrameRole.AssaultHybrid,
            Tier: 3,
            EnergyCost: 40.0f,
            CooldownTicks: 1200,
            DurationTicks: 360,
            BuffEffect: BuffEffectKind.DamageMultiplier,
            BuffMagnitude: 1.75f), // +75% damage

        // B-Frame Bomber Attack Power/Force Skills
        new(
            SkillId.BFrameCarpetBombing,
            "Bawoo Carpet Bombing",
            FrameRole.Bomber,
            Tier: 1,
            EnergyCost: 30.0f,
            CooldownTicks: 800,
            DurationTicks: 360,
            BuffEffect: BuffEffectKind.DamageMultiplier,
            BuffMagnitude: 1.5f),

        new(
            SkillId.BFrameCarpetSweep,
            "Ground Carpet Sweep",
            FrameRole.Bomber,
            Tier: 2,
            EnergyCost: 25.0f,
            CooldownTicks: 700,
            DurationTicks: 480,
            BuffEffect: BuffEffectKind.PierceFlat,
            BuffMagnitude: 35.0f), // +35 pierce penetration rating

        new(
            SkillId.BFrameHeavyFlakMine,
            "Heavy Flak Mine",
            FrameRole.Bomber,
            Tier: 3,
            EnergyCost: 35.0f,
            CooldownTicks: 1000,
            DurationTicks: 600,
            BuffEffect: BuffEffectKind.EvasionMultiplier,
            BuffMagnitude: 1.4f),

        // M-Frame Medical Support/Control Skills
        new(
            SkillId.MFrameMedicalTether,
            "Medical Tether Beam",
            FrameRole.SupportVtol,
            Tier: 1,
            EnergyCost: 25.0f,
            CooldownTicks: 600,
            DurationTicks: 480,
            BuffEffect: BuffEffectKind.ShieldRechargeRateMultiplier,
            BuffMagnitude: 2.0f), // 2x shield recharge rate

        new(
            SkillId.MFrameSquadronBuffAura,
            "Squadron Buff Aura",
            FrameRole.SupportVtol,
            Tier: 2,
            EnergyCost: 30.0f,
            CooldownTicks: 900,
            DurationTicks: 600,
            BuffEffect: BuffEffectKind.EvasionMultiplier,
            BuffMagnitude: 1.3f),

        new(
            SkillId.MFrameEmpJammingWave,
            "EMP Jamming Wave",
            FrameRole.SupportVtol,
            Tier: 3,
            EnergyCost: 40.0f,
            CooldownTicks: 1200,
            DurationTicks: 300,
            BuffEffect: BuffEffectKind.EmpRadarBlind,
            BuffMagnitude: 1.0f)
    ];

    /// <summary>
    /// Gets all registered skill definitions.
    /// </summary>
    public static ReadOnlySpan<SkillDefinition> Skills => AllSkills;

    /// <summary>
    /// Attempts to retrieve matching skill definition from registry array.
    /// </summary>
    public static bool TryGetSkill(SkillId skillId, out SkillDefinition definition)
    {
        // A plain linear scan is used because the table has only twelve entries. If an id were
        // ever added twice, the earliest entry would win.
        for (int i = 0; i < AllSkills.Length; i++)
        {
            // The comparison is on the enum value only. Name, role and tier play no part in
            // matching.
            if (AllSkills[i].SkillId == skillId)
            {
                // The definition is copied out of the array into the out parameter.
                definition = AllSkills[i];
                // Returns on the first hit, so no later entries are examined.
                return true;
            }
        }

        // An unknown id yields a default definition with zero cost, cooldown and duration.
        // PilotSkillTreeState also calls this lookup when activation is refused, so its caller
        // gets this default for ids missing from the table.
        definition = default;
        // A false result here is enough for CanActivate to refuse activation, before the role or
        // energy checks run.
        return false;
    }
}
