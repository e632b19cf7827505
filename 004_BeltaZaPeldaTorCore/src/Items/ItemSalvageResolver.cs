namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// A pure, stateless mathematics utility class handling automated post-match extraction yield calculations.
/// </summary>
public static class ItemSalvageResolver
{
    /// <summary>
    /// Evaluates post-session world recovery metrics based on the physical rarity currently embedded inside the destroyed wreckage.
    /// </summary>
    public static SalvageYield ComputeSalvageYield(in EquipmentItem item)
    {
        // Any rarity not listed, including the lowest tier, falls to the defaults here and in the
        // tables below.
        var baseOre = item.Rarity switch
        {
            ItemRarity.Advanced => 12,
            ItemRarity.Rare => 22,
            ItemRarity.Heroic => 35,
            ItemRarity.Legendary => 50,
            _ => 6
        };

        var baseScrap = item.Rarity switch
        {
            ItemRarity.Advanced => 3,
            ItemRarity.Rare => 8,
            ItemRarity.Heroic => 16,
            ItemRarity.Legendary => 25,
            _ => 1
        };

        // Chips start at Rare and cores at Heroic; lower rarities yield none.
        var baseChip = item.Rarity switch
        {
            ItemRarity.Rare => 1,
            ItemRarity.Heroic => 3,
            ItemRarity.Legendary => 6,
            _ => 0
        };

        var baseCores = item.Rarity switch
        {
            ItemRarity.Heroic => 1,
            ItemRarity.Legendary => 3,
            _ => 0
        };

        // Only ore and scrap grow with upgrade level; for example a Rare item at level 5 yields 22
        // + 10 = 32 ore and 8 + 5 = 13 scrap.
        var upgradeBonusOre = item.UpgradeLevel * 2;
        var upgradeBonusScrap = item.UpgradeLevel * 1;

        return new SalvageYield(
            baseOre + upgradeBonusOre,
            baseScrap + upgradeBonusScrap,
            baseChip,
            baseCores
        );
    }
}
