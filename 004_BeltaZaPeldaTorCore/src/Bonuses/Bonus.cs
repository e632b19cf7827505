using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Npc;

namespace BeltaZa.PeldaTor.Core.Bonuses;

/// <summary>
/// An active modifier of one <see cref="BonusKind"/> value.
/// 
/// <para>
/// <b>Why a <c>record struct</c>:</b> a <c>readonly record struct</c> is a <em>value</em> with
/// structural equality and <c>with</c> expressions, so two stacks of the same bonus compare as
/// equal and a transient "with a different multiplier" variant is one expression. It is
/// <c>readonly</c> too: it never mutates after construction.
/// </para>
/// 
/// <para>
/// <b>Why a tick-expiry field here:</b> transient bonuses (<see cref="ExpiresAtTick"/> in the
/// future) and permanent ones (stored as <c>0</c> meaning "no expiry") share one type, and every
/// consumer of bonuses gets the same answer to "is this bonus live right now?" via the single
/// <see cref="IsActiveAt"/> predicate, so the rule cannot drift between callers.
/// </para>
/// 
/// <para>
/// <b>Why <c>Multiplier</c> + <c>Scope</c> per bonus</b>: one multiplicative value type serves all
/// three scopes (<see cref="BonusScope"/>); the stacking rule lives entirely in
/// <see cref="BonusManager"/>.
/// </para>
/// </summary>
public readonly record struct Bonus(
    BonusKind Kind,
    BonusScope Scope,
    uint TargetId,
    float Multiplier,
    ulong ExpiresAtTick = 0)
{
    /// <summary>
    /// <c>true</c> if this bonus is still live at <paramref name="currentTick"/>:
    /// either permanent (<c>ExpiresAtTick == 0</c>) or strictly before its expiry tick (an
    /// <i>exclusive</i> end — a bonus that "expires at tick 200" is no longer active at 200).
    /// </summary>
    public bool IsActiveAt(ulong currentTick) => ExpiresAtTick == 0 || currentTick < ExpiresAtTick;

    /// <summary>
    /// <c>true</c> if this bonus is of the matching <paramref name="kind"/> and applies to
    /// (<paramref name="itemId"/>/<paramref name="traderId"/>) given this bonus's
    /// <see cref="Scope"/>: every <see cref="BonusScope.Global"/> bonus always matches; an
    /// <see cref="BonusScope.Item"/> bonus matches only its exact item; a
    /// <see cref="BonusScope.Trader"/> bonus only its exact trader.
    /// </summary>
    public bool Matches(BonusKind kind, ItemId itemId, TraderId traderId)
        => Matches(kind, itemId.Value, traderId.Value);

    /// <inheritdoc cref="Matches(BonusKind,ItemId,TraderId)"/>
    public bool Matches(BonusKind kind, uint itemId, uint traderId)
    {
        // A bonus of another kind never contributes, whatever its scope, so a trader-scoped
        // SellPrice bonus leaves buy prices alone.
        if (Kind != kind) return false;
        // An undefined scope value matches nothing rather than acting as global; TargetId is
        // compared against the item or trader id only as the scope selects.
        return Scope switch
        {
            BonusScope.Global => true,
            BonusScope.Item => TargetId == itemId,
            BonusScope.Trader => TargetId == traderId,
            _ => false,
        };
    }
}
