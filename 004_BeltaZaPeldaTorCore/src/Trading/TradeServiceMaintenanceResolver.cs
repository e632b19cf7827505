/*
 * Prices and applies station services. Cannon rounds cost 2 credits each, missiles 25 each and
 * hull repair 5 per HP. The Try methods take credits and the current amount by ref and buy the
 * full shortfall when the pilot can pay. Otherwise they buy as much as the credits allow. They
 * change the ref values only on success, and each failure returns a reason with zeroed outputs.
 */
using System;
using BeltaZa.PeldaTor.Core.Combat;

namespace BeltaZa.PeldaTor.Core.Trading;

/// <summary>
/// Performs station repair and ammunition replenishment validations and execution.
/// </summary>
public static class TradeServiceMaintenanceResolver
{
    public const long CannonAmmoCostPerRound = 2L;

    public const long MissileAmmoCostPerMissile = 25L;

    public const long HullRepairCostPerHp = 5L;

    public static long CalculateAmmoReplenishCost(int missingCannonRounds, int missingMissiles, out long cannonCost, out long missileCost)
    {
        // Negative shortfalls clamp to zero. For example, 30 rounds and 2 missiles cost 60 + 50 =
        // 110.
        cannonCost = Math.Max(0, missingCannonRounds) * CannonAmmoCostPerRound;
        missileCost = Math.Max(0, missingMissiles) * MissileAmmoCostPerMissile;

        return cannonCost + missileCost;
    }

    public static bool TryReplenishCannonAmmo(
        ref long pilotCredits,
        ref int currentAmmo,
        int maxAmmo,
        out int roundsReplenished,
        out long creditsSpent,
        out string failureReason)
    {
        return TryReplenishAmmoUnits(
            ref pilotCredits,
            ref currentAmmo,
            maxAmmo,
            CannonAmmoCostPerRound,
            "Cannon ammunition",
            out roundsReplenished,
            out creditsSpent,
            out failureReason);
    }

    public static bool TryReplenishMissileAmmo(
        ref long pilotCredits,
        ref int currentMissiles,
        int maxMissiles,
        out int missilesReplenished,
        out long creditsSpent,
        out string failureReason)
    {
        return TryReplenishAmmoUnits(
            ref pilotCredits,
            ref currentMissiles,
            maxMissiles,
            MissileAmmoCostPerMissile,
            "Missile ordnance",
            out missilesReplenished,
            out creditsSpent,
            out failureReason);
    }

    private static bool TryReplenishAmmoUnits(
        ref long pilotCredits,
        ref int currentAmount,
        int maxAmount,
        long costPerUnit,
        string weaponLabel,
        out int unitsReplenished,
        out long creditsSpent,
        out string failureReason)
    {
        unitsReplenished = 0;
        creditsSpent = 0L;

        // A current amount above the maximum counts as nothing missing.
        int missing = Math.Max(0, maxAmount - currentAmount);
        if (missing == 0)
        {
            failureReason = $"{weaponLabel} is already fully replenished.";
            return false;
        }

        // Fails when the pilot cannot afford even one unit, so a partial purchase always buys at
        // least one.
        if (pilotCredits < costPerUnit)
        {
            failureReason = $"Insufficient credits for {weaponLabel} replenishment.";
            return false;
        }

        // The int count is multiplied by a long cost, so the product is computed as a long.
        long fullCost = missing * costPerUnit;
        if (pilotCredits >= fullCost)
        {
            unitsReplenished = missing;
            creditsSpent = fullCost;
        }
        else
        {
            // Buy as much as pilot can afford
            unitsReplenished = (int)(pilotCredits / costPerUnit);
            // For example, with 6 missiles missing and 110 credits against a full cost of 150, the
            // pilot buys 110 / 25 = 4 missiles for 100 credits and keeps 10.
            creditsSpent = unitsReplenished * costPerUnit;
        }

        // Both ref values change only here, after every check has passed.
        pilotCredits -= creditsSpent;
        currentAmount += unitsReplenished;

        failureReason = string.Empty;
        return true;
    }

    /// <summary>
    /// Calculates structural repair cost for full hull restoration.
    /// </summary>
    public static long CalculateHullRepairCost(in FrameVitalsState vitals)
    {
        float deficit = Math.Max(0f, vitals.MaxHullIntegrity - vitals.HullIntegrity);
        // The cost rounds up to whole credits. For example, maximum hull 100 and current hull 72.5
        // give a deficit of 27.5, so 137.5 rounds up to 138.
        return (long)Math.Ceiling(deficit * HullRepairCostPerHp);
    }

    /// <summary>
    /// Attempts to repair hull integrity, charging exact costs up to the full deficit
    /// or as much HP as the pilot's credits can cover.
    /// </summary>
    public static bool TryRepairHull(
        ref long pilotCredits,
        ref FrameVitalsState vitals,
        out float hpRepaired,
        out long creditsSpent,
        out string failureReason)
    {
        hpRepaired = 0f;
        creditsSpent = 0L;

        float deficit = Math.Max(0f, vitals.MaxHullIntegrity - vitals.HullIntegrity);
        // A deficit of 0.001 HP or less counts as full, so float rounding cannot trigger a tiny
        // repair.
        if (deficit <= 0.001f)
        {
            failureReason = "Hull is already at full structural integrity.";
            return false;
        }

        // Fails when the pilot cannot afford even one HP of repair.
        if (pilotCredits < HullRepairCostPerHp)
        {
            failureReason = "Insufficient credits for structural repairs.";
            return false;
        }

        long fullCost = (long)Math.Ceiling(deficit * HullRepairCostPerHp);

        if (pilotCredits >= fullCost)
        {
            hpRepaired = deficit;
            creditsSpent = fullCost;
            vitals = vitals with { HullIntegrity = vitals.MaxHullIntegrity };
        }
        else
        {
            // Long division yields whole HP only. For example, 137 credits against a full cost of
            // 138 repair 27 HP for 135 credits and leave 2.
            hpRepaired = pilotCredits / HullRepairCostPerHp;
            creditsSpent = (long)(hpRepaired * HullRepairCostPerHp);
            // Math.Min keeps the hull at or below its maximum.
            vitals = vitals with { HullIntegrity = Math.Min(vitals.MaxHullIntegrity, vitals.HullIntegrity + hpRepaired) };
        }

        pilotCredits -= creditsSpent;
        failureReason = string.Empty;
        return true;
    }
}
