using System;

namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// A pure, stateless mathematics utility class calculating structural equipment progression outcomes and crafting component parameters.
/// </summary>
public static class ItemUpgradeResolver
{
    /// <summary>
    /// The absolute structural capacity ceiling limit.
    /// </summary>
    public const int MaxUpgradeTier = 15;

    /// <summary>
    /// The automatic streak threshold where the caught-up backoff guarantee prevents enhancement running dead.
    /// </summary>
    public const int PityThreshold = 4;

    /// <summary>
    /// Computes the additive mathematical progression scale bonus metrics gained per upgrade tier level.
    /// </summary>
    public static EquipmentStats ComputeUpgradeBonus(EquipmentSlotKind slotKind, int upgradeLevel)
    {
        // Zero and negative levels give no bonus; higher levels are capped at MaxUpgradeTier so a
        // level of 20 scales like 15.
        if (upgradeLevel <= 0) return EquipmentStats.Zero;

        var cap = Math.Clamp(upgradeLevel, 0, MaxUpgradeTier);

        // Each stat is linear in the capped level; for example a weapon at level 5 gets 30 and 15
        // in its first two fields.
        return slotKind switch
        {
            EquipmentSlotKind.StandardPrimaryWeapon or EquipmentSlotKind.AdvancedSecondaryWeapon =>
                new EquipmentStats(cap * 6f, cap * 3f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f),
            EquipmentSlotKind.ArmorPlating =>
                new EquipmentStats(0f, 0f, cap * 8f, 0f, cap * 45f, cap * 35f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f),
            EquipmentSlotKind.EngineThruster =>
                new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, cap * 3.5f, cap * 6f, 0f, 0f, 0f, 0f, 0f),
            EquipmentSlotKind.RadarAvionics =>
                new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, cap * 80f, cap * 0.01f, 0f),
            EquipmentSlotKind.CpuComputer =>
                new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, cap * 8f, cap * 0.6f, 0f, 0f, 0f, 0f, 0f, 0f, 0f),
            _ =>
                new EquipmentStats(0f, 0f, cap * 4f, 0f, cap * 20f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f)
        };
    }

    /// <summary>
    /// Retrieves the baseline geometric success probability threshold configuration indexed by target upgrade level.
    /// </summary>
    public static float GetSuccessChance(int currentLevel)
    {
        // The bands cover the level being upgraded from; level 15 and above gets zero, matching
        // AttemptUpgrade's early return.
        return currentLevel switch
        {
            < 3 => 1.00f,
            < 6 => 0.80f,
            < 9 => 0.55f,
            < 12 => 0.35f,
            < 15 => 0.20f,
            _ => 0.00f
        };
    }

    /// <summary>
    /// Retrieves the mathematical probability risk ratio of equipment degradation downgrades tracking high structural tiers.
    /// </summary>
    public static float GetDegradationChanceOnFailure(int currentLevel)
    {
        // Levels below 6 never lose a tier on failure.
        return currentLevel switch
        {
            < 6 => 0.00f,
            < 10 => 0.35f,
            _ => 0.60f
        };
    }

    /// <summary>
    /// Resolves the absolute outcome of an asynchronous server enhancement request transaction interaction tracking pity limiters.
    /// </summary>
    /// <param name="currentLevel">Current target level value tracking metrics.</param>
    /// <param name="rollChance0To1">Uniformly sampled decimal probability roll range value [0, 1].</param>
    /// <param name="hasProtectionCard">If true, intercepts risky drops without downgrades.</param>
    /// <param name="consecutiveFailures">The current cumulative player streak count tracker.</param>
    public static UpgradeAttemptResult AttemptUpgrade(int currentLevel, float rollChance0To1, bool hasProtectionCard = false, int consecutiveFailures = 0)
    {
        // At the cap nothing is rolled and the reported chance is zero.
        if (currentLevel >= MaxUpgradeTier)
        {
            return new UpgradeAttemptResult(UpgradeOutcomeKind.FailureMaintained, currentLevel, 0.0f, false);
        }

        var chance = GetSuccessChance(currentLevel);

        // Caught-up backoff override: Pity timer success check guarantees forward progress
        if (consecutiveFailures >= PityThreshold || rollChance0To1 <= chance)
        {
            // After PityThreshold consecutive failures success is forced whatever the roll, so at
            // most four failures in a row precede a guaranteed upgrade if the caller tracks the
            // streak.
            return new UpgradeAttemptResult(UpgradeOutcomeKind.Success, currentLevel + 1, chance, false);
        }

        // Safeguard card intercept: Prevents hardware deconstruction
        if (hasProtectionCard)
        {
            // A protection card blocks only the downgrade; the attempt still fails and the level
            // stays.
            return new UpgradeAttemptResult(UpgradeOutcomeKind.FailureMaintained, currentLevel, chance, true);
        }

        var degradationChance = GetDegradationChanceOnFailure(currentLevel);
        // Degradation reuses the same roll, taken from its top end: at level 8, success needs a
        // roll at or below 0.55, and a roll above 0.65 degrades, leaving 0.55 to 0.65 as a plain
        // failure.
        var isDegraded = degradationChance > 0f && rollChance0To1 > (1.0f - degradationChance);

        // Math.Max keeps a degraded level from going below zero.
        var finalLevel = isDegraded ? Math.Max(0, currentLevel - 1) : currentLevel;
        var outcome = isDegraded ? UpgradeOutcomeKind.FailureDegraded : UpgradeOutcomeKind.FailureMaintained;

        return new UpgradeAttemptResult(outcome, finalLevel, chance, false);
    }

    /// <summary>
    /// Computes the localized item blueprint crafting tax requirements scaled by target structural velocity indices.
    /// </summary>
    public static void GetUpgradeCost(int currentLevel, out uint primaryOreId, out int primaryOreQty, out uint secondaryMineralId, out int secondaryMineralQty)
    {
        primaryOreId = 9001; // Titanium Ore
        secondaryMineralId = 9002; // Hyper-Alloy Scrap

        // Bands here break at 3, 6 and 10, which do not fully align with the success chance bands
        // at 9 and 12.
        if (currentLevel < 3)
        {
            primaryOreQty = 2;
            secondaryMineralQty = 0;
        }
        else if (currentLevel < 6)
        {
            primaryOreQty = 5;
            secondaryMineralQty = 2;
        }
        else if (currentLevel < 10)
        {
            primaryOreQty = 10;
            secondaryMineralQty = 5;
        }
        else
        {
            primaryOreQty = 18;
            secondaryMineralQty = 10;
        }
    }
}
