/*
 * Builds a complete equipment loadout for a spawned mob, with every random choice drawn from one
 * caller-supplied Xoroshiro128StarStar state, so the same state and inputs give the same loadout.
 * GenerateLoadout clamps the tier, rolls a shared base upgrade level and adds an elite bonus to
 * some slots. It then calls RollSlotItem once per slot in a fixed order. RollSlotItem maps
 * archetype, slot and tier to a catalog id, rolls a stat multiplier, applies doctrine upgrade
 * bumps and, for certain elite kinds, attaches enchantment cards. The results are chained into a
 * FrameLoadout starting from Empty.
 */
using System;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.PvE;

namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Deterministic procedural item and loadout generator. Populates drone bodies with
/// tier and elite-driven equipment, and appends rare enchantment cards.
/// </summary>
public static class ProceduralLoadoutGenerator
{
    /// <summary>
    /// RollSlotItem treats the first PrefixCardCount entries of EnchantCardCatalog.AllCards as
    /// prefixes and the next SuffixCardCount entries as suffixes.
    /// </summary>
    private const int PrefixCardCount = 5;
    private const int SuffixCardCount = 5;

    /// <summary>Generates a fully populated loadout for a mob archetype.</summary>
    public static FrameLoadout GenerateLoadout(
        MobArchetype archetype,
        uint tier,
        in EliteSpawnModifier eliteModifier,
        FactionDoctrine doctrine,
        ref Xoroshiro128StarStar prng)
    {
        // Out-of-range tiers are pulled into 1..5, for example 0 becomes 1 and 9 becomes 5, so
        // later switches never see other values.
        uint normalizedTier = Math.Clamp(tier, 1u, 5u);

        // The base upgrade is drawn before any slot, and the slots then draw in the order below;
        // reordering these calls shifts every later roll for the same prng state.
        int baseUpgradeLevel = ComputeBaseUpgrade(normalizedTier, ref prng);
        // The elite bonus is added only for primary weapon, armor, engine and secondary; radar,
        // CPU and countermeasure get the base level alone.
        int eliteUpgradeBonus = GetEliteUpgradeBonus(eliteModifier.Kind);

        // 1. Primary Weapon
        EquipmentItem primaryWeapon = RollSlotItem(
            archetype, EquipmentSlotKind.StandardPrimaryWeapon, normalizedTier, baseUpgradeLevel + eliteUpgradeBonus,
            in eliteModifier, doctrine, ref prng);

        // 2. Armor Plating (Core)
        EquipmentItem armor = RollSlotItem(
            archetype, EquipmentSlotKind.ArmorPlating, normalizedTier, baseUpgradeLevel + eliteUpgradeBonus,
            in eliteModifier, doctrine, ref prng);

        // 3. Radar Avionics (Vision)
        EquipmentItem radar = RollSlotItem(
            archetype, EquipmentSlotKind.RadarAvionics, normalizedTier, baseUpgradeLevel,
            in eliteModifier, doctrine, ref prng);

        // 4. CPU Computer (Cognition)
        EquipmentItem cpu = RollSlotItem(
            archetype, EquipmentSlotKind.CpuComputer, normalizedTier, baseUpgradeLevel,
            in eliteModifier, doctrine, ref prng);

        // 5. Engine Thruster (Propulsion) - skipped for ground units
        EquipmentItem? engine = archetype.IsGroundUnit()
            ? null
            : RollSlotItem(
                archetype, EquipmentSlotKind.EngineThruster, normalizedTier, baseUpgradeLevel + eliteUpgradeBonus,
                in eliteModifier, doctrine, ref prng);

        // 6. Optional Advanced Secondary Weapon (Tier 3+ or Boss or Elite)
        EquipmentItem? secondary = ShouldEquipSecondary(archetype, normalizedTier, in eliteModifier)
            ? RollSlotItem(
                archetype, EquipmentSlotKind.AdvancedSecondaryWeapon, normalizedTier, baseUpgradeLevel + eliteUpgradeBonus,
                in eliteModifier, doctrine, ref prng)
            : null;

        // 7. Optional Accessory Countermeasure (non-ground units, Tier 2+ or Elite)
        EquipmentItem? countermeasure = ShouldEquipCountermeasure(archetype, normalizedTier, in eliteModifier)
            ? RollSlotItem(
                archetype, EquipmentSlotKind.AccessoryCountermeasure, normalizedTier, baseUpgradeLevel,
                in eliteModifier, doctrine, ref prng)
            : null;

        // Each Equip result is reassigned to loadout, so the loadout is built by chaining returned
        // values starting from Empty.
        FrameLoadout loadout = FrameLoadout.Empty;
        loadout = loadout.Equip(primaryWeapon);
        loadout = loadout.Equip(armor);
        loadout = loadout.Equip(radar);
        loadout = loadout.Equip(cpu);
        loadout = loadout.EquipIfHasValue(engine);
        loadout = loadout.EquipIfHasValue(secondary);
        loadout = loadout.EquipIfHasValue(countermeasure);

        return loadout;
    }

    /// <summary>Rolls a single equipment item for a specific slot.</summary>
    private static EquipmentItem RollSlotItem(
        MobArchetype archetype,
        EquipmentSlotKind slotKind,
        uint tier,
        int upgradeLevel,
        in EliteSpawnModifier eliteModifier,
        FactionDoctrine doctrine,
        ref Xoroshiro128StarStar prng)
    {
        // If the computed id is not in the catalog, the first catalog item stands in so the slot
        // is never left empty.
        uint itemId = SelectItemId(archetype, slotKind, tier, doctrine);
        if (!EquipmentCatalog.TryGetEquipment(itemId, out EquipmentItem baseEquip))
        {
            baseEquip = EquipmentCatalog.AllItems[0]; // fallback
        }

        // Only the low 32 bits of the draw seed the stat roll, and the multiplier range follows
        // the rarity of the resolved item, not the requested tier.
        uint seed = (uint)prng.NextUInt64();
        float statRollMultiplier = ItemStatRollGenerator.ComputeStatRollMultiplier(seed, baseEquip.Rarity);

        int finalUpgradeLevel = upgradeLevel;
        // Doctrine adds one upgrade level to a single slot kind: engines for SovereignSyndicate
        // and armor for BeltaZaDirectorate.
        if (doctrine == FactionDoctrine.SovereignSyndicate && slotKind == EquipmentSlotKind.EngineThruster)
        {
            finalUpgradeLevel++;
        }
        else if (doctrine == FactionDoctrine.BeltaZaDirectorate && slotKind == EquipmentSlotKind.ArmorPlating)
        {
            finalUpgradeLevel++;
        }

        // Roll Enchantment Cards
        EnchantCardDefinition? prefix = null;
        EnchantCardDefinition? suffix = null;

        // ShinyGold gets only a prefix, SpectralViolet only a suffix and OverchargedCrimson both;
        // each card costs an extra prng draw, so elite kind changes how much state later slots see
        // consumed.
        if (eliteModifier.Kind is EliteModifierKind.ShinyGold or EliteModifierKind.OverchargedCrimson)
        {
            // Prefix index between 0 and 4 (Prefix cards in catalog array index 0-4)
            int prefixIndex = (int)(prng.NextUInt64() % PrefixCardCount);
            prefix = EnchantCardCatalog.AllCards[prefixIndex];
        }

        if (eliteModifier.Kind is EliteModifierKind.SpectralViolet or EliteModifierKind.OverchargedCrimson)
        {
            // Suffix index between 5 and 9 (Suffix cards in catalog array index 5-9)
            int suffixIndex = PrefixCardCount + (int)(prng.NextUInt64() % SuffixCardCount);
            // Example: a draw whose remainder mod 5 is 3 gives suffix index 5 + 3 = 8.
            suffix = EnchantCardCatalog.AllCards[suffixIndex];
        }

        return baseEquip
            .WithUpgradeLevel(finalUpgradeLevel)
            .WithStatRollMultiplier(statRollMultiplier)
            .WithPrefix(prefix)
            .WithSuffix(suffix);
    }

    /// <summary>Selects the correct item ID based on archetype class, tier, and slot kind.</summary>
    private static uint SelectItemId(MobArchetype archetype, EquipmentSlotKind slotKind, uint tier, FactionDoctrine doctrine)
    {
        // Tier indices: 1 = T1, 2 = T2, 3 = T3, 4 and 5 share T4
        int tierIndex = Math.Clamp((int)tier - 1, 0, 3);

        // Bosses get a tier index of at least 2, so a tier 1 boss primary weapon becomes id 1001 +
        // 2 = 1003.
        if (archetype == MobArchetype.AirCruiserBoss)
        {
            // Boss drops high grade heroic/legendary gear
            tierIndex = Math.Max(2, tierIndex);
        }

        // Ids are a per-slot base plus tierIndex; CPU and countermeasure cap the index at 2, so a
        // tier 5 CPU is 6003, and any other slot kind falls back to 1001.
        return slotKind switch
        {
            EquipmentSlotKind.StandardPrimaryWeapon => (uint)(1001 + tierIndex),
            EquipmentSlotKind.AdvancedSecondaryWeapon => (uint)(2001 + tierIndex),
            EquipmentSlotKind.EngineThruster => (uint)(3001 + tierIndex),
            EquipmentSlotKind.ArmorPlating => (uint)(4001 + tierIndex),
            EquipmentSlotKind.RadarAvionics => (uint)(5001 + tierIndex),
            EquipmentSlotKind.CpuComputer => (uint)(6001 + Math.Min(2, tierIndex)),
            EquipmentSlotKind.AccessoryCountermeasure => (uint)(7001 + Math.Min(2, tierIndex)),
            _ => 1001,
        };
    }

    /// <summary>Computes a base item upgrade level from the tier and prng.</summary>
    private static int ComputeBaseUpgrade(uint tier, ref Xoroshiro128StarStar prng)
    {
        // Tier sets the upper bound of the base upgrade: 1→0, 2→2, 3→4, 4→7, 5→10.
        int maxUpgrade = tier switch
        {
            1 => 0,
            2 => 2,
            3 => 4,
            4 => 7,
            _ => 10,
        };

        // Tier 1 returns 0 without drawing from the prng; otherwise the modulo by maxUpgrade + 1
        // yields 0..maxUpgrade inclusive, e.g. 0..4 at tier 3.
        if (maxUpgrade <= 0)
        {
            return 0;
        }

        // Deterministic upgrade level up to maxUpgrade
        return (int)(prng.NextUInt64() % (ulong)(maxUpgrade + 1));
    }

    /// <summary>
    /// Maps elite kind to extra upgrade levels, 0 for None or any unlisted kind.
    /// </summary>
    private static int GetEliteUpgradeBonus(EliteModifierKind kind)
    {
        return kind switch
        {
            EliteModifierKind.ShinyGold => 2,
            EliteModifierKind.SpectralViolet => 3,
            EliteModifierKind.OverchargedCrimson => 4,
            _ => 0,
        };
    }

    /// <summary>
    /// A secondary weapon is added for the boss archetype, tier 3 and above, or any elite,
    /// including ground units.
    /// </summary>
    private static bool ShouldEquipSecondary(MobArchetype archetype, uint tier, in EliteSpawnModifier elite)
    {
        return archetype == MobArchetype.AirCruiserBoss || tier >= 3 || elite.Kind != EliteModifierKind.None;
    }

    /// <summary>
    /// Ground units never get a countermeasure; others need tier 2 or above, or any elite kind.
    /// </summary>
    private static bool ShouldEquipCountermeasure(MobArchetype archetype, uint tier, in EliteSpawnModifier elite)
    {
        return !archetype.IsGroundUnit() && (tier >= 2 || elite.Kind != EliteModifierKind.None);
    }
}
