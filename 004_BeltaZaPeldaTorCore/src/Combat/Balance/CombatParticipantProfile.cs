/*
 * Builds a fixed-stat 1v1 combat profile for a frame role at an upgrade tier. CreateForRole clamps
 * the tier and asks ItemUpgradeResolver for the weapon-slot and armor-slot bonuses at that tier.
 * It then hands both bonuses to one of four private factories, chosen by role. Every factory uses
 * the same base vitals, accuracy, evasion and maneuverability, and scales armor bonuses the same
 * way; they differ only in the weapon they build and in how heavily the weapon damage bonus is
 * weighted.
 */
using System;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Weapons;

namespace BeltaZa.PeldaTor.Core.Combat.Balance;

/// <summary>
/// Represents a complete, self-contained combat profile for a specific tactical frame armed with
/// standard weapons and armor plating at a selectable upgrade tier.
/// </summary>
public readonly record struct CombatParticipantProfile(
    FrameRole Role,
    int UpgradeTier,
    FrameVitalsState Vitals,
    StandardWeaponSpec Weapon,
    float AccuracyRating,
    float EvasionRating,
    float ManeuverabilityRating)
{
    /// <summary>
    /// Creates a standard, baseline profile for the specified <paramref name="role"/> at the supplied <paramref name="upgradeTier"/>.
    /// Utilizes the centralized Data-Driven Upgrade Resolver to project upgrade bonuses.
    /// </summary>
    public static CombatParticipantProfile CreateForRole(FrameRole role, int upgradeTier = 0)
    {
        // Out-of-range tiers are pinned, not rejected: 20 becomes 15 and -3 becomes 0. The clamped
        // value is what ends up stored in UpgradeTier.
        int safeTier = Math.Clamp(upgradeTier, 0, 15);

        // Resolve simulated equipped standard weapon and armor plating equipment at target tier
        var resolverWep = ItemUpgradeResolver.ComputeUpgradeBonus(EquipmentSlotKind.StandardPrimaryWeapon, safeTier);
        // Both bonuses are resolved once, for the clamped tier, and passed by reference into
        // whichever factory is picked.
        var resolverArmor = ItemUpgradeResolver.ComputeUpgradeBonus(EquipmentSlotKind.ArmorPlating, safeTier);

        // The discard arm sends Interceptor, and any role value not listed above, to the
        // interceptor factory.
        return role switch
        {
            FrameRole.Bomber => CreateBomberProfile(safeTier, resolverWep, resolverArmor),
            FrameRole.SupportVtol => CreateSupportProfile(safeTier, resolverWep, resolverArmor),
            FrameRole.AssaultHybrid => CreateAssaultProfile(safeTier, resolverWep, resolverArmor),
            _ => CreateInterceptorProfile(safeTier, resolverWep, resolverArmor),
        };
    }

    /// <summary>
    /// Armor bonuses are amplified (shield x2.5, hull x2.0) and added to fixed bases, while the
    /// weapon damage bonus counts at a quarter. With BonusMaxShield 100 and BonusDamage 40, max
    /// shield is 5400 + 250 = 5650 and damage is 48 + 10 = 58.
    /// </summary>
    private static CombatParticipantProfile CreateInterceptorProfile(int tier, in EquipmentStats wepBonus, in EquipmentStats armorBonus)
    {
        float shieldBonus = armorBonus.BonusMaxShield * 2.5f;
        float hullBonus = armorBonus.BonusMaxHull * 2.0f;
        float maxShield = 5400f + shieldBonus;
        float maxHull = 2800f + hullBonus;
        float defense = 300f + armorBonus.BonusDefense;
        float evasion = 320f;
        float baseDamage = 48f + (wepBonus.BonusDamage * 0.25f);
        float basePierce = 330f + wepBonus.BonusPierce;

        // Projectile lifetime is range divided by speed, so a shot lives just long enough to reach
        // max range: 850 / 450 ≈ 1.89 s. At 0.10 heat per shot and 4.0 per second cooling over a 2
        // s reattack time, heat is back at zero before the next shot, so the 45 threshold is not
        // reached.
        var weapon = new StandardWeaponSpec(
            WeaponId: 101u,
            Name: "I-Frame Autocannon",
            Damage: baseDamage,
            PierceRating: basePierce,
            AccuracyRating: 450f,
            ProjectileSpeed: 450f,
            ProjectileLifetimeSeconds: 850f / 450f,
            MaxRangeMeters: 850f,
            ReattackTimeSeconds: 2.0f,
            HeatPerShot: 0.10f,
            CoolingRatePerSecond: 4.0f,
            OverheatThreshold: 45.0f,
            PenaltyCoolingDurationSeconds: 100f,
            AutoAimAngleRad: 1.5f,
            MinElevationAngleRad: -0.2617994f,
            MaxElevationAngleRad: 1.4835298f);

        // Recharge rate and delay are the same literals in all four factories, so two roles at the
        // same tier end up with identical vitals.
        return new CombatParticipantProfile(
            Role: FrameRole.Interceptor,
            UpgradeTier: tier,
            Vitals: FrameVitalsState.CreateDefault(maxShield, maxHull, defense, evasion, rechargeRate: 140f, delayTicks: 180u),
            Weapon: weapon,
            AccuracyRating: 450f,
            EvasionRating: evasion,
            ManeuverabilityRating: 1.0f);
    }

    private static CombatParticipantProfile CreateBomberProfile(int tier, in EquipmentStats wepBonus, in EquipmentStats armorBonus)
    {
        float shieldBonus = armorBonus.BonusMaxShield * 2.5f;
        float hullBonus = armorBonus.BonusMaxHull * 2.0f;
        float maxShield = 5400f + shieldBonus;
        float maxHull = 2800f + hullBonus;
        float defense = 300f + armorBonus.BonusDefense;
        float evasion = 320f;
        // The damage bonus is multiplied by 3.5 before the shared quarter weight, giving 0.875 per
        // point: BonusDamage 40 yields 168 + 35 = 203.
        float baseDamage = 168f + ((wepBonus.BonusDamage * 3.5f) * 0.25f);
        float basePierce = 330f + wepBonus.BonusPierce;

        // A 750 m range gives a lifetime of about 1.67 s. Over each 2.5 s interval, 14.0 per
        // second cooling sheds 35 heat against the 0.35 added per shot.
        var weapon = new StandardWeaponSpec(
            WeaponId: 102u,
            Name: "B-Frame Burst Cannon",
            Damage: baseDamage,
            PierceRating: basePierce,
            AccuracyRating: 450f,
            ProjectileSpeed: 450f,
            ProjectileLifetimeSeconds: 750f / 450f,
            MaxRangeMeters: 750f,
            ReattackTimeSeconds: 2.5f,
            HeatPerShot: 0.35f,
            CoolingRatePerSecond: 14.0f,
            OverheatThreshold: 42.0f,
            PenaltyCoolingDurationSeconds: 100f,
            AutoAimAngleRad: 2.0f,
            MinElevationAngleRad: -0.2617994f,
            MaxElevationAngleRad: 1.4835298f);

        return new CombatParticipantProfile(
            Role: FrameRole.Bomber,
            UpgradeTier: tier,
            Vitals: FrameVitalsState.CreateDefault(maxShield, maxHull, defense, evasion, rechargeRate: 140f, delayTicks: 180u),
            Weapon: weapon,
            AccuracyRating: 450f,
            EvasionRating: evasion,
            ManeuverabilityRating: 1.0f);
    }

    private static CombatParticipantProfile CreateSupportProfile(int tier, in EquipmentStats wepBonus, in EquipmentStats armorBonus)
    {
        float shieldBonus = armorBonus.BonusMaxShield * 2.5f;
        float hullBonus = armorBonus.BonusMaxHull * 2.0f;
        float maxShield = 5400f + shieldBonus;
        float maxHull = 2800f + hullBonus;
        float defense = 300f + armorBonus.BonusDefense;
        float evasion = 320f;
        float baseDamage = 48f + (wepBonus.BonusDamage * 0.25f);
        float basePierce = 330f + wepBonus.BonusPierce;

        // At 900 m this has the longest range of the four, with a 2 s lifetime, and the narrowest
        // auto-aim angle at 1.2 rad.
        var weapon = new StandardWeaponSpec(
            WeaponId: 103u,
            Name: "M-Frame Pulse Beam",
            Damage: baseDamage,
            PierceRating: basePierce,
            AccuracyRating: 450f,
            ProjectileSpeed: 450f,
            ProjectileLifetimeSeconds: 900f / 450f,
            MaxRangeMeters: 900f,
            ReattackTimeSeconds: 2.0f,
            HeatPerShot: 0.10f,
            CoolingRatePerSecond: 4.0f,
            OverheatThreshold: 45.0f,
            PenaltyCoolingDurationSeconds: 100f,
            AutoAimAngleRad: 1.2f,
            MinElevationAngleRad: -0.2617994f,
            MaxElevationAngleRad: 1.4835298f);

        return new CombatParticipantProfile(
            Role: FrameRole.SupportVtol,
            UpgradeTier: tier,
            Vitals: FrameVitalsState.CreateDefault(maxShield, maxHull, defense, evasion, rechargeRate: 140f, delayTicks: 180u),
            Weapon: weapon,
            AccuracyRating: 450f,
            EvasionRating: evasion,
            ManeuverabilityRating: 1.0f);
    }

    private static CombatParticipantProfile CreateAssaultProfile(int tier, in EquipmentStats wepBonus, in EquipmentStats armorBonus)
    {
        float shieldBonus = armorBonus.BonusMaxShield * 2.5f;
        float hullBonus = armorBonus.BonusMaxHull * 2.0f;
        float maxShield = 5400f + shieldBonus;
        float maxHull = 2800f + hullBonus;
        float defense = 300f + armorBonus.BonusDefense;
        float evasion = 320f;
        // The weight here is 4.5 x 0.25 = 1.125 per bonus point, the steepest of the four:
        // BonusDamage 40 yields 216 + 45 = 261.
        float baseDamage = 216f + ((wepBonus.BonusDamage * 4.5f) * 0.25f);
        float basePierce = 330f + wepBonus.BonusPierce;

        // Shortest range (700 m, lifetime ≈ 1.56 s) and highest heat per shot (0.45). Cooling at
        // 18.0 per second sheds 45 heat over each 2.5 s interval.
        var weapon = new StandardWeaponSpec(
            WeaponId: 104u,
            Name: "A-Frame Heavy Cannon",
            Damage: baseDamage,
            PierceRating: basePierce,
            AccuracyRating: 450f,
            ProjectileSpeed: 450f,
            ProjectileLifetimeSeconds: 700f / 450f,
            MaxRangeMeters: 700f,
            ReattackTimeSeconds: 2.5f,
            HeatPerShot: 0.45f,
            CoolingRatePerSecond: 18.0f,
            OverheatThreshold: 42.0f,
            PenaltyCoolingDurationSeconds: 100f,
            AutoAimAngleRad: 2.5f,
            MinElevationAngleRad: -0.2617994f,
            MaxElevationAngleRad: 1.4835298f);

        return new CombatParticipantProfile(
            Role: FrameRole.AssaultHybrid,
            UpgradeTier: tier,
            Vitals: FrameVitalsState.CreateDefault(maxShield, maxHull, defense, evasion, rechargeRate: 140f, delayTicks: 180u),
            Weapon: weapon,
            AccuracyRating: 450f,
            EvasionRating: evasion,
            ManeuverabilityRating: 1.0f);
    }
}
