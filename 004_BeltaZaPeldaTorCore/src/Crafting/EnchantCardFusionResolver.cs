using System;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;

namespace BeltaZa.PeldaTor.Core.Crafting;

/// <summary>
/// A randomized synthesis recipe over a pair of base Enchanting Cards.
/// Distinct from <see cref="CraftingRecipe"/>, which operates on raw
/// mineral wallets rather than enchant card inventory items.
/// </summary>
/// <param name="RecipeId">Unique server-assigned recipe identifier.</param>
/// <param name="Name">Display name shown in the UI.</param>
/// <param name="BaseCardId">Primary card.</param>
/// <param name="MaterialCardId">Secondary/sacrificed card (same or different primary).</param>
/// <param name="CatalystItemId">Catalyst item ID; 0 = none required.</param>
/// <param name="CatalystQuantity">How many catalyst items must be consumed.</param>
/// <param name="SuccessChance">Probability of successful synthesis (0.0–1.0).</param>
/// <param name="ResultCardId">Card ID produced on success.</param>
public readonly record struct EnchantCardFusionRecipe(
    uint RecipeId,
    string Name,
    uint BaseCardId,
    uint MaterialCardId,
    uint CatalystItemId,
    int CatalystQuantity,
    float SuccessChance,
    uint ResultCardId);

/// <summary>
/// Fusion resolution layer for card synthesis recipes.
/// Kept separate from <see cref="CraftingResolver"/>.
/// </summary>
public static class EnchantCardFusionResolver
{
    /// <summary>
    /// Returns <see langword="true"/> when the player holds all required materials:
    /// the base card, the material card (two copies if both IDs are the same),
    /// and any required catalyst item.
    /// </summary>
    public static bool CanFuse(in EnchantCardFusionRecipe recipe, InventoryBag inventory)
    {
        // Only the inventory is null-checked; the recipe is a value type passed by reference and
        // cannot be null.
        ArgumentNullException.ThrowIfNull(inventory);

        // When both cards share an ID, two copies are needed.
        if (recipe.BaseCardId == recipe.MaterialCardId)
        {
            // Base and material share one stack here, so both copies are counted against the same
            // item.
            if (inventory.CountItem(recipe.BaseCardId) < 2)
                return false;
        }
        else
        {
            if (inventory.CountItem(recipe.BaseCardId)     < 1 ||
                inventory.CountItem(recipe.MaterialCardId) < 1)
                return false;
        }

        // A catalyst is required only when both the quantity is positive and the ID is non-zero;
        // either one alone disables it.
        if (recipe.CatalystQuantity > 0 && recipe.CatalystItemId != 0)
        {
            if (inventory.CountItem(recipe.CatalystItemId) < recipe.CatalystQuantity)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Attempts to synthesize a new card from two input cards by rolling against
    /// <see cref="EnchantCardFusionRecipe.SuccessChance"/>.
    /// The catalyst and the material card are always consumed.
    /// On success, the base card is replaced by 
    /// <see cref="EnchantCardFusionRecipe.ResultCardId"/>;
    /// on failure, the base card is kept.
    /// </summary>
    public static bool TryFuse(
        in EnchantCardFusionRecipe recipe,
        InventoryBag inventory,
        float rollChance0To1,
        out EnchantCardDefinition resultCard)
    {
        resultCard = default;
        // Nothing is removed unless every input is present, so a failed check leaves the inventory
        // untouched.
        if (!CanFuse(in recipe, inventory))
            return false;

        // Consume catalyst and material card before the roll
        if (recipe.CatalystQuantity > 0 && recipe.CatalystItemId != 0)
        {
            inventory.TryRemoveItem(recipe.CatalystItemId, recipe.CatalystQuantity);
        }

        // The material card is taken whether or not the roll succeeds, so a failed fusion still
        // costs it.
        inventory.TryRemoveItem(recipe.MaterialCardId, 1);

        // Uses <=, so a roll equal to SuccessChance succeeds; with a chance of 1.0 and rolls in
        // [0, 1], every roll succeeds.
        bool success = rollChance0To1 <= recipe.SuccessChance;
        if (!success)
            return false; 

        // The base card is removed only on success; on failure the method returns with the base
        // card still held. The slots are copied first, so a result that finds no room puts the
        // base card back.
        InventorySlot[] beforeBaseCard = inventory.Slots.ToArray();
        inventory.TryRemoveItem(recipe.BaseCardId, 1);

        // If the result card is not in the catalog, the base card and inputs are already gone and
        // nothing is added.
        if (!EnchantCardCatalog.TryGetCard(recipe.ResultCardId, out resultCard))
            return false;

        // Add the resulting card to the inventory.
        var resultCardItem = InventoryItemData.CreateConsumable(
            resultCard.CardId,
            $"{resultCard.Name} Card",
            0.1f, 99);
        // The added item is built here as a consumable with weight 0.1 and stack size 99, rather
        // than taken from an item catalog.
        if (!inventory.TryAddItem(resultCardItem, 1, out _))
        {
            // The result could not be stored, so the base card is put back as on a failed roll.
            inventory.RestoreSlots(beforeBaseCard);
            resultCard = default;
            return false;
        }
        return true;
    }
}
