namespace BeltaZa.PeldaTor.Core.Items;

/// <summary>
/// Position of an enchant card on an item name.
/// </summary>
public enum EnchantCardKind
{
    /// <summary>
    /// None is the default value, meaning no card.
    /// </summary>
    None,
    Prefix,
    Suffix
}

/// <summary>
/// Equipment slot on a frame.
/// </summary>
public enum EquipmentSlotKind
{
    /// <summary>
    /// The standard primary weapon slot is the default value.
    /// </summary>
    StandardPrimaryWeapon,
    AdvancedSecondaryWeapon,
    EngineThruster,
    ArmorPlating,
    RadarAvionics,
    CpuComputer,
    AccessoryCountermeasure
}

/// <summary>
/// Rarity tier of an item.
/// </summary>
public enum ItemRarity
{
    /// <summary>
    /// Tiers rise in declaration order, so numeric comparison orders rarity.
    /// </summary>
    Standard,
    Advanced,
    Rare,
    Heroic,
    Legendary
}

/// <summary>
/// Result of an item upgrade attempt.
/// </summary>
public enum UpgradeOutcomeKind
{
    /// <summary>
    /// None is the default value, meaning no attempt resolved.
    /// </summary>
    None,
    Success,
    FailureMaintained,
    FailureDegraded
}
