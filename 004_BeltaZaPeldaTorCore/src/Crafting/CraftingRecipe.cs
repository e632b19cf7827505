using BeltaZa.PeldaTor.Core.Items;

namespace BeltaZa.PeldaTor.Core.Crafting;

/// <summary>
/// Represents blueprints, material requirements, and level requirements for smithing equipment.
/// </summary>
public readonly record struct CraftingRecipe(
    uint RecipeId,
    string Name,
    EquipmentItem OutputItem,
    int RequiredTitaniumOre,
    int RequiredHyperAlloy,
    int RequiredMicrochips,
    int RequiredEnergyCores,
    int RequiredPilotLevel,
    int RequiredEventTokens = 0,
    uint EventTokenItemId = 0,
    int RequiredSilicateCrystal = 0,
    int RequiredCobaltiteOre = 0,
    int RequiredHyperAlloyScrap = 0,
    int RequiredDarkMatterResidue = 0);
