namespace BeltaZa.PeldaTor.Core.Bonuses;

/// <summary>
/// What economic quantity a bonus modifies — kept orthogonal to <see cref="BonusScope"/> (which
/// item/trader it targets) so adding a new kind means appending one enum value.
///
/// <para>
/// <b>Why an enum and not a string tag</b>: an unrecognized kind cannot be represented, and the
/// supported set is discoverable in code.
/// </para>
/// </summary>
public enum BonusKind
{
    /// <summary>Multiplies what an NPC trader charges for an item — &gt;1 raises the price, &lt;1 lowers it.</summary>
    BuyPrice,

    /// <summary>Multiplies what a player is paid when selling an item — &gt;1 raises the payout, &lt;1 lowers it.</summary>
    SellPrice,
}

/// <summary>
/// How broadly a <see cref="Bonus"/> applies — an orthogonal axis to <see cref="BonusKind"/>.
/// 
/// <para>
/// <b>Why a separate axis and not one combined enum</b> (e.g. <c>BuyPriceForItem</c>,
/// <c>SellPriceForTrader</c>, ...): "what kind" and "which target" combine independently instead
/// of growing one enum per combination.
/// </para>
/// </summary>
public enum BonusScope
{
    /// <summary>Applies to every item and trader.</summary>
    Global,

    /// <summary>Applies to exactly one item type, identified by <see cref="Bonus.TargetId"/> as an
    /// item id value.</summary>
    Item,

    /// <summary>Applies to exactly one trader, identified by <see cref="Bonus.TargetId"/> as a
    /// trader id value.</summary>
    Trader,
}
