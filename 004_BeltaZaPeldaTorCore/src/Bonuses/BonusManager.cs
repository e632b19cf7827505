using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Npc;

namespace BeltaZa.PeldaTor.Core.Bonuses;

/// <summary>
/// Owns the live <see cref="Bonus"/> set: scripted bonuses (replaced wholesale, e.g. once at
/// startup) and runtime-granted/transient bonuses that carry their own
/// <see cref="Bonus.ExpiresAtTick"/> and are removed by <see cref="PruneExpired"/>.
/// 
/// <para>
/// <b>Two separate lists, scripted vs runtime:</b> the scripted set is only ever swapped as a
/// whole, while the runtime set grows one entry at a time and is the one that gets pruned.
/// </para>
/// 
/// <para>
/// <b>Match rule (multiplicative across the <i>union</i> of both lists):</b> for a given
/// <see cref="BonusKind"/> and (item, trader) pair, the combined multiplier is the product of every
/// non-expired, in-scope bonus of that kind across both lists — never "the single largest" or "the
/// scripted one wins".
/// </para>
/// </summary>
public sealed class BonusManager
{
    /// <summary>Shared, never-mutated empty list used as the initial scripted/runtime value, allocated once.</summary>
    private static readonly Bonus[] EmptyBonuses = [];

    /// <summary>Serializes the runtime-set writes; reads stay fully lock-free.</summary>
    private readonly System.Threading.Lock _writeLock = new();

    /// <summary>
    /// Scripted bonus set. Replaced wholesale via <see cref="ReplaceScriptedBonuses"/> rather than
    /// mutated in place; every read/write goes through
    /// <see cref="System.Threading.Volatile.Read{T}(ref T)"/> /
    /// <see cref="System.Threading.Volatile.Write{T}(ref T, T)"/> so readers on other threads see
    /// a consistent snapshot.
    /// </summary>
    private Bonus[] _scripted = EmptyBonuses;

    /// <summary>
    /// Transient bonus set. Copy-on-write like <see cref="_scripted"/>, with the same
    /// <c>Volatile.Read</c>/<c>Volatile.Write</c> access rule, so a reader mid-read keeps iterating
    /// its own captured snapshot rather than needing a lock on the read path; writes only happen via
    /// <see cref="AddRuntimeBonus"/>/<see cref="PruneExpired"/>, both of which swap a freshly-built
    /// array reference.
    /// </summary>
    private Bonus[] _runtime = EmptyBonuses;

    /// <summary>
    /// Replaces the entire scripted bonus set. Each call swaps the array reference wholesale, so a
    /// concurrent reader sees either the old set or the new set, never a partially-replaced one.
    /// </summary>
    /// <param name="bonuses">The new scripted bonuses. Copied defensively so the caller's array
    /// can't be mutated out from under subsequent reads.</param>
    public void ReplaceScriptedBonuses(Bonus[] bonuses)
    {
        // A null set throws here instead of being stored, so readers never see a null array.
        ArgumentNullException.ThrowIfNull(bonuses);

        // Defensive copy so the caller's array can't be mutated out from under subsequent
        // reads; reads capture the reference into a local and iterate that, so an in-flight
        // read keeps its own snapshot even across a concurrent swap.
        System.Threading.Volatile.Write(ref _scripted, (Bonus[])bonuses.Clone());
    }

    /// <summary>
    /// Appends one transient bonus. The copy-on-write rebuild of <see cref="_runtime"/> makes every
    /// write one small array while every read stays lock-free and allocation-free.
    /// </summary>
    public void AddRuntimeBonus(Bonus bonus)
    {
        // Without the lock, two concurrent adds could both copy the same array and one bonus would
        // be lost when the second write replaces the first.
        using (_writeLock.EnterScope())
        {
            Bonus[] current = _runtime;
            // A fresh array per add keeps any snapshot a reader already holds unchanged; cost is
            // one copy of the whole list per add.
            Bonus[] next = new Bonus[current.Length + 1];
            current.CopyTo(next, 0);
            next[^1] = bonus;
            System.Threading.Volatile.Write(ref _runtime, next);
        }
    }

    /// <summary>
    /// Removes every runtime bonus no longer active at <paramref name="currentTick"/>, using the
    /// same <see cref="Bonus.IsActiveAt"/> predicate as <see cref="GetMultiplier(BonusKind,uint,uint,ulong)"/>,
    /// so the expiry definition cannot drift between "what counts as active" and "when does it get pruned".
    /// </summary>
    public void PruneExpired(ulong currentTick)
    {
        // Taken for the same reason as in AddRuntimeBonus: a prune racing an add could otherwise
        // drop the newly added bonus.
        using (_writeLock.EnterScope())
        {
            Bonus[] current = _runtime;

            // First pass: count survivors so the common case (nothing expired yet) can return
            // without allocating a new array.
            int liveCount = 0;
            foreach (Bonus bonus in current)
            {
                if (bonus.IsActiveAt(currentTick)) liveCount++;
            }

            // Equal counts mean every bonus survived, so the existing array stays published; an
            // empty list also returns here.
            if (liveCount == current.Length) return; // Nothing expired — common case, zero allocation.

            // A zero-length array is valid when every bonus expired; readers then get a product of
            // 1.
            Bonus[] next = new Bonus[liveCount];
            int writeIndex = 0;
            foreach (Bonus bonus in current)
            {
                // The same predicate as the counting pass, so writeIndex ends exactly at liveCount
                // and never overruns.
                if (bonus.IsActiveAt(currentTick)) next[writeIndex++] = bonus;
            }

            System.Threading.Volatile.Write(ref _runtime, next);
        }
    }

    /// <summary>
    /// The combined multiplier for one <see cref="BonusKind"/> against one (item, trader) pair at
    /// <paramref name="currentTick"/> — product of every matching, non-expired bonus across both
    /// the scripted and runtime sets. Returns exactly <c>1.0f</c> when nothing matches.
    /// <para>Lock-free read: both lists are captured as local references (under
    /// <see cref="System.Threading.Volatile.Read{T}"/>) and iterated as immutable snapshots, so a
    /// read never sees a half-pruned view.</para>
    /// </summary>
    public float GetMultiplier(BonusKind kind, ItemId itemId, TraderId traderId, ulong currentTick)
        => GetMultiplier(kind, itemId.Value, traderId.Value, currentTick);

    /// <inheritdoc cref="GetMultiplier(BonusKind,ItemId,TraderId,ulong)"/>
    public float GetMultiplier(BonusKind kind, uint itemId, uint traderId, ulong currentTick)
    {
        // Capture each field's array into a local and iterate that snapshot. The volatile read pairs
        // with the volatile writes in ReplaceScriptedBonuses/AddRuntimeBonus/PruneExpired; array
        // contents are never torn because every write replaces the reference with a full new array.
        float scripted = Accumulate(System.Threading.Volatile.Read(in _scripted), kind, itemId, traderId, currentTick);
        // The two snapshots are read separately, so one call may combine an old scripted set with
        // a newer runtime set.
        float runtime = Accumulate(System.Threading.Volatile.Read(in _runtime), kind, itemId, traderId, currentTick);
        // Multiplying the two partial products equals the product over the union, e.g. scripted
        // 1.5 times runtime 0.8 gives 1.2.
        return scripted * runtime;
    }

    private static float Accumulate(Bonus[] bonuses, BonusKind kind, uint itemId, uint traderId, ulong currentTick)
    {
        // Starting at 1 makes an empty or fully non-matching list return exactly 1, leaving the
        // other list's product unchanged.
        float multiplier = 1f; // Multiplicative identity — see GetMultiplier's literal-1f "no bonus" guarantee.
        foreach (Bonus bonus in bonuses)
        {
            if (bonus.IsActiveAt(currentTick) && bonus.Matches(kind, itemId, traderId))
            {
                // Products can exceed the price clamp range or reach zero; callers clamp, not this
                // method.
                multiplier *= bonus.Multiplier;
            }
        }

        return multiplier;
    }
}
