/*
 * Holds a fixed table of equipment recipes and the rules for crafting one out of an InventoryBag.
 * A caller looks a recipe up by id in FactoryCraftingCatalog, and FactoryCraftingResolver then
 * checks the pilot level and four fixed material counts, plus event tokens when a recipe names
 * them. If the checks pass, it removes those materials and adds the recipe's output item. TryCraft
 * leaves the inventory unchanged whenever it returns false.
 */
namespace BeltaZa.PeldaTor.Core.Crafting;

using System;
using Inventory;
using Items;

public static class FactoryCraftingCatalog
{
    /// <summary>
    /// Recipe ids run 1 to 5 and are separate from the output items' own ids. TryGetRecipe returns
    /// the first entry with a matching id, so a later entry reusing an id would never be found.
    /// </summary>
    private static readonly CraftingRecipe[] Recipes =
    [
        new(1, "SR-05 Viper Beam Cannon", new EquipmentItem(1101, "SR-05 Viper Beam Cannon", EquipmentSlotKind.StandardPrimaryWeapon, ItemRarity.Rare, 5, new EquipmentStats(32f, 18f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 140f), 0, null, null), 15, 6, 2, 0, 5),
        new(2, "VX-09 Heavy Missile Battery", new EquipmentItem(2101, "VX-09 Heavy Missile Battery", EquipmentSlotKind.AdvancedSecondaryWeapon, ItemRarity.Rare, 8, new EquipmentStats(65f, 25f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 290f), 0, null, null), 20, 10, 3, 1, 8),
        new(3, "Titan Ion Thruster Mk II", new EquipmentItem(3101, "Titan Ion Thruster Mk II", EquipmentSlotKind.EngineThruster, ItemRarity.Rare, 10, new EquipmentStats(0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 25f, 55f, 0f, 0f, 0f, 0f, 380f), 0, null, null), 25, 12, 4, 2, 10),
        new(4, "Dreadnought Plating Mk II", new EquipmentItem(4101, "Dreadnought Plating Mk II", EquipmentSlotKind.ArmorPlating, ItemRarity.Heroic, 12, new EquipmentStats(0f, 0f, 50f, 0f, 350f, 400f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 520f), 0, null, null), 35, 20, 6, 3, 12),
        new(5, "Candy Cane Rotary Autocannon (Winter Fest)", new EquipmentItem(8101, "Candy Cane Rotary Autocannon", EquipmentSlotKind.StandardPrimaryWeapon, ItemRarity.Heroic, 5, new EquipmentStats(45f, 22f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 0f, 130f), 0, null, null), 10, 5, 2, 1, 5, 100, 8001)
    ];

    /// <summary>
    /// Exposed as a ReadOnlySpan, so callers can read the table but cannot write entries through
    /// it.
    /// </summary>
    public static ReadOnlySpan<CraftingRecipe> AllRecipes => Recipes;

    /// <summary>
    /// Linear scan by reference over the table; an unknown id gives false and a default recipe.
    /// </summary>
    public static bool TryGetRecipe(uint recipeId, out CraftingRecipe recipe)
    {
        foreach (ref readonly CraftingRecipe entry in AllRecipes)
        {
            if (entry.RecipeId == recipeId)
            {
                recipe = entry;
                return true;
            }
        }
        recipe = default;
        return false;
    }
}

public static class FactoryCraftingResolver
{
    /// <summary>
    /// These material ids are shared with salvage, which adds the same ids back into the inventory.
    /// </summary>
    public const uint TitaniumOreItemId = 9001;
    public const uint HyperAlloyItemId = 9002;
    public const uint MicrochipItemId = 9003;
    public const uint EnergyCoreItemId = 9004;

    /// <summary>
    /// Read-only check that fails at the first shortfall: pilot level first, then each material in
    /// turn. Event tokens are counted only when both the required amount and the token id are
    /// non-zero, so a recipe that asks for tokens under id 0 skips that check.
    /// </summary>
    public static bool CanCraft(in CraftingRecipe recipe, InventoryBag inventory, int pilotLevel)
    {
        ArgumentNullException.ThrowIfNull(inventory);
        if (pilotLevel < recipe.RequiredPilotLevel) return false;
        if (inventory.CountItem(TitaniumOreItemId) < recipe.RequiredTitaniumOre) return false;
        if (inventory.CountItem(HyperAlloyItemId) < recipe.RequiredHyperAlloy) return false;
        if (inventory.CountItem(MicrochipItemId) < recipe.RequiredMicrochips) return false;
        if (inventory.CountItem(EnergyCoreItemId) < recipe.RequiredEnergyCores) return false;

        if (recipe.RequiredEventTokens > 0 && recipe.EventTokenItemId != 0u)
        {
            if (inventory.CountItem(recipe.EventTokenItemId) < recipe.RequiredEventTokens) return false;
        }

        return true;
    }

    public static bool TryCraft(in CraftingRecipe recipe, InventoryBag inventory, int pilotLevel, out EquipmentItem craftedItem)
    {
        craftedItem = default;
        // CanCraft throws on a null inventory before anything is touched, and when it passes,
        // every removal below has enough to take.
        if (!CanCraft(in recipe, inventory, pilotLevel)) return false;

        // The slots are copied first, so a craft whose output finds no room, even in the slots the
        // materials free, leaves the inventory as it was.
        InventorySlot[] before = inventory.Slots.ToArray();

        if (recipe.RequiredTitaniumOre > 0) inventory.TryRemoveItem(TitaniumOreItemId, recipe.RequiredTitaniumOre);
        if (recipe.RequiredHyperAlloy > 0) inventory.TryRemoveItem(HyperAlloyItemId, recipe.RequiredHyperAlloy);
        if (recipe.RequiredMicrochips > 0) inventory.TryRemoveItem(MicrochipItemId, recipe.RequiredMicrochips);
        if (recipe.RequiredEnergyCores > 0) inventory.TryRemoveItem(EnergyCoreItemId, recipe.RequiredEnergyCores);
        if (recipe.RequiredEventTokens > 0 && recipe.EventTokenItemId != 0u)
        {
            inventory.TryRemoveItem(recipe.EventTokenItemId, recipe.RequiredEventTokens);
        }

        craftedItem = recipe.OutputItem;
        // The output goes in as a single unit. If it does not fit, the snapshot undoes the
        // material removals and craftedItem is reset to default.
        if (inventory.TryAddItem(InventoryItemData.FromEquipment(craftedItem), 1, out _)) return true;
        inventory.RestoreSlots(before);
        craftedItem = default;
        return false;
    }
}
