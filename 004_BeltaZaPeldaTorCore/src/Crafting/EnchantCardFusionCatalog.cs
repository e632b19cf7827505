using System;

namespace BeltaZa.PeldaTor.Core.Crafting
{
    /// <summary>
    /// Canonical registry tracking all indexed card fusion recipes.
    /// Executes fully allocation-free lookups against contiguous memory chunks.
    /// </summary>
    public static class EnchantCardFusionCatalog
    {
        /// <summary>
        /// Recipe ids must stay unique because lookups return the first match; entries with equal
        /// base and material ids match whichever order the cards are given.
        /// </summary>
        private static readonly EnchantCardFusionRecipe[] Recipes =
        [
            new(1u, "Quick Suffix Synthesis",         203u, 203u, 9002u, 5, 0.70f, 202u),
            new(2u, "Impact Prefix Synthesis",        106u, 106u, 9002u, 5, 0.70f, 103u),
            new(3u, "Wild-Shielding Synthesis",       103u, 104u, 9003u, 5, 0.50f, 101u),
            new(4u, "Wild Duplication Synthesis",      103u, 103u, 9003u, 5, 0.50f, 101u),
            new(5u, "Shielding Duplication Synthesis", 104u, 104u, 9003u, 5, 0.50f, 102u),
            new(6u, "Marksman Duplication Synthesis",  202u, 202u, 9003u, 5, 0.50f, 204u),

            new(7u, "Hyper-Reversion Synthesis",       101u, 102u, 9004u, 8, 0.35f, 105u),
            new(8u, "Hyper Duplication Synthesis",     101u, 101u, 9004u, 8, 0.35f, 105u),

            new(9u, "Sentinel-Velocity Synthesis",     204u, 205u, 9005u, 2, 0.30f, 201u),
            new(10u,"Sentinel Duplication Synthesis",  204u, 204u, 9005u, 2, 0.30f, 201u)
        ];

        /// <summary>Yields read-only contiguous reference of loaded combination definitions.</summary>
        public static ReadOnlySpan<EnchantCardFusionRecipe> AllRecipes => Recipes;

        /// <summary>
        /// Scans index store lookup blocks mapping directly by assigned permutation sequence signature ID.
        /// </summary>
        /// <param name="recipeId">Target recipe integer signature.</param>
        /// <param name="recipe">Extracted definition object on success.</param>
        /// <returns>True if found, otherwise false.</returns>
        public static bool TryGetRecipe(uint recipeId, out EnchantCardFusionRecipe recipe)
        {
            // Linear scan over a small fixed table; no allocation.
            for (int i = 0; i < Recipes.Length; i++)
            {
                if (Recipes[i].RecipeId == recipeId)
                {
                    recipe = Recipes[i];
                    return true;
                }
            }
            // On a miss the out value is the default struct and must not be used.
            recipe = default;
            return false;
        }

        /// <summary>
        /// Resolves combination compliance between client parameters ensuring symmetrical direction checks.
        /// Supports sacrificing either input role slot card depending on client UI selection hints.
        /// </summary>
        /// <param name="baseCardId">Input target card element ID.</param>
        /// <param name="materialCardId">Input sacrificial catalyst element ID.</param>
        /// <param name="recipe">Matching recipe struct returned if compliant.</param>
        /// <returns>True if matching permutation lock exists; otherwise false.</returns>
        public static bool TryFindRecipe(uint baseCardId, uint materialCardId, out EnchantCardFusionRecipe recipe)
        {
            // The exact order is tried over all recipes first, so a recipe defined in the given
            // direction takes priority over a swapped match elsewhere in the table.
            for (int i = 0; i < Recipes.Length; i++)
            {
                // Standard Orientation Alignment
                if (Recipes[i].BaseCardId == baseCardId && Recipes[i].MaterialCardId == materialCardId)
                {
                    recipe = Recipes[i];
                    return true;
                }
            }

            // Swapped Orientation Alignment (If players chose to mount base and eat material fields)
            for (int i = 0; i < Recipes.Length; i++)
            {
                // Second pass accepts the cards in reversed roles; the returned recipe keeps its
                // own base and material ids, so callers should read roles from it rather than from
                // their inputs.
                if (Recipes[i].BaseCardId == materialCardId && Recipes[i].MaterialCardId == baseCardId)
                {
                    recipe = Recipes[i];
                    return true;
                }
            }

            recipe = default;
            return false;
        }
    }
}
