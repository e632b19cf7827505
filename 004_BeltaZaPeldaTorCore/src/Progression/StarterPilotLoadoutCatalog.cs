/*
 * Sets up a new pilot's starting kit. It binds skills to action bar slots on an ability engine
 * according to frame role, builds a fixed loadout of seven Standard modules that need level 1, and
 * fills an inventory bag with consumables, ore and one reserve thruster. The three public methods
 * share no state and can be called in any order. Each one works only on the object passed in or on
 * the loadout it returns. Item identifiers and values are hard-coded, so every call produces the
 * same starter data.
 */
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Skills;

namespace BeltaZa.PeldaTor.Core.Progression;

/// <summary>
/// Central deterministic catalog registering default equipment stats, starter inventory, and hotbar shortcuts for new pilot accounts.
/// </summary>
public static class StarterPilotLoadoutCatalog
{
    /// <summary>
    /// Assigns standard skill bindings to the action bar by frame role.
    /// </summary>
    /// <param name="engine">Local origin ability execution engine tracking ability cooldowns.</param>
    /// <param name="role">Active tactical frame assault role.</param>
    public static void PopulateDefaultActionBarForRole(AbilityExecutionEngine engine, FrameRole role)
    {
        // The null check runs before any slot is assigned, so a null engine fails without leaving
        // a partly filled action bar.
        ArgumentNullException.ThrowIfNull(engine);

        // Universal action at slot 0
        engine.AssignSlot(0, SkillId.UniversalDecoyChaff, 1);

        // Slots 1 to 4 take the four role skills. Slots 0 and 9 are assigned outside the switch,
        // so every role gets both universal skills, and slots 5 to 8 are not touched here. Every
        // AssignSlot call passes 1 as its third argument.
        switch (role)
        {
            case FrameRole.AssaultHybrid: // A-Frame
                engine.AssignSlot(1, SkillId.AFrameDefenseDome, 1);
                engine.AssignSlot(2, SkillId.AFrameCaterpillarOverdrive, 1);
                engine.AssignSlot(3, SkillId.AFrameArtilleryBarrage, 1);
                engine.AssignSlot(4, SkillId.AFrameSiegeLockout, 1);
                break;

            case FrameRole.Bomber: // B-Frame
                engine.AssignSlot(1, SkillId.BFrameCarpetBombing, 1);
                engine.AssignSlot(2, SkillId.BFrameCarpetSweep, 1);
                engine.AssignSlot(3, SkillId.BFrameHeavyFlakMine, 1);
                engine.AssignSlot(4, SkillId.BFrameAirMines, 1);
                break;

            case FrameRole.SupportVtol: // M-Frame
                engine.AssignSlot(1, SkillId.MFrameMedicalTether, 1);
                engine.AssignSlot(2, SkillId.MFrameSquadronBuffAura, 1);
                engine.AssignSlot(3, SkillId.MFrameEmpJammingWave, 1);
                engine.AssignSlot(4, SkillId.MFrameRepairNaniteBeam, 1);
                break;

            // Any FrameRole value not matched by the three cases above falls through to the
            // I-Frame skill set.
            default: // I-Frame
                engine.AssignSlot(1, SkillId.IFrameFrenzy, 1);
                engine.AssignSlot(2, SkillId.IFrameDecoyFlare, 1);
                engine.AssignSlot(3, SkillId.IFrameOverdriveThrust, 1);
                engine.AssignSlot(4, SkillId.IFrameSnapTurn180, 1);
                break;
        }

        // Universal action at slot 9
        engine.AssignSlot(9, SkillId.UniversalEmergencyShieldPulse, 1);
    }

    /// <summary>
    /// Builds a complete deterministic starter loadout containing default equipment modules.
    /// </summary>
    public static FrameLoadout CreateDefaultStarterLoadout()
    {
        // Each module's stats are fifteen positional EquipmentStats values. The weapons, radar and
        // chaff pod set only the last value, while the thruster, armor and CPU also set some
        // earlier ones. To change a stat, count positions against the EquipmentStats constructor.
        // Every module here is Standard rarity with RequiredLevel 1, which matches MinPilotLevel.
        EquipmentItem standardPrimary = new EquipmentItem(
            ItemId: 1001u,
            Name: "Standard Vulcan Mk I",
            SlotKind: EquipmentSlotKind.StandardPrimaryWeapon,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 120f));

        EquipmentItem advancedSecondary = new EquipmentItem(
            ItemId: 2001u,
            Name: "Twin Missile Rack Mk I",
            SlotKind: EquipmentSlotKind.AdvancedSecondaryWeapon,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 240f));

        EquipmentItem thruster = new EquipmentItem(
            ItemId: 3001u,
            Name: "Ion Thruster Mk I",
            SlotKind: EquipmentSlotKind.EngineThruster,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 10f, 25f, 0f, 0f, 0f, 0f, 350f));

        EquipmentItem armor = new EquipmentItem(
            ItemId: 4001u,
            Name: "Titanium Armor Mk I",
            SlotKind: EquipmentSlotKind.ArmorPlating,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 20f, 0f, 100f, 150f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 400f));

        EquipmentItem radar = new EquipmentItem(
            ItemId: 5001u,
            Name: "Pulse Avionics Mk I",
            SlotKind: EquipmentSlotKind.RadarAvionics,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 80f));

        EquipmentItem cpu = new EquipmentItem(
            ItemId: 6001u,
            Name: "Tactical CPU Mk I",
            SlotKind: EquipmentSlotKind.CpuComputer,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 20f, 2f, 0f, 0f, 0f, 0f, 0f, 0f, 50f));

        EquipmentItem chaff = new EquipmentItem(
            ItemId: 7001u,
            Name: "Chaff Pod Mk I",
            SlotKind: EquipmentSlotKind.AccessoryCountermeasure,
            Rarity: ItemRarity.Standard,
            RequiredLevel: 1,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 60f));

        // Equip returns a FrameLoadout instead of changing the one it is called on, so each result
        // is assigned back to loadout. Leaving out an assignment would leave that module off the
        // returned loadout. The out value from every call is discarded. Each of the seven modules
        // uses a different EquipmentSlotKind.
        FrameLoadout loadout = FrameLoadout.Empty;
        loadout = loadout.Equip(standardPrimary, out _);
        loadout = loadout.Equip(advancedSecondary, out _);
        loadout = loadout.Equip(thruster, out _);
        loadout = loadout.Equip(armor, out _);
        loadout = loadout.Equip(radar, out _);
        loadout = loadout.Equip(cpu, out _);
        loadout = loadout.Equip(chaff, out _);

        return loadout;
    }

    /// <summary>
    /// Injects default starter consumables, minerals, and optional equipment models into inventory bag.
    /// </summary>
    /// <param name="inventory">Pilot's local inventory logic container.</param>
    public static void PopulateDefaultStarterInventory(InventoryBag inventory)
    {
        // The null check comes before the first add, so a null bag throws without receiving any
        // items.
        ArgumentNullException.ThrowIfNull(inventory);

        // 1. Consumables
        inventory.TryAddItem(
            InventoryItemData.CreateConsumable(8001u, "Nanite Repair Kit", 1.0f, 99),
            10,
            out _);

        // The result and out value of every TryAddItem call are ignored, so the method goes on to
        // the next entry whatever the previous add reported.
        inventory.TryAddItem(
            InventoryItemData.CreateConsumable(8002u, "Shield Battery Cell", 1.5f, 99),
            5,
            out _);

        inventory.TryAddItem(
            InventoryItemData.CreateConsumable(8003u, "Emergency Hull Patch", 2.0f, 99),
            5,
            out _);

        // 2. Crafting Minerals
        inventory.TryAddItem(
            InventoryItemData.CreateMineral(9001u, "Refined Titanium Ore", 0.5f, 999),
            20,
            out _);

        // 3. Bonus starter equipment module (Rare Overdrive Thruster) in inventory
        EquipmentItem reserveThruster = new EquipmentItem(
            ItemId: 3002u,
            Name: "Hyper Overdrive Thruster",
            SlotKind: EquipmentSlotKind.EngineThruster,
            Rarity: ItemRarity.Rare,
            RequiredLevel: 5,
            Stats: new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 60f, 0f, 0f, 0f, 0f, 280f));

        // The reserve thruster has the same EngineThruster slot kind as the equipped Ion Thruster
        // and needs RequiredLevel 5. It is only placed in the bag through FromEquipment and is
        // never equipped by this catalog.
        inventory.TryAddItem(InventoryItemData.FromEquipment(reserveThruster), 1, out _);
    }
}
