using System;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.Combat;

namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Represents a closed-shell, fixed-size tactical loadout layout matching standard AAA flight titan schematics.
/// Guaranteed prime atomic copy-by-value state with zero array allocations during gameplay ticks.
/// </summary>
public readonly record struct FrameLoadout(
    EquipmentItem? StandardPrimary,
    EquipmentItem? AdvancedSecondary,
    EquipmentItem? EngineThruster,
    EquipmentItem? ArmorPlating,
    EquipmentItem? RadarAvionics,
    EquipmentItem? CpuComputer,
    EquipmentItem? AccessoryCountermeasure)
{
    /// <summary>
    /// Gets an entirely unequipped, cloaked baseline loadout configuration template.
    /// </summary>
    public static FrameLoadout Empty => default;

    /// <summary>
    /// Retrieves a specific equipment item binding mapped by the exact functional slot kind array tag.
    /// </summary>
    public EquipmentItem? GetSlot(EquipmentSlotKind slotKind) => slotKind switch
    {
        EquipmentSlotKind.StandardPrimaryWeapon => StandardPrimary,
        EquipmentSlotKind.AdvancedSecondaryWeapon => AdvancedSecondary,
        EquipmentSlotKind.EngineThruster => EngineThruster,
        EquipmentSlotKind.ArmorPlating => ArmorPlating,
        EquipmentSlotKind.RadarAvionics => RadarAvionics,
        EquipmentSlotKind.CpuComputer => CpuComputer,
        EquipmentSlotKind.AccessoryCountermeasure => AccessoryCountermeasure,
        _ => null
    };

    /// <summary>
    /// Clones this loadout state configuration, binding the new verified component item to its target mathematical slot, returning the displaced item.
    /// </summary>
    public FrameLoadout Equip(EquipmentItem item, out EquipmentItem? previousItem)
    {
        // The displaced item is read before the copy is made, so it reflects this loadout rather
        // than the returned one; it is null when the slot was empty.
        previousItem = GetSlot(item.SlotKind);

        // An unrecognised slot kind returns this loadout unchanged while previousItem is still
        // null from GetSlot, so the item is silently not equipped.
        return item.SlotKind switch
        {
            EquipmentSlotKind.StandardPrimaryWeapon => this with { StandardPrimary = item },
            EquipmentSlotKind.AdvancedSecondaryWeapon => this with { AdvancedSecondary = item },
            EquipmentSlotKind.EngineThruster => this with { EngineThruster = item },
            EquipmentSlotKind.ArmorPlating => this with { ArmorPlating = item },
            EquipmentSlotKind.RadarAvionics => this with { RadarAvionics = item },
            EquipmentSlotKind.CpuComputer => this with { CpuComputer = item },
            EquipmentSlotKind.AccessoryCountermeasure => this with { AccessoryCountermeasure = item },
            _ => this
        };
    }

    /// <summary>
    /// Equips the item, discarding whatever it displaces.
    /// </summary>
    public FrameLoadout Equip(EquipmentItem item) => Equip(item, out _);

    /// <summary>
    /// Equips an optional item; a null item leaves the loadout unchanged.
    /// </summary>
    public FrameLoadout EquipIfHasValue(EquipmentItem? item) => item.HasValue ? Equip(item.Value, out _) : this;

    /// <summary>
    /// Clones this loadout state configuration, clearing out the item in the target slot property structure, returning the removed component.
    /// </summary>
    public FrameLoadout Unequip(EquipmentSlotKind slotKind, out EquipmentItem? removedItem)
    {
        // Read before clearing; null when the slot was already empty or the kind is unrecognised,
        // in which case the loadout is returned unchanged.
        removedItem = GetSlot(slotKind);

        return slotKind switch
        {
            EquipmentSlotKind.StandardPrimaryWeapon => this with { StandardPrimary = null },
            EquipmentSlotKind.AdvancedSecondaryWeapon => this with { AdvancedSecondary = null },
            EquipmentSlotKind.EngineThruster => this with { EngineThruster = null },
            EquipmentSlotKind.ArmorPlating => this with { ArmorPlating = null },
            EquipmentSlotKind.RadarAvionics => this with { RadarAvionics = null },
            EquipmentSlotKind.CpuComputer => this with { CpuComputer = null },
            EquipmentSlotKind.AccessoryCountermeasure => this with { AccessoryCountermeasure = null },
            _ => this
        };
    }

    /// <summary>
    /// Computes the accumulated aggregate math stats metric sum of all active installed items across the entire loadout array map.
    /// </summary>
    public EquipmentStats ComputeAggregateEquipmentStats()
    {
        var total = EquipmentStats.Zero;

        // Each empty slot is skipped, so an entirely empty loadout sums to EquipmentStats.Zero;
        // the seven checks are written out so no array is built per call.
        if (StandardPrimary.HasValue) total += StandardPrimary.Value.ComputeEffectiveStats();
        if (AdvancedSecondary.HasValue) total += AdvancedSecondary.Value.ComputeEffectiveStats();
        if (EngineThruster.HasValue) total += EngineThruster.Value.ComputeEffectiveStats();
        if (ArmorPlating.HasValue) total += ArmorPlating.Value.ComputeEffectiveStats();
        if (RadarAvionics.HasValue) total += RadarAvionics.Value.ComputeEffectiveStats();
        if (CpuComputer.HasValue) total += CpuComputer.Value.ComputeEffectiveStats();
        if (AccessoryCountermeasure.HasValue) total += AccessoryCountermeasure.Value.ComputeEffectiveStats();

        return total;
    }

    /// <summary>
    /// Computes the total combined kilogram mass weight penalty load of the equipped loadout components array.
    /// </summary>
    public float ComputeTotalWeightKg() => ComputeAggregateEquipmentStats().WeightKg;

    /// <summary>
    /// Merges equipment modifiers and hero progression attributes, producing a final physical hull flight dynamics profile blueprint.
    /// </summary>
    public FlightHullProfile ApplyToProfile(FlightHullProfile baseProfile, in PilotAttributes attributes)
    {
        // Equipment bonuses are added to the base values first and pilot attributes are applied to
        // that sum, so attributes also scale the equipment part.
        var adder = ComputeAggregateEquipmentStats();

        // One agility multiplier scales pitch, yaw and roll after the flat turn bonus is added;
        // angular acceleration gets the multiplier but no equipment bonus.
        var turnMulti = PilotAttributeEffectResolver.ComputeTurnRateMultiplier(attributes.Agility);
        
        // Speed and braking bonuses below stay purely additive, while energy capacity and regen
        // pass through the fuel attribute.
        var rawMaxSpecificEnergy = baseProfile.MaxSpecificEnergy + adder.BonusMaxEnergy;
        var finalMaxSpecificEnergy = PilotAttributeEffectResolver.ComputeMaxSpecificEnergy(rawMaxSpecificEnergy, attributes.Fuel);

        var rawEnergyRegen = baseProfile.SpecificEnergyRegenPerSec + adder.BonusEnergyRegen;
        var finalEnergyRegen = PilotAttributeEffectResolver.ComputeEnergyRegenRate(rawEnergyRegen, attributes.Fuel);

        return baseProfile with
        {
            CruiseSpeedMetersPerSec = baseProfile.CruiseSpeedMetersPerSec + adder.BonusCruiseSpeed,
            AfterburnerSpeedMetersPerSec = baseProfile.AfterburnerSpeedMetersPerSec + adder.BonusAfterburnerSpeed,
            BrakingDecelerationMetersPerSecSq = baseProfile.BrakingDecelerationMetersPerSecSq + adder.BonusBrakingDeceleration,
            
            MaxPitchRateRadPerSec = (baseProfile.MaxPitchRateRadPerSec + adder.BonusTurnRate) * turnMulti,
            MaxYawRateRadPerSec = (baseProfile.MaxYawRateRadPerSec + adder.BonusTurnRate) * turnMulti,
            MaxRollRateRadPerSec = (baseProfile.MaxRollRateRadPerSec + adder.BonusTurnRate) * turnMulti,
            AngularAccelerationRadPerSecSq = baseProfile.AngularAccelerationRadPerSecSq * turnMulti,

            MaxSpecificEnergy = finalMaxSpecificEnergy,
            SpecificEnergyRegenPerSec = finalEnergyRegen
        };
    }

    /// <summary>
    /// Merges equipment integrity plating and hero progression attributes, producing a final physical survivability health profile blueprint.
    /// </summary>
    public FrameVitalsState ApplyToVitals(FrameVitalsState baseVitals, in PilotAttributes attributes)
    {
        // Stats are recomputed here rather than shared with ApplyToProfile, so both methods always
        // reflect the loadout they are called on.
        var adder = ComputeAggregateEquipmentStats();

        var rawMaxShield = baseVitals.MaxShieldPoints + adder.BonusMaxShield;
        var finalMaxShield = PilotAttributeEffectResolver.ComputeMaxShieldPoints(rawMaxShield, attributes.Spirit);

        var rawMaxHull = baseVitals.MaxHullIntegrity + adder.BonusMaxHull;
        // Hull gets equipment bonuses only; no pilot attribute scales it.
        var finalMaxHull = rawMaxHull;

        var rawDefense = baseVitals.DefenseRating + adder.BonusDefense;
        var finalDefense = PilotAttributeEffectResolver.ComputeDefenseRating(rawDefense, attributes.Defense);

        var rawEvasion = baseVitals.EvasionRating + adder.BonusEvasion;
        var finalEvasion = PilotAttributeEffectResolver.ComputeEvasionRating(rawEvasion, attributes.Evasion);

        // The recharge delay uses the base tick value with no equipment bonus, scaled only by
        // spirit.
        var rawRechargeDelay = baseVitals.ShieldRechargeDelayBaseTicks;
        var finalRechargeDelay = PilotAttributeEffectResolver.ComputeShieldRechargeDelayTicks(rawRechargeDelay, attributes.Spirit);

        // Current shield and hull are clamped to the new maxima, so unequipping a bonus item
        // lowers them, but they are never raised when maxima grow.
        return new FrameVitalsState(
            Math.Min(baseVitals.ShieldPoints, finalMaxShield),
            finalMaxShield,
            Math.Min(baseVitals.HullIntegrity, finalMaxHull),
            finalMaxHull,
            finalDefense,
            finalEvasion,
            baseVitals.ShieldRechargeRatePerSecond,
            baseVitals.ShieldRechargeDelayTicks,
            finalRechargeDelay
        );
    }
}
