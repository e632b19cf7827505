using System;

namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Pure, immutable utility access catalog storing official enhancement card definitions.
/// </summary>
public static class EnchantCardCatalog
{
    /// <summary>
    /// Card order in this array is the order AllCards exposes. Lookup scans it front to back, so if
    /// two entries share a CardId, only the first is ever found. Prefix cards use IDs 101 to 105
    /// and suffix cards use 201 to 205. A new card should keep to its kind's range and an unused
    /// ID. Each entry lists the same six EquipmentStats fields, so a zero means the card leaves that
    /// stat alone. Values differ in scale between fields: BonusMaxShield is in the hundreds, the
    /// others in tens. Read each field the same way its consumer does instead of comparing values
    /// across fields. Some values are negative, such as the −10 BonusDefense on card 103, so a card
    /// can lower a stat as well as raise it. The array is readonly as a reference, but exposing it as a read-only span keeps
    /// callers from changing entries through AllCards.
    /// </summary>
    private static readonly EnchantCardDefinition[] Cards =
    {
        // --- PREFIX CARDS (101 - 105) ---
        new EnchantCardDefinition(
            CardId: 101,
            Name: "Hyper",
            Kind: EnchantCardKind.Prefix,
            Rarity: ItemRarity.Rare,
            Modifiers: new EquipmentStats(
                BonusDamage: 25f,
                BonusDefense: 0f,
                BonusMaxHull: 0f,
                BonusMaxShield: 0f,
                BonusEvasion: 0f,
                BonusAfterburnerSpeed: 0f))
        ,
        new EnchantCardDefinition(
            CardId: 102,
            Name: "Reversion",
            Kind: EnchantCardKind.Prefix,
            Rarity: ItemRarity.Rare,
            Modifiers: new EquipmentStats(
                BonusDamage: 20f,
                BonusDefense: 0f,
                BonusMaxHull: 0f,
                BonusMaxShield: 0f,
                BonusEvasion: 0f,
                BonusAfterburnerSpeed: 0f))
        ,
        new EnchantCardDefinition(
            CardId: 103,
            Name: "Wild",
            Kind: EnchantCardKind.Prefix,
            Rarity: ItemRarity.Advanced,
            Modifiers: new EquipmentStats(
                BonusDamage: 30f,
                BonusDefense: -10f,
                BonusMaxHull: 0f,
                BonusMaxShield: 0f,
                BonusEvasion: 0f,
                BonusAfterburnerSpeed: 0f))
        ,
        new EnchantCardDefinition(
            CardId: 104,
            Name: "Shielding",
            Kind: EnchantCardKind.Prefix,
            Rarity: ItemRarity.Advanced,
            Modifiers: new EquipmentStats(
                BonusDamage: 0f,
                BonusDefense: 15f,
                BonusMaxHull: 0f,
                BonusMaxShield: 150f,
                BonusEvasion: 0f,
                BonusAfterburnerSpeed: 0f))
        ,
        new EnchantCardDefinition(
            CardId: 105,
            Name: "Overclock",
            Kind: EnchantCardKind.Prefix,
            Rarity: ItemRarity.Heroic,
            Modifiers: new EquipmentStats(
                BonusDamage: 0f,
                BonusDefense: 0f,
                BonusMaxHull: 0f,
                BonusMaxShield: 0f,
                BonusEvasion: 0f,
                BonusAfterburnerSpeed: 45f))
        ,

        // --- SUFFIX CARDS (201 - 205) ---
        new EnchantCardDefinition(
            CardId: 201,
            Name: "Legend",
            Kind: EnchantCardKind.Suffix,
            Rarity: ItemRarity.Heroic,
            Modifiers: new EquipmentStats(
                BonusDamage: 15f,
                BonusDefense: 0f,
                BonusMaxHull: 0f,
                BonusMaxShield: 0f,
                BonusEvasion: 0f,
                BonusAfterburnerSpeed: 0f))
        ,
        new EnchantCardDefinition(
            CardId: 202,
            Name: "Marksman",
            Kind: EnchantCardKind.Suffix,
            Rarity: ItemRarity.Advanced,
            Modifiers: new EquipmentStats(
                BonusDamage: 0f,
                BonusDefense: 0f,
                BonusMaxHull: 0f,
                BonusMaxShield: 0f,
                BonusEvasion: 0f,
                BonusAfterburnerSpeed: 0f))
        ,
        new EnchantCardDefinition(
            CardId: 203,
            Name: "Quick",
            Kind: EnchantCardKind.Suffix,
            Rarity: ItemRarity.Standard,
            Modifiers: new EquipmentStats(
                BonusDamage: 0f,
                BonusDefense: 0f,
                BonusMaxHull: 0f,
                BonusMaxShield: 0f,
                BonusEvasion: 0f,
                BonusAfterburnerSpeed: 0f))
        ,
        new EnchantCardDefinition(
            CardId: 204,
            Name: "Sentinel",
            Kind: EnchantCardKind.Suffix,
            Rarity: ItemRarity.Rare,
            Modifiers: new EquipmentStats(
                BonusDamage: 0f,
                BonusDefense: 25f,
                BonusMaxHull: 0f,
                BonusMaxShield: 120f,
                BonusEvasion: 0f,
                BonusAfterburnerSpeed: 0f))
        ,
        new EnchantCardDefinition(
            CardId: 205,
            Name: "Velocity",
            Kind: EnchantCardKind.Suffix,
            Rarity: ItemRarity.Rare,
            Modifiers: new EquipmentStats(
                BonusDamage: 0f,
                BonusDefense: 0f,
                BonusMaxHull: 0f,
                BonusMaxShield: 0f,
                BonusEvasion: 0f,
                BonusAfterburnerSpeed: 35f))
    };

    /// <summary>
    /// Exposes all 10 base card definitions.
    /// </summary>
    public static ReadOnlySpan<EnchantCardDefinition> AllCards => Cards;

    /// <summary>
    /// Safely attempts to locate a specific enchant card definition by its numeric ID.
    /// </summary>
    public static bool TryGetCard(uint cardId, out EnchantCardDefinition card)
    {
        // This is a linear scan over a fixed ten-entry table, with no dictionary and no allocation
        // per lookup. Lookup cost grows with the table, so a much larger catalog would call for an
        // indexed map.
        for (var i = 0; i < Cards.Length; i++)
        {
            // Lookup matches on CardId alone. Kind and Name play no part, so 101 and 201 are told
            // apart only by their numbers.
            if (Cards[i].CardId == cardId)
            {
                // The entry is returned as a struct value. The returned card is a copy, and
                // changing it would not alter the catalog's entry.
                card = Cards[i];
                // Returns on the first match, which is why an ID must not appear twice in the
                // table.
                return true;
            }
        }

        // When no entry matches, the card is the zero default: ID 0, a null Name and default
        // Modifiers. Callers must check the return value before reading the card.
        card = default;
        // An ID of 0, or any value outside 101 to 105 and 201 to 205, reaches this line and
        // returns false.
        return false;
    }
}
