using System;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Crafting;
using BeltaZa.PeldaTor.Core.Inventory;

namespace BeltaZa.PeldaTor.Core.PvE.Loot;

/// <summary>
/// Procedural drop calculator converting elite combat outcomes into free-floating 
/// loot container vectors based on mob tiers and spawn modifiers.
/// </summary>
public static class MobLootDropper
{
    /// <summary>
    /// Each template is built once and shared by every container this class returns, so all drops
    /// of one kind reference the same item data.
    /// </summary>
    private static readonly InventoryItemData TitaniumOre = InventoryItemData.CreateMineral(FactoryCraftingResolver.TitaniumOreItemId, "Titanium Ore", 0.2f, 999);
    private static readonly InventoryItemData HyperAlloyScrap = InventoryItemData.CreateMineral(FactoryCraftingResolver.HyperAlloyItemId, "Hyper-Alloy Scrap", 0.3f, 999);
    private static readonly InventoryItemData AdvancedMicrochip = InventoryItemData.CreateMineral(FactoryCraftingResolver.MicrochipItemId, "Advanced Microchip", 0.1f, 999);
    private static readonly InventoryItemData PlasmaCore = InventoryItemData.CreateMineral(FactoryCraftingResolver.EnergyCoreItemId, "Plasma Energy Core", 0.8f, 999);

    /// <summary>Calculates an active deterministic floating container for a defeated mob.</summary>
    public static FloatingCargoContainer CreateDrop(
        uint containerId, 
        System.Numerics.Vector3 dropPosition, 
        MobArchetype archetype, 
        in EliteSpawnModifier eliteModifier, 
        uint recipientEntityId, 
        ref Xoroshiro128StarStar prng)
    {
        InventoryItemData selectedItem;
        int baseQuantity;

        if (eliteModifier.Kind == EliteModifierKind.ShinyGold)
        {
            // Shiny Gold mobs drop extremely valuable plasma or microchips
            selectedItem = prng.NextSingle() < 0.5f ? PlasmaCore : AdvancedMicrochip;
            // The cast truncates toward zero, so a multiplier of 1.6 gives 6 items and anything
            // under 0.25 gives 0, which the final Math.Max then lifts to 1.
            baseQuantity = (int)(4.0f * eliteModifier.DropRateMultiplier);
        }
        else if (eliteModifier.Kind == EliteModifierKind.Lethal || eliteModifier.Kind == EliteModifierKind.Chaos)
        {
            // Lethal / Chaos mobs have higher quality microchip/alloy drops
            selectedItem = prng.NextSingle() < 0.5f ? AdvancedMicrochip : HyperAlloyScrap;
            // Same truncation as the Shiny Gold branch: a multiplier of 1.5 gives 4 items.
            baseQuantity = (int)(3.0f * eliteModifier.DropRateMultiplier);
        }
        else
        {
            // Standard tier selection mapping
            if (archetype == MobArchetype.AirCruiserBoss)
            {
                selectedItem = PlasmaCore;
                baseQuantity = 5;
            }
            else
            {
                selectedItem = prng.NextSingle() < 0.5f ? TitaniumOre : HyperAlloyScrap;
                // The remainder is 0 to 2, so ordinary mobs drop 2 to 4 items.
                baseQuantity = 2 + (int)(prng.NextUInt32() % 3);
            }
        }

        // Compute initial launch vector (floats upward and expands outward)
        System.Numerics.Vector3 launchVelocity = new System.Numerics.Vector3(
            (prng.NextSingle() - 0.5f) * 8.0f,
            prng.NextSingle() * 6.0f + 2.0f,
            (prng.NextSingle() - 0.5f) * 8.0f);

        // The number and order of PRNG draws differs per branch, so adding or reordering a draw
        // shifts every later value taken from the same generator state.
        return new FloatingCargoContainer(
            containerId,
            dropPosition,
            launchVelocity,
            selectedItem,
            Math.Max(1, baseQuantity),
            LifetimeSeconds: 45.0f, // 45 second timeout before despawning/decaying
            IsCollected: false,
            recipientEntityId,
            eliteModifier.Kind);
    }
}
