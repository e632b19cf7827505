using BeltaZa.PeldaTor.Core.Buffs;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Skills;

namespace BeltaZa.PeldaTor.Core.Progression;

/// <summary>
/// Orchestrates attribute allocations, skill activation, equipment loadouts
/// and inventory for a pilot.
///
/// Consumes ActiveBuffManager, FrameLoadout, InventoryBag, and PilotSkillTreeState.
/// Resolves final flight, vitals and damage figures via Buff + Equipment modifiers.
/// </summary>
public sealed class PilotRpgCoordinator
{
    private readonly ActiveBuffManager _buffs = new();
    private readonly PilotSkillTreeState _skills = new();

    public PilotProgressionState Progression { get; private set; } = PilotProgressionState.CreateInitial();
    public FrameLoadout Loadout { get; private set; } = FrameLoadout.Empty;
    public InventoryBag Inventory { get; private set; } = new(36);
    public FrameRole ActiveRole { get; set; } = FrameRole.Interceptor;

    /// <summary>Wallet balance spent and earned through trading, brokers and vaults.</summary>
    public long Credits { get; set; }

    /// <summary>Skill power (SP) that ability slots spend alongside boost energy.</summary>
    public float CurrentSp { get; set; }

    /// <summary>Action-bar ability slots, stepped with the buffs each tick.</summary>
    public AbilityExecutionEngine AbilityEngine { get; } = new();

    /// <summary>Raised when a channelled ability slot completes and fires its signature.</summary>
    public Action<SkillId>? OnSignatureTriggered { get; set; }

    public void SetLoadout(FrameLoadout loadout) => Loadout = loadout;

    public void UpdateMountedItem(EquipmentItem item)
    {
        Loadout = Loadout.Equip(item, out _);
    }

    // --- MODULARIZED ACCESSORS ---

    /// <summary>Gets the active buff manager tracking timed temporal multipliers.</summary>
    public ActiveBuffManager Buffs => _buffs;

    /// <summary>Gets the allocated skill tree state and point pools.</summary>
    public PilotSkillTreeState Skills => _skills;

    /// <summary>Steps buff expiry to the given network tick.</summary>
    public void StepTick(uint currentTick)
    {
        _buffs.StepTick(currentTick);
        AbilityEngine.StepTick(currentTick, _buffs, OnSignatureTriggered);
    }

    // --- PROGRESSION & ALLOCATION ---

    /// <summary>Awards mission XP and evaluates level-up bonuses.</summary>
    public void AddExperience(ulong expGained, out int levelsGained)
    {
        Progression = Progression.AddExperience(expGained, out levelsGained);
    }

    /// <summary>Allocates an attribute point if available.</summary>
    public bool TryAllocateAttribute(PilotAttributeKind attribute)
    {
        if (!Progression.TryAllocate(attribute, 1, out var next)) return false;
        Progression = next;
        return true;
    }

    /// <summary>Resets all allocated attributes.</summary>
    public void ResetAllocatedAttributes()
    {
        Progression = Progression.ResetAllocations();
    }

    // --- EQUIPMENT & INVENTORY LOADOUT CONTROLS ---

    /// <summary>Attempts to equip an item directly from the inventory.</summary>
    public bool TryEquipFromInventory(int slotIndex, out EquipmentItem? displacedEquipment)
    {
        displacedEquipment = null;
        if (slotIndex < 0 || slotIndex >= Inventory.Capacity) return false;

        var slot = Inventory.GetSlot(slotIndex);
        if (slot.IsEmpty || !slot.Item.EquipmentData.HasValue) return false;

        var equipment = slot.Item.EquipmentData.Value;

        // Level check
        if (!equipment.CanEquip(Progression.Level)) return false;

        // Attempt to remove from inventory, from this slot rather than any slot holding the same id
        if (!Inventory.TryDeductFromSlot(slotIndex, 1)) return false;

        // Equip to loadout
        Loadout = Loadout.Equip(equipment, out displacedEquipment);

        // Return displaced item to inventory slot
        if (displacedEquipment.HasValue)
        {
            _ = Inventory.TryAddItem(InventoryItemData.FromEquipment(displacedEquipment.Value), 1, out _);
        }

        return true;
    }

    /// <summary>Attempts to unequip an item and return it to inventory.</summary>
    public bool TryUnequipToInventory(EquipmentSlotKind slotKind, out EquipmentItem? unequippedItem)
    {
        unequippedItem = null;
        var currentEq = Loadout.GetSlot(slotKind);
        if (!currentEq.HasValue) return false;

        var inventoryData = InventoryItemData.FromEquipment(currentEq.Value);
        if (!Inventory.TryAddItem(inventoryData, 1, out _)) return false;

        Loadout = Loadout.Unequip(slotKind, out unequippedItem);
        return true;
    }

    /// <summary>Activates a skill for the active frame role.</summary>
    public bool TryActivateSkill(
        SkillId skillId,
        ref float currentEnergy,
        uint currentTick,
        out SkillDefinition definition)
    {
        return _skills.TryActivate(skillId, ActiveRole, ref currentEnergy, currentTick, _buffs, out definition);
    }

    /// <summary>Triggers an action-bar slot for the active frame role, spending SP and energy.</summary>
    public bool TryActivateAbilitySlot(
        int slotIndex,
        ref float currentEnergy,
        uint currentTick,
        out string failureReason)
    {
        float currentSp = CurrentSp;
        bool triggered = AbilityEngine.TryTriggerSlot(
            slotIndex,
            ActiveRole,
            ref currentSp,
            ref currentEnergy,
            currentTick,
            _buffs,
            out failureReason);
        CurrentSp = currentSp;
        return triggered;
    }

    /// <summary>Computes resolved flight hull speed profiles after applying modules, attributes, and weight penalties.</summary>
    public FlightHullProfile ComputeEffectiveProfile(FlightHullProfile baseProfile)
    {
        // 1. Apply loadout items and allocated attribute bonuses
        var loadoutApplied = Loadout.ApplyToProfile(baseProfile, Progression.Attributes);

        // 2. Resolve speed multipliers from active temporal buffs
        float thrustBuffMult = _buffs.ComputeMultiplier(BuffEffectKind.ThrustSpeedMultiplier);
        float afterburnerBuffMult = _buffs.ComputeMultiplier(BuffEffectKind.AfterburnerSpeedMultiplier);

        // 3. Evaluate capacity inventory overweight penalty
        // We assume base carry weight capacity of 1500 kg, resolved by Agility attribute
        float maxCarryWeight = PilotAttributeEffectResolver.ComputeMaxCarryWeightKg(1500f, Progression.Attributes.Agility);
        Inventory.EvaluateOverweightPenalty(maxCarryWeight, out float movementPenaltyFactor);

        float weightFactor = 1f - movementPenaltyFactor;

        return loadoutApplied with
        {
            CruiseSpeedMetersPerSec = loadoutApplied.CruiseSpeedMetersPerSec * thrustBuffMult * weightFactor,
            AfterburnerSpeedMetersPerSec = loadoutApplied.AfterburnerSpeedMetersPerSec * afterburnerBuffMult * weightFactor
        };
    }

    /// <summary>Computes resolved vitals capacities and dynamic damage resistance multipliers.</summary>
    public FrameVitalsState ComputeEffectiveVitals(FrameVitalsState baseVitals)
    {
        var loadoutApplied = Loadout.ApplyToVitals(baseVitals, Progression.Attributes);

        float defenseBuff = _buffs.ComputeMultiplier(BuffEffectKind.DefenseMultiplier);
        float evasionBuff = _buffs.ComputeMultiplier(BuffEffectKind.EvasionMultiplier);
        float chargeBuff = _buffs.ComputeMultiplier(BuffEffectKind.ShieldRechargeRateMultiplier);

        return loadoutApplied with
        {
            DefenseRating = loadoutApplied.DefenseRating * defenseBuff,
            EvasionRating = loadoutApplied.EvasionRating * evasionBuff,
            ShieldRechargeRatePerSecond = loadoutApplied.ShieldRechargeRatePerSecond * chargeBuff
        };
    }

    /// <summary>Resolves raw weapon damage multiplier scaling based on the Attack attribute & combat buffs.</summary>
    public float ComputeEffectiveDamageMultiplier()
    {
        float attrMult = PilotAttributeEffectResolver.ComputeDamageMultiplier(Progression.Attributes.Attack);
        float buffMult = _buffs.ComputeMultiplier(BuffEffectKind.DamageMultiplier);
        return attrMult * buffMult;
    }

    /// <summary>Resolves flat armor penetration points.</summary>
    public float ComputeEffectivePierceBonus()
    {
        float attrPierce = PilotAttributeEffectResolver.ComputePierceBonus(Progression.Attributes.Attack);
        float buffPierce = _buffs.ComputeFlatSum(BuffEffectKind.PierceFlat);
        return attrPierce + buffPierce;
    }

    /// <summary>Creates a default starter pilot state.</summary>
    public static PilotRpgCoordinator CreateDefaultStarter(FrameRole initialRole = FrameRole.Interceptor)
    {
        var coordinator = new PilotRpgCoordinator
        {
            ActiveRole = initialRole
        };

        // Equip a basic starter loadout
        var primaryWeapon = new EquipmentItem(
            ItemId: 1001,
            Name: "Standard Vulcan Mk I",
            SlotKind: EquipmentSlotKind.StandardPrimaryWeapon,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 120f));

        var secondaryWeapon = new EquipmentItem(
            ItemId: 2001,
            Name: "Twin Missile Rack Mk I",
            SlotKind: EquipmentSlotKind.AdvancedSecondaryWeapon,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 240f));

        var thruster = new EquipmentItem(
            ItemId: 3001,
            Name: "Ion Thruster Mk I",
            SlotKind: EquipmentSlotKind.EngineThruster,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 10f, 25f, 0f, 0f, 0f, 0f, 350f));

        var armor = new EquipmentItem(
            ItemId: 4001,
            Name: "Titanium Armor Mk I",
            SlotKind: EquipmentSlotKind.ArmorPlating,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 20f, 0f, 100f, 150f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 400f));

        var radar = new EquipmentItem(
            ItemId: 5001,
            Name: "Pulse Avionics Mk I",
            SlotKind: EquipmentSlotKind.RadarAvionics,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 80f));

        var cpu = new EquipmentItem(
            ItemId: 6001,
            Name: "Tactical CPU Mk I",
            SlotKind: EquipmentSlotKind.CpuComputer,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 20f, 2f, 0f, 0f, 0f, 0f, 0f, 0f, 50f));

        var countermeasure = new EquipmentItem(
            ItemId: 7001,
            Name: "Chaff Pod Mk I",
            SlotKind: EquipmentSlotKind.AccessoryCountermeasure,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 60f));

        coordinator.Loadout = coordinator.Loadout
            .Equip(primaryWeapon, out _)
            .Equip(secondaryWeapon, out _)
            .Equip(thruster, out _)
            .Equip(armor, out _)
            .Equip(radar, out _)
            .Equip(cpu, out _)
            .Equip(countermeasure, out _);

        // Populate default inventory items
        coordinator.Inventory.TryAddItem(
            InventoryItemData.CreateConsumable(itemId: 8001, name: "Nanite Repair Kit", unitWeightKg: 1.0f, maxStack: 99),
            quantity: 10,
            out _);
        coordinator.Inventory.TryAddItem(
            InventoryItemData.CreateConsumable(itemId: 8002, name: "Shield Battery Cell", unitWeightKg: 1.5f, maxStack: 99),
            quantity: 5,
            out _);
        coordinator.Inventory.TryAddItem(
            InventoryItemData.CreateMineral(itemId: 9001, name: "Refined Titanium Ore", unitWeightKg: 0.5f, maxStack: 999),
            quantity: 20,
            out _);

        // Store an extra engine in inventory
        var spareEngine = new EquipmentItem(
            ItemId: 3002,
            Name: "Hyper Overdrive Thruster",
            SlotKind: EquipmentSlotKind.EngineThruster,
            Rarity: ItemRarity.Rare,
            RequiredLevel: 5,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 60f, 0f, 0f, 0f, 0f, 280f));
        coordinator.Inventory.TryAddItem(InventoryItemData.FromEquipment(spareEngine), quantity: 1, out _);

        return coordinator;
    }
}
