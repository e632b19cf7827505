namespace BeltaZa.PeldaTor.Core.Bonuses;

/// <summary>
/// Scope of a merchant price bonus modifier.
/// </summary>
public enum BonusScope
{
  /// <summary>
  /// Applies to all transactions across all regional hubs.
  /// </summary>
  Global,

  /// <summary>
  /// Applies to a specific item SKU, ID, or Tag.
  /// </summary>
  Item,

  /// <summary>
  /// Applies to transactions involving a specific merchant trader.
  /// </summary>
  Trader
}

/// <summary>
/// Kind of transactional bonus modifier.
/// </summary>
public enum BonusKind
{
  /// <summary>
  /// Multiplier on player purchase costs (e.g., 0.85 for 15% discount).
  /// </summary>
  BuyPrice,

  /// <summary>
  /// Multiplier on player selling proceeds/value (e.g., 1.10 for 10% premium).
  /// </summary>
  SellPrice
}
