/*
 * Holds a fixed, in-memory table of equipment definitions and answers lookups against it. The
 * thousands digit of each entry's numeric id groups it by slot kind, and TryGetEquipment finds an
 * entry by scanning the table in order. TryCreateWithRoll builds on that lookup: it takes the base
 * entry, derives a stat multiplier from a seed and the entry's rarity, and then stamps on a
 * durability. The table is assigned once and never reassigned.
 */
namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Static database of predefined tactical equipment.
/// </summary>
public static class EquipmentCatalog
{
    /// <summary>
    /// Twenty-six entries, each built from an id, a display name, a slot kind, a rarity, an integer
    /// fourth argument and an EquipmentStats of fifteen floats. Ids must stay unique, because
    /// lookups stop at the first match and a duplicate id would hide the later entry. Within each
    /// slot group the fourth argument runs 1, 5, 10, 20, or 1, 5, 10 for the last two groups.
    /// </summary>
    private static readonly EquipmentItem[] Items =
    [
        // ============================================================================
        // Primary Weapons
        // ============================================================================
        new(1001, "Standard Vulcan Mk I", EquipmentSlotKind.StandardPrimaryWeapon, ItemRarity.Standard, 1, new EquipmentStats(12f, 5f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 120f)),
        new(1002, "VX-20 Rotary Autocannon", EquipmentSlotKind.StandardPrimaryWeapon, ItemRarity.Advanced, 5, new EquipmentStats(22f, 12f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 140f)),
        new(1003, "Hyperion Pulse Laser", EquipmentSlotKind.StandardPrimaryWeapon, ItemRarity.Rare, 10, new EquipmentStats(38f, 28f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 110f)),
        new(1004, "Plasma Lance Mk III", EquipmentSlotKind.StandardPrimaryWeapon, ItemRarity.Heroic, 20, new EquipmentStats(65f, 45f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 135f)),

        // ----------------------------------------------------------------------------
        // Secondary Weapons (Missile Racks & EMP Systems)
        // ----------------------------------------------------------------------------
        new(2001, "Twin Missile Rack Mk I", EquipmentSlotKind.AdvancedSecondaryWeapon, ItemRarity.Standard, 1, new EquipmentStats(40f, 10f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 240f)),
        new(2002, "Hydra Micro-Missile Pod", EquipmentSlotKind.AdvancedSecondaryWeapon, ItemRarity.Advanced, 5, new EquipmentStats(75f, 20f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 260f)),
        new(2003, "Titan Heavy Torpedo Rack", EquipmentSlotKind.AdvancedSecondaryWeapon, ItemRarity.Rare, 10, new EquipmentStats(160f, 50f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 380f)),
        new(2004, "Stalker EMP Disruption Rack", EquipmentSlotKind.AdvancedSecondaryWeapon, ItemRarity.Heroic, 20, new EquipmentStats(110f, 60f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 290f)),

        // ============================================================================
        // Propulsion & Armor (Thrusters, Plating, and Radar Systems)
        // ============================================================================
        new(3001, "Ion Thruster Mk I", EquipmentSlotKind.EngineThruster, ItemRarity.Standard, 1, new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 10f, 25f, 0f, 0f, 0f, 0f, 350f)),
        new(3002, "Hyper Overdrive Thruster", EquipmentSlotKind.EngineThruster, ItemRarity.Rare, 5, new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 18f, 60f, 0f, 0f, 0f, 0f, 280f)),
        new(3003, "VX-Vector Glide Propulsion", EquipmentSlotKind.EngineThruster, ItemRarity.Advanced, 10, new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 15f, 40f, 0f, 0.25f, 0f, 0f, 310f)),
        new(3004, "SY-Inferno Afterburner Core", EquipmentSlotKind.EngineThruster, ItemRarity.Heroic, 20, new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 28f, 95f, 15f, 0f, 0f, 0f, 340f)),

        // ----------------------------------------------------------------------------
        // Armor Plating & Shield Mesh
        // ----------------------------------------------------------------------------
        new(4001, "Titanium Armor Mk I", EquipmentSlotKind.ArmorPlating, ItemRarity.Standard, 1, new EquipmentStats(0f, 0f, 20f, 0f, 100f, 150f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 400f)),
        new(4002, "Nanite Composite Plating", EquipmentSlotKind.ArmorPlating, ItemRarity.Advanced, 5, new EquipmentStats(0f, 0f, 35f, 0f, 220f, 300f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 450f)),
        new(4003, "Reflective Aegis Shield Mesh", EquipmentSlotKind.ArmorPlating, ItemRarity.Rare, 10, new EquipmentStats(0f, 0f, 50f, 0f, 500f, 200f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 380f)),
        new(4004, "Ablative Kinetic Matrix", EquipmentSlotKind.ArmorPlating, ItemRarity.Heroic, 20, new EquipmentStats(0f, 0f, 75f, 15f, 400f, 600f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 520f)),

        // ----------------------------------------------------------------------------
        // Radar & Avionics (Scanning Systems)
        // ----------------------------------------------------------------------------
        new(5001, "Pulse Avionics Mk I", EquipmentSlotKind.RadarAvionics, ItemRarity.Standard, 1, new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 1500f, 0.15f, 80f)),
        new(5002, "AN/APG-90 EagleEye Radar", EquipmentSlotKind.RadarAvionics, ItemRarity.Advanced, 5, new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 2500f, 0.25f, 95f)),
        new(5003, "OmniPulse Wide-Angle Array", EquipmentSlotKind.RadarAvionics, ItemRarity.Rare, 10, new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 3200f, 0.40f, 105f)),
        new(5004, "Spectre ECM Interceptor Dome", EquipmentSlotKind.RadarAvionics, ItemRarity.Heroic, 20, new EquipmentStats(0f, 0f, 0f, 10f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 4500f, 0.35f, 110f)),

        // ============================================================================
        // Core & Support Attachments (Computer/CPU & Utility Accessories)
        // ============================================================================
        // CPUs
        new(6001, "Tactical CPU Mk I", EquipmentSlotKind.CpuComputer, ItemRarity.Standard, 1, new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 20f, 2f, 0f, 0f, 0f, 0f, 0f, 0f, 50f)),
        new(6002, "AeroCompute Mk-IV Flight CPU", EquipmentSlotKind.CpuComputer, ItemRarity.Advanced, 5, new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 45f, 5f, 0f, 0f, 0f, 0f, 0f, 0f, 45f)),
        new(6003, "Synapse Overclock Core", EquipmentSlotKind.CpuComputer, ItemRarity.Rare, 10, new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 80f, 10f, 0f, 0f, 0f, 0.15f, 0f, 0f, 40f)),

        // Countermeasure & Signature Management Accessories
        new(7001, "Chaff Pod Mk I", EquipmentSlotKind.AccessoryCountermeasure, ItemRarity.Standard, 1, new EquipmentStats(0f, 0f, 0f, 5f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 60f)),
        new(7002, "Flare Dispenser Array", EquipmentSlotKind.AccessoryCountermeasure, ItemRarity.Advanced, 5, new EquipmentStats(0f, 0f, 0f, 12f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 70f)),
        new(7003, "Auxiliary Heat Dissipator", EquipmentSlotKind.AccessoryCountermeasure, ItemRarity.Rare, 10, new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 8f, 0f, 10f, 0f, 0f, 0f, 0f, 55f)),
    ];

    /// <summary>
    /// Exposes the table as a read-only span over the same array, so callers can iterate every
    /// entry but cannot assign array slots through it. Being a ref struct, the span cannot be
    /// stored in a class field or held across an await.
    /// </summary>
    public static ReadOnlySpan<EquipmentItem> AllItems => Items;

    /// <summary>
    /// Searches and retrieves an item from the catalog by its unique identifier.
    /// </summary>
    public static bool TryGetEquipment(uint itemId, out EquipmentItem item)
    {
        // The scan runs in array order, so cost grows with the number of entries. For example, id
        // 7003 is found only after all 25 entries before it have been compared.
        for (var i = 0; i < Items.Length; i++)
        {
            // This is an exact comparison on the raw uint, with no range or category check, so an
            // id such as 1005 simply misses.
            if (Items[i].ItemId == itemId)
            {
                // The first match wins and the scan ends.
                item = Items[i];
                return true;
            }
        }

        // On an unknown id, including 0, which no entry uses, item is set to its default value.
        // Callers must check the false return before using item.
        item = default;
        return false;
    }

    /// <summary>
    /// Creates an item for a dynamic drop using a seed-based stat roll multiplier and the given durability.
    /// </summary>
    public static bool TryCreateWithRoll(uint itemId, uint seed, int durability, out EquipmentItem item)
    {
        // The lookup is delegated, so an unknown id skips the roll entirely and falls through to
        // the false branch.
        if (TryGetEquipment(itemId, out var baseItem))
        {
            // The multiplier is computed only from the seed and the base entry's rarity; the
            // entry's id and stats are not passed in.
            var multiplier = ItemStatRollGenerator.ComputeStatRollMultiplier(seed, baseItem.Rarity);
            // The roll multiplier is applied first and the durability second. This method passes
            // durability through without any range check of its own.
            item = baseItem.WithStatRollMultiplier(multiplier).WithDurability(durability);
            return true;
        }

        // Failure mirrors TryGetEquipment: item gets its default value and the method returns
        // false.
        item = default;
        return false;
    }
}
