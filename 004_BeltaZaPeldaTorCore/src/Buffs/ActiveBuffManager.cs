namespace BeltaZa.PeldaTor.Core.Buffs;

/// <summary>
/// Zero-allocation buff lifecycle aggregator backed by a pre-allocated array.
/// </summary>
public sealed class ActiveBuffManager
{
    /// <summary>
    /// Capacity is fixed at construction, and adds beyond it are rejected rather than growing the
    /// array.
    /// </summary>
    public const int MaxConcurrentBuffs = 16;
    private readonly ActiveBuff[] _buffer = new ActiveBuff[MaxConcurrentBuffs];
    private int _count;

    public int ActiveCount => _count;

    /// <summary>
    /// The span is only valid until the next add, remove, tick or clear, because swap-removal
    /// reorders slots.
    /// </summary>
    public ReadOnlySpan<ActiveBuff> ActiveBuffs => _buffer.AsSpan(0, _count);

    /// <summary>
    /// Removes all expired timed buffs from the active collection.
    /// </summary>
    public void StepTick(uint currentTick)
    {
        // Iterating backwards lets swap-removal move the last element into slot i without skipping
        // it, since that element was already checked.
        for (int i = _count - 1; i >= 0; i--)
        {
            if (_buffer[i].IsExpired(currentTick))
            {
                _buffer[i] = _buffer[_count - 1];
                // The vacated tail slot is reset to default so stale data never sits past the
                // count.
                _buffer[_count - 1] = default;
                _count--;
            }
        }
    }

    /// <summary>
    /// Registers or refreshes a target buff status effect.
    /// </summary>
    public bool TryAddOrRefreshBuff(in ActiveBuff newBuff, int maxStacks = 1)
    {
        for (int i = 0; i < _count; i++)
        {
            ref ActiveBuff existing = ref _buffer[i];
            // A match needs both the same id and the same effect kind, so one id can occupy
            // separate slots for different kinds.
            if (existing.BuffId == newBuff.BuffId && existing.EffectKind == newBuff.EffectKind)
            {
                // Increment stack if stackable
                int newStackCount = maxStacks > 1 ? Math.Min(maxStacks, existing.StackCount + 1) : 1;
                // Refreshing never shortens a buff or weakens it: the later expiry and the larger
                // magnitude are kept.
                uint newExpiration = Math.Max(existing.ExpirationTick, newBuff.ExpirationTick);
                float newMagnitude = Math.Max(existing.Magnitude, newBuff.Magnitude);

                // The newest caster becomes the source, while the id and kind stay as stored.
                existing = new ActiveBuff(
                    existing.BuffId,
                    existing.EffectKind,
                    newMagnitude,
                    newExpiration,
                    newBuff.SourceEntityId,
                    newStackCount);
                return true;
            }
        }

        // A new buff is stored as given, including its own StackCount, so callers control the
        // initial stack.
        if (_count < _buffer.Length)
        {
            _buffer[_count++] = newBuff;
            return true;
        }

        return false; // Buffer full
    }

    /// <summary>
    /// Removes a specified buff by buff ID.
    /// </summary>
    public void RemoveBuff(uint buffId)
    {
        // Removes every slot with this id across all effect kinds; an unknown id does nothing.
        for (int i = _count - 1; i >= 0; i--)
        {
            if (_buffer[i].BuffId == buffId)
            {
                _buffer[i] = _buffer[_count - 1];
                _buffer[_count - 1] = default;
                _count--;
            }
        }
    }

    /// <summary>
    /// Computes the aggregated multiplier for a given effect kind.
    /// </summary>
    public float ComputeMultiplier(BuffEffectKind effectKind)
    {
        float aggregateMagnitude = 0f;
        for (int i = 0; i < _count; i++)
        {
            ref ActiveBuff buff = ref _buffer[i];
            if (buff.EffectKind == effectKind)
            {
                // Aggregate stacking increments
                aggregateMagnitude += (buff.Magnitude - 1.0f) * buff.StackCount;
            }
        }

        // The result is floored at 0.1 so stacked debuffs never reach zero or go negative. With no
        // matching buffs it returns 1.
        return Math.Max(0.1f, 1.0f + aggregateMagnitude);
    }

    /// <summary>
    /// Computes the sum of flat additive magnitudes for a given effect kind.
    /// </summary>
    public float ComputeFlatSum(BuffEffectKind effectKind)
    {
        float totalSum = 0f;
        for (int i = 0; i < _count; i++)
        {
            ref ActiveBuff buff = ref _buffer[i];
            if (buff.EffectKind == effectKind)
            {
                // The flat sum is magnitude times stacks. Example: 5 with 2 stacks gives 10. With
                // no matching buffs it returns 0.
                totalSum += buff.Magnitude * buff.StackCount;
            }
        }

        return totalSum;
    }

    /// <summary>
    /// Checks whether a specific effect kind buff is active.
    /// </summary>
    public bool HasEffect(BuffEffectKind effectKind)
    {
        for (int i = 0; i < _count; i++)
        {
            if (_buffer[i].EffectKind == effectKind)
            {
                return true;
            }
        }

        return false;
    }

    public void Clear()
    {
        // Only occupied slots are cleared, because slots past the count are already default.
        Array.Clear(_buffer, 0, _count);
        _count = 0;
    }
}
