/*
 * Runs the pilot's workbench actions (upgrading, enchanting, salvaging and crafting) against the
 * inventory, loadout and progression held by one PilotRpgCoordinator. Upgrades and enchants read
 * the mounted item from the loadout and write the changed copy back through UpdateMountedItem.
 * Salvage and crafting change only the inventory, and both restore a slot snapshot when their
 * output finds no room. The only state kept here is a run of upgrade failures, which feeds into
 * the next upgrade roll.
 */
namespace BeltaZa.PeldaTor.Core.Crafting;

using System;
using Inventory;
using Items;
using Progression;

public sealed class PilotWorkbenchCoordinator
{
    private readonly PilotRpgCoordinator _rpg;
    /// <summary>
    /// One counter covers every slot: it resets on a Success outcome, rises by one on any other
    /// outcome, and is passed to AttemptUpgrade on the next try.
    /// </summary>
    private int _consecutiveUpgradeFailures;

    public PilotWorkbenchCoordinator(PilotRpgCoordinator rpg)
    {
        _rpg = rpg ?? throw new ArgumentNullException(nameof(rpg));
    }

    public int ConsecutiveUpgradeFailures => _consecutiveUpgradeFailures;

    /// <summary>
    /// Returns false with nothing changed for an empty slot, an item already at level 15, or too
    /// few materials. Once materials are spent it returns true whatever the roll gives, and result
    /// carries the outcome and the new level.
    /// </summary>
    public bool TryUpgradeMountedEquipment(
        EquipmentSlotKind slotKind,
        float rollChance0To1,
        bool hasProtectionCard,
        out UpgradeAttemptResult result)
    {
        result = default;
        EquipmentItem? mounted = _rpg.Loadout.GetSlot(slotKind);
        if (mounted is not { } activeItem || activeItem.UpgradeLevel >= 15)
        {
            return false;
        }

        // The cost is looked up from the current level, so each step may ask for different items
        // and amounts.
        ItemUpgradeResolver.GetUpgradeCost(activeItem.UpgradeLevel, out uint costId, out int costQty, out uint prereqId, out int prereqQty);

        // Verify and consume crafting cost + catalyst ingredients
        if (_rpg.Inventory.CountItem(costId) < costQty) return false;
        if (prereqQty > 0 && _rpg.Inventory.CountItem(prereqId) < prereqQty) return false;

        // Both counts are checked before either removal, so a shortfall consumes nothing.
        _rpg.Inventory.TryRemoveItem(costId, costQty);
        if (prereqQty > 0) _rpg.Inventory.TryRemoveItem(prereqId, prereqQty);

        result = ItemUpgradeResolver.AttemptUpgrade(activeItem.UpgradeLevel, rollChance0To1, hasProtectionCard, _consecutiveUpgradeFailures);
        if (result.Outcome == UpgradeOutcomeKind.Success)
        {
            _consecutiveUpgradeFailures = 0;
        }
        else
        {
            _consecutiveUpgradeFailures++;
        }

        // The resulting level is written back on every outcome, not only on success.
        EquipmentItem modified = activeItem.WithUpgradeLevel(result.ResultingUpgradeLevel);
        _rpg.UpdateMountedItem(modified);
        return true;
    }

    public bool TryEnchantMountedEquipment(EquipmentSlotKind slotKind, in EnchantCardDefinition card, out EquipmentItem updatedItem)
    {
        updatedItem = default;
        EquipmentItem? mounted = _rpg.Loadout.GetSlot(slotKind);
        if (mounted is null)
        {
            return false;
        }

        // No cost or check applies here. A card kind other than Prefix or Suffix leaves the item
        // as it was, yet the call still writes it back and returns true.
        EquipmentItem modified = card.Kind switch
        {
            EnchantCardKind.Prefix => mounted.Value.WithPrefix(card),
            EnchantCardKind.Suffix => mounted.Value.WithSuffix(card),
            _ => mounted.Value
        };
        updatedItem = modified;
        _rpg.UpdateMountedItem(modified);
        return true;
    }

    public bool TrySalvageInventorySlot(int slotIndex, out SalvageYield yield)
    {
        yield = SalvageYield.Zero;
        // The index is checked against capacity, so an out-of-range index returns false rather
        // than reaching GetSlot.
        if (slotIndex < 0 || slotIndex >= _rpg.Inventory.Capacity)
        {
            return false;
        }

        InventorySlot slot = _rpg.Inventory.GetSlot(slotIndex);
        if (slot.IsEmpty || slot.Item.EquipmentData is not { } equipment)
        {
            return false;
        }

        // The slots are copied first, so a yield that finds no room puts the salvaged item back.
        InventorySlot[] before = _rpg.Inventory.Slots.ToArray();
        // Removes the unit from this slot, so another copy of the same id stays in its own slot.
        if (!_rpg.Inventory.TryDeductFromSlot(slotIndex, 1))
        {
            return false;
        }

        yield = ItemSalvageResolver.ComputeSalvageYield(in equipment);
        // Because of &=, every material is still tried after a failed add. A single failure rolls
        // back both the partial adds and the removed item, and the yield is reported as zero.
        bool placed = true;
        if (yield.TitaniumOre > 0)
        {
            placed &= _rpg.Inventory.TryAddItem(InventoryItemData.CreateMineral(FactoryCraftingResolver.TitaniumOreItemId, "Refined Titanium Ore", 0.5f, 999), yield.TitaniumOre, out _);
        }

        if (yield.HyperAlloyScrap > 0)
        {
            placed &= _rpg.Inventory.TryAddItem(InventoryItemData.CreateMineral(FactoryCraftingResolver.HyperAlloyItemId, "Hyper-Alloy Scrap", 0.8f, 999), yield.HyperAlloyScrap, out _);
        }

        if (yield.AdvancedMicrochips > 0)
        {
            placed &= _rpg.Inventory.TryAddItem(InventoryItemData.CreateMineral(FactoryCraftingResolver.MicrochipItemId, "Advanced Microchip", 0.2f, 999), yield.AdvancedMicrochips, out _);
        }

        if (yield.PlasmaEnergyCores > 0)
        {
            placed &= _rpg.Inventory.TryAddItem(InventoryItemData.CreateMineral(FactoryCraftingResolver.EnergyCoreItemId, "Plasma Energy Core", 1.5f, 999), yield.PlasmaEnergyCores, out _);
        }

        if (!placed)
        {
            _rpg.Inventory.RestoreSlots(before);
            yield = SalvageYield.Zero;
        }

        return placed;
    }

    public bool TryCraftRecipe(uint recipeId, out EquipmentItem craftedItem)
    {
        craftedItem = default;
        if (!FactoryCraftingCatalog.TryGetRecipe(recipeId, out CraftingRecipe recipe))
        {
            return false;
        }

        // The pilot level is read from the coordinator's progression at the moment of the call.
        return FactoryCraftingResolver.TryCraft(in recipe, _rpg.Inventory, _rpg.Progression.Level, out craftedItem);
    }
}
