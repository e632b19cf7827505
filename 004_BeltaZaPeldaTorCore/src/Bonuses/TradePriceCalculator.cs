using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Npc;

namespace BeltaZa.PeldaTor.Core.Bonuses;

/// <summary>
/// Pure, stateless computation of "what does this trader charge / what do I get for selling to
/// them, given the current set of live bonuses?" — one seam so an unbonused base price and a
/// bonused one go through one consistent multiplication rule rather than each call site inlining
/// its own.
/// 
/// <para>
/// "Clamp the combined multiplier into a sane range", "round to whole credits" and "floor at 1
/// credit" are a small, fully deterministic piece of logic that lives in one place and can be
/// unit-tested independently of any caller.
/// </para>
/// </summary>
public static class TradePriceCalculator
{
    /// <summary>
    /// Hard floor/ceiling applied to the combined (product of all matching bonuses') multiplier
    /// before rounding — a defensive bound against data accidentally configuring a runaway
    /// multiplier (e.g. a typo'd 1000.0 on one bonus instead of 10.0), and against a negative/zero
    /// multiplier producing a nonsense negative or free price.
    /// </summary>
    public const float MinCombinedMultiplier = 0.25f;

    /// <summary>See <see cref="MinCombinedMultiplier"/>.</summary>
    public const float MaxCombinedMultiplier = 4f;

    /// <summary>
    /// The price an NPC trader charges a human player for <paramref name="itemId"/>/
    /// <paramref name="traderId"/>'s <paramref name="basePriceCredits"/>, after applying every
    /// live <see cref="BonusKind.BuyPrice"/> bonus at <paramref name="currentTick"/> — rounded to a
    /// whole credit and floored at 1 (a literal <c>1L</c>), so a basePriceCredits=0 item never
    /// becomes a free buy.
    /// </summary>
    public static long ComputeBuyPrice(
        long basePriceCredits,
        ItemId itemId,
        TraderId traderId,
        BonusManager bonuses,
        ulong currentTick)
        => Apply(basePriceCredits, BonusKind.BuyPrice, itemId.Value, traderId.Value, bonuses, currentTick);

    /// <inheritdoc cref="ComputeBuyPrice(long,ItemId,TraderId,BonusManager,ulong)"/>
    public static long ComputeBuyPrice(
        long basePriceCredits,
        uint itemId,
        uint traderId,
        BonusManager bonuses,
        ulong currentTick)
        => Apply(basePriceCredits, BonusKind.BuyPrice, itemId, traderId, bonuses, currentTick);

    /// <summary>
    /// The credits a human player is paid for selling <paramref name="itemId"/> to
    /// <paramref name="traderId"/>, after applying every live <see cref="BonusKind.SellPrice"/> bonus
    /// at <paramref name="currentTick"/> — same rounding/floor rule as
    /// <see cref="ComputeBuyPrice(long,ItemId,TraderId,BonusManager,ulong)"/>.
    /// </summary>
    public static long ComputeSellPrice(
        long basePriceCredits,
        ItemId itemId,
        TraderId traderId,
        BonusManager bonuses,
        ulong currentTick)
        => Apply(basePriceCredits, BonusKind.SellPrice, itemId.Value, traderId.Value, bonuses, currentTick);

    /// <inheritdoc cref="ComputeSellPrice(long,ItemId,TraderId,BonusManager,ulong)"/>
    public static long ComputeSellPrice(
        long basePriceCredits,
        uint itemId,
        uint traderId,
        BonusManager bonuses,
        ulong currentTick)
        => Apply(basePriceCredits, BonusKind.SellPrice, itemId, traderId, bonuses, currentTick);

    private static long Apply(
        long basePriceCredits,
        BonusKind kind,
        uint itemId,
        uint traderId,
        BonusManager bonuses,
        ulong currentTick)
    {
        // Validation runs before any lookup, so a negative base price throws even when no bonus
        // matches.
        ArgumentNullException.ThrowIfNull(bonuses);
        ArgumentOutOfRangeException.ThrowIfNegative(basePriceCredits);

        // The product of all matching live bonuses, exactly 1 when none match.
        float multiplier = bonuses.GetMultiplier(kind, itemId, traderId, currentTick);

        // Clamp first, then multiply-and-round once — see the constant doc.
        multiplier = Math.Clamp(multiplier, MinCombinedMultiplier, MaxCombinedMultiplier);

        // Widened to double so a large base price keeps whole-credit precision; e.g. 10 credits at
        // 1.25 gives 12.5, which rounds away from zero to 13.
        double real = Math.Round(basePriceCredits * (double)multiplier, MidpointRounding.AwayFromZero);

        // basePriceCredits is non-negative and the multiplier is clamped, so the result is a
        // non-negative double. A result of 2^63 or more does not fit a signed 64-bit integer, so it
        // saturates at long.MaxValue instead of being converted.
        return real >= 9.223372036854776E18
            ? long.MaxValue
            : Math.Max(1L, (long)real);
    }
}
