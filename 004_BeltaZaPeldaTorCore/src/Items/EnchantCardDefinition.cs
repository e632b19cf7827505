namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Defines an enhancement card's static attributes and numerical impact mappings.
/// </summary>
/// <param name="CardId">Unique identification sequence (101-105 prefixes, 201-205 suffixes).</param>
/// <param name="Name">Designated official card label (Hyper, Reversion, Wild, etc.).</param>
/// <param name="Kind">Card placement category layout (Prefix or Suffix).</param>
/// <param name="Rarity">Classification rank scaling optimal numerical ranges.</param>
/// <param name="Modifiers">Pure equipment modifier values granted upon successful affixation.</param>
public readonly record struct EnchantCardDefinition(
    uint CardId,
    string Name,
    EnchantCardKind Kind,
    ItemRarity Rarity,
    EquipmentStats Modifiers);
