/*
 * Models an equipment piece as an immutable record struct whose With methods return changed copies
 * and leave the original untouched. Effective stats are built by adding the base EquipmentStats,
 * an upgrade bonus from ItemUpgradeResolver and the modifiers of optional prefix and suffix cards.
 * The addition uses the field-by-field plus operator defined on EquipmentStats. DisplayName builds
 * its label from the same optional parts.
 */
using System;

namespace BeltaZa.PeldaTor.Core.Items;

public readonly record struct EquipmentItem(
    uint ItemId,
    string Name,
    EquipmentSlotKind SlotKind,
    ItemRarity Rarity,
    int RequiredLevel,
    EquipmentStats Stats,
    int UpgradeLevel = 0,
    EnchantCardDefinition? PrefixCard = null,
    EnchantCardDefinition? SuffixCard = null,
    int CurrentDurability = 100,
    int MaxDurability = 100,
    float StatRollMultiplier = 1.0f)
{
    /// <summary>
    /// Reads the base Stats only, so weight from the upgrade bonus or card modifiers does not show
    /// up here.
    /// </summary>
    public float WeightKg => Stats.WeightKg;

    /// <summary>
    /// The check is inclusive, so a level 10 pilot can equip an item that needs level 10.
    /// </summary>
    public bool CanEquip(int pilotLevel) => pilotLevel >= RequiredLevel;

    /// <summary>
    /// Broken once durability is spent; an item with no durability track never breaks.
    /// </summary>
    public bool IsBroken => MaxDurability > 0 && CurrentDurability <= 0;

    /// <summary>
    /// Durability is clamped to 0..MaxDurability, so 150 on a 100 item becomes 100.
    /// </summary>
    public EquipmentItem WithDurability(int durability) => this with { CurrentDurability = Math.Clamp(durability, 0, Math.Max(0, MaxDurability)) };

    /// <summary>
    /// Records the quality roll of a dropped item (see ItemStatRollGenerator).
    /// </summary>
    public EquipmentItem WithStatRollMultiplier(float multiplier) => this with { StatRollMultiplier = multiplier };

    /// <summary>
    /// Clamped to 0..15, so 20 becomes 15 and -3 becomes 0.
    /// </summary>
    public EquipmentItem WithUpgradeLevel(int level) => this with { UpgradeLevel = Math.Clamp(level, 0, 15) };

    public EquipmentItem WithPrefix(EnchantCardDefinition? prefix) => this with { PrefixCard = prefix };

    public EquipmentItem WithSuffix(EnchantCardDefinition? suffix) => this with { SuffixCard = suffix };

    public EquipmentStats ComputeEffectiveStats()
    {
        EquipmentStats stats = Stats;

        // A level of 0 skips the resolver entirely, so an item that was never upgraded keeps only
        // its base and card stats.
        if (UpgradeLevel > 0)
        {
            stats += ItemUpgradeResolver.ComputeUpgradeBonus(SlotKind, UpgradeLevel);
        }

        if (PrefixCard.HasValue)
            stats += PrefixCard.Value.Modifiers;

        if (SuffixCard.HasValue)
            stats += SuffixCard.Value.Modifiers;

        return stats;
    }

    public string DisplayName
    {
        get
        {
            string prefix = PrefixCard.HasValue ? $"[{PrefixCard.Value.Name}] " : string.Empty;
            string suffix = SuffixCard.HasValue ? $" [{SuffixCard.Value.Name}]" : string.Empty;
            string upgrade = UpgradeLevel > 0 ? $" +{UpgradeLevel}" : string.Empty;
            // For example, prefix "Keen", name "Laser", suffix "Swift" and level 3 give "[Keen]
            // Laser [Swift] +3". With no cards and level 0, the label is just Name.
            return $"{prefix}{Name}{suffix}{upgrade}";
        }
    }
}

public readonly record struct EquipmentStats(
    float BonusDamage = 0f,
    float BonusPierce = 0f,
    float BonusDefense = 0f,
    float BonusEvasion = 0f,
    float BonusMaxShield = 0f,
    float BonusMaxHull = 0f,
    float BonusMaxEnergy = 0f,
    float BonusEnergyRegen = 0f,
    float BonusCruiseSpeed = 0f,
    float BonusAfterburnerSpeed = 0f,
    float BonusBrakingDeceleration = 0f,
    float BonusTurnRate = 0f,
    float BonusRadarRange = 0f,
    float BonusLockOnConeAngleRad = 0f,
    float WeightKg = 0f)
{
    /// <summary>
    /// Every field defaults to 0, so Zero is the identity for the plus operator.
    /// </summary>
    public static EquipmentStats Zero => default;

    /// <summary>
    /// All fifteen fields are summed, WeightKg included, so card modifiers can change the weight in
    /// the effective stats.
    /// </summary>
    public static EquipmentStats operator +(EquipmentStats a, EquipmentStats b) => new EquipmentStats(
        a.BonusDamage + b.BonusDamage,
        a.BonusPierce + b.BonusPierce,
        a.BonusDefense + b.BonusDefense,
        a.BonusEvasion + b.BonusEvasion,
        a.BonusMaxShield + b.BonusMaxShield,
        a.BonusMaxHull + b.BonusMaxHull,
        a.BonusMaxEnergy + b.BonusMaxEnergy,
        a.BonusEnergyRegen + b.BonusEnergyRegen,
        a.BonusCruiseSpeed + b.BonusCruiseSpeed,
        a.BonusAfterburnerSpeed + b.BonusAfterburnerSpeed,
        a.BonusBrakingDeceleration + b.BonusBrakingDeceleration,
        a.BonusTurnRate + b.BonusTurnRate,
        a.BonusRadarRange + b.BonusRadarRange,
        a.BonusLockOnConeAngleRad + b.BonusLockOnConeAngleRad,
        a.WeightKg + b.WeightKg);

    /// <summary>
    /// Named method form of the plus operator.
    /// </summary>
    public static EquipmentStats Add(EquipmentStats a, EquipmentStats b) => a + b;
}
