using BeltaZa.PeldaTor.Core.Buffs;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Progression;

/// <summary>
/// Aggregates base Frame stats with Pilot Attributes, equipped Item bonuses, and active temporary Buffs.
/// </summary>
public static class EffectiveFrameStatAggregator
{
    /// <summary>
    /// Base carry capacity in kilograms.
    /// </summary>
    private const float BaseCarryCapacityKg = 1500f;

    /// <summary>
    /// Computes effective frame hull maneuver profile cap stats.
    /// </summary>
    /// <param name="baseProfile">Physical base profile of the chosen frame hull.</param>
    /// <param name="loadout">Equipped frame loadout containing equipment flat and percentage stats.</param>
    /// <param name="progression">Pilot's core progression state containing allocated attributes.</param>
    /// <param name="buffs">Active temporary buff tracking manager.</param>
    /// <param name="inventory">Pilot's local inventory containing carried weight values.</param>
    /// <returns>Final evaluated kinematic hull profile.</returns>
    public static FlightHullProfile ComputeEffectiveProfile(
        in FlightHullProfile baseProfile,
        in FrameLoadout loadout,
        in PilotProgressionState progression,
        ActiveBuffManager buffs,
        InventoryBag inventory)
    {
        // Both reference arguments are checked before any work, so a null fails fast instead of
        // partway through aggregation.
        ArgumentNullException.ThrowIfNull(buffs);
        ArgumentNullException.ThrowIfNull(inventory);

        // 1. Apply loadout flat and percentage additions (thrusters, gyroscopes, etc.)
        FlightHullProfile loadoutProfile = loadout.ApplyToProfile(baseProfile, progression.Attributes);

        // 2. Fetch multipliers from active buffs boosting thrust and afterburner speeds
        float thrustMultiplier = buffs.ComputeMultiplier(BuffEffectKind.ThrustSpeedMultiplier);
        // Afterburner speed gets its own buff kind; thrust buffs scale cruise speed only.
        float afterburnerMultiplier = buffs.ComputeMultiplier(BuffEffectKind.AfterburnerSpeedMultiplier);

        // 3. Apply carry weight overweight penalty
        float baseCarryCapacityKg = BaseCarryCapacityKg;
        // Agility raises the carry limit above the 1500 kg base before the overweight check runs.
        float maxCarryWeightKg = PilotAttributeEffectResolver.ComputeMaxCarryWeightKg(
            baseCarryCapacityKg,
            progression.Attributes.Agility);

        // The penalty is a fraction; 0.2 gives a multiplier of 0.8. A penalty above 1 would make
        // every speed and rate below negative.
        inventory.EvaluateOverweightPenalty(maxCarryWeightKg, out float speedPenalty);
        // The same weight multiplier slows every speed, acceleration and turn rate, while buffs
        // touch only the two top speeds.
        float speedMultiplier = 1f - speedPenalty;

        // 4. Combine everything into final maneuver profile
        return loadoutProfile with
        {
            CruiseSpeedMetersPerSec = loadoutProfile.CruiseSpeedMetersPerSec * thrustMultiplier * speedMultiplier,
            AfterburnerSpeedMetersPerSec = loadoutProfile.AfterburnerSpeedMetersPerSec * afterburnerMultiplier * speedMultiplier,
            LinearAccelerationMetersPerSecSq = loadoutProfile.LinearAccelerationMetersPerSecSq * speedMultiplier,
            MaxPitchRateRadPerSec = loadoutProfile.MaxPitchRateRadPerSec * speedMultiplier,
            MaxYawRateRadPerSec = loadoutProfile.MaxYawRateRadPerSec * speedMultiplier,
            MaxRollRateRadPerSec = loadoutProfile.MaxRollRateRadPerSec * speedMultiplier,
            AngularAccelerationRadPerSecSq = loadoutProfile.AngularAccelerationRadPerSecSq * speedMultiplier
        };
    }

    /// <summary>
    /// Computes effective frame combat vital status ratings using Pilot Attributes, equipment, and active buffs.
    /// </summary>
    /// <param name="baseVitals">Physical baseline frame vital rating profile.</param>
    /// <param name="loadout">Equipped frame loadout.</param>
    /// <param name="progression">Pilot's progression attributes state.</param>
    /// <param name="buffs">Active temporary buff manager.</param>
    /// <returns>Computed runtime combat vital rating snapshot.</returns>
    public static FrameVitalsState ComputeEffectiveVitals(
        in FrameVitalsState baseVitals,
        in FrameLoadout loadout,
        in PilotProgressionState progression,
        ActiveBuffManager buffs)
    {
        // Only buffs is checked; the in parameters are structs and cannot be null.
        ArgumentNullException.ThrowIfNull(buffs);

        // 1. Apply loadout attribute and equipment progression bonuses
        FrameVitalsState loadoutVitals = loadout.ApplyToVitals(baseVitals, progression.Attributes);

        // 2. Apply multipliers from active temporary buffs
        float defenseMultiplier = buffs.ComputeMultiplier(BuffEffectKind.DefenseMultiplier);
        // Buff multipliers apply after loadout and attribute bonuses, so they also scale those
        // bonuses.
        float evasionMultiplier = buffs.ComputeMultiplier(BuffEffectKind.EvasionMultiplier);
        // Recharge rate is buffed, but the recharge delay ticks pass through unchanged.
        float rechargeMultiplier = buffs.ComputeMultiplier(BuffEffectKind.ShieldRechargeRateMultiplier);

        // Current and maximum shield and hull copy over unbuffed; the five trailing zeros and the
        // true flag are always fixed, whatever baseVitals held.
        return new FrameVitalsState(
            loadoutVitals.ShieldPoints,
            loadoutVitals.MaxShieldPoints,
            loadoutVitals.HullIntegrity,
            loadoutVitals.MaxHullIntegrity,
            loadoutVitals.DefenseRating * defenseMultiplier,
            loadoutVitals.EvasionRating * evasionMultiplier,
            loadoutVitals.ShieldRechargeRatePerSecond * rechargeMultiplier,
            loadoutVitals.ShieldRechargeDelayTicks,
            loadoutVitals.ShieldRechargeDelayBaseTicks,
            0f,
            0f,
            0f,
            0f,
            0f,
            true);
    }

    /// <summary>
    /// Computes effective outgoing weapon damage modifier.
    /// </summary>
    /// <param name="progression">Pilot's progression attributes state.</param>
    /// <param name="buffs">Active temporary buff manager.</param>
    /// <returns>The combined damage multiplier.</returns>
    public static float ComputeEffectiveDamageMultiplier(
        in PilotProgressionState progression,
        ActiveBuffManager buffs)
    {
        ArgumentNullException.ThrowIfNull(buffs);
        // Damage is multiplicative, attribute times buff; 1.1 times 1.5 gives 1.65.
        float attributeMultiplier = PilotAttributeEffectResolver.ComputeDamageMultiplier(progression.Attributes.Attack);
        float buffMultiplier = buffs.ComputeMultiplier(BuffEffectKind.DamageMultiplier);
        return attributeMultiplier * buffMultiplier;
    }

    /// <summary>
    /// Computes effective penetration bonus value.
    /// </summary>
    /// <param name="progression">Pilot's progression attributes state.</param>
    /// <param name="buffs">Active temporary buff manager.</param>
    /// <returns>The combined flat penetration bonus.</returns>
    public static float ComputeEffectivePierceBonus(
        in PilotProgressionState progression,
        ActiveBuffManager buffs)
    {
        ArgumentNullException.ThrowIfNull(buffs);
        // Pierce is additive, unlike damage, so flat buff bonuses stack on top of the attribute
        // bonus.
        float attributeBonus = PilotAttributeEffectResolver.ComputePierceBonus(progression.Attributes.Attack);
        float buffBonus = buffs.ComputeFlatSum(BuffEffectKind.PierceFlat);
        return attributeBonus + buffBonus;
    }
}
