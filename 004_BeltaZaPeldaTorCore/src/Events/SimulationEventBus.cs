namespace BeltaZa.PeldaTor.Core.Events;

/// <summary>
/// Underlying memory structure implementing zero-GC event dispatching for simulation ticks.
/// Fixed arrays store the events of each tick to avoid dynamic allocations in production.
/// </summary>
public sealed class SimulationEventBus : ISimulationEventPublisher, ISimulationEventReader
{
    /// <summary>
    /// Each event type gets its own buffer of this many slots per tick.
    /// </summary>
    private const int DefaultCapacity = 128;

    /// <summary>
    /// These arrays are reused across ticks, and their length fixes the per-tick limit.
    /// </summary>
    private readonly DamageDealtEvent[] _damageEvents;
    private readonly EntityDestroyedEvent[] _destroyedEvents;
    private readonly WeaponFiredEvent[] _weaponFiredEvents;
    private readonly MissileLockedEvent[] _missileLockedEvents;
    private readonly OverheatStateChangedEvent[] _overheatEvents;
    private readonly CountermeasureDeployedEvent[] _countermeasureEvents;

    /// <summary>
    /// Each count is the number of recorded events in the matching array and stays between 0 and
    /// the array length.
    /// </summary>
    private int _damageCount;
    private int _destroyedCount;
    private int _weaponFiredCount;
    private int _missileLockedCount;
    private int _overheatCount;
    private int _countermeasureCount;

    /// <summary>
    /// Fires when damage is successfully applied to an entity hitbox.
    /// </summary>
    public event Action<DamageDealtEvent>? OnDamageDealt;

    /// <summary>
    /// Fires when an entity hitbox is reduced to zero health and destroyed.
    /// </summary>
    public event Action<EntityDestroyedEvent>? OnEntityDestroyed;

    /// <summary>
    /// Fires when an entity fires a primary or secondary weapon.
    /// </summary>
    public event Action<WeaponFiredEvent>? OnWeaponFired;

    /// <summary>
    /// Fires when a missile successfully locks onto a target.
    /// </summary>
    public event Action<MissileLockedEvent>? OnMissileLocked;

    /// <summary>
    /// Fires when an entity reaches weapon overheat threshold or cools down.
    /// </summary>
    public event Action<OverheatStateChangedEvent>? OnOverheatChanged;

    /// <summary>
    /// Fires when an entity deploys countermeasures.
    /// </summary>
    public event Action<CountermeasureDeployedEvent>? OnCountermeasureDeployed;
    /// <summary>
    /// Initializes a new instance of the <see cref="SimulationEventBus"/> class.
    /// </summary>
    /// <param name="capacity">Fixed buffer capacity per event type.</param>
    public SimulationEventBus(int capacity = DefaultCapacity)
    {
        // Zero or a negative capacity throws here, so every buffer holds at least one event.
        ArgumentOutOfRangeException.ThrowIfLessThanOrEqual(capacity, 0);

        // All six buffers share one capacity and are allocated only here, so publishing never
        // allocates. With the default of 128, the 129th damage event in a tick is dispatched but
        // not recorded.
        _damageEvents = new DamageDealtEvent[capacity];
        _destroyedEvents = new EntityDestroyedEvent[capacity];
        _weaponFiredEvents = new WeaponFiredEvent[capacity];
        _missileLockedEvents = new MissileLockedEvent[capacity];
        _overheatEvents = new OverheatStateChangedEvent[capacity];
        _countermeasureEvents = new CountermeasureDeployedEvent[capacity];
    }

    /// <summary>
    /// Gets the damage events published during the last execution step.
    /// </summary>
    public ReadOnlySpan<DamageDealtEvent> DamageEvents => _damageEvents.AsSpan(0, _damageCount);

    /// <summary>
    /// Gets the entity destroyed events published during the last execution step.
    /// </summary>
    public ReadOnlySpan<EntityDestroyedEvent> DestroyedEvents => _destroyedEvents.AsSpan(0, _destroyedCount);

    /// <summary>
    /// Gets the weapon fired events published during the last execution step.
    /// </summary>
    public ReadOnlySpan<WeaponFiredEvent> WeaponFiredEvents => _weaponFiredEvents.AsSpan(0, _weaponFiredCount);

    /// <summary>
    /// Gets the missile locked events published during the last execution step.
    /// </summary>
    public ReadOnlySpan<MissileLockedEvent> MissileLockedEvents => _missileLockedEvents.AsSpan(0, _missileLockedCount);

    /// <summary>
    /// Gets the overheat state changed events published during the last execution step.
    /// </summary>
    public ReadOnlySpan<OverheatStateChangedEvent> OverheatEvents => _overheatEvents.AsSpan(0, _overheatCount);

    /// <summary>
    /// Gets the countermeasure events published during the last execution step.
    /// </summary>
    public ReadOnlySpan<CountermeasureDeployedEvent> CountermeasureEvents => _countermeasureEvents.AsSpan(0, _countermeasureCount);

    /// <summary>
    /// Publishes a damage dealt event to the fixed buffer and dispatches it to subscribers.
    /// </summary>
    /// <param name="evt">The event payload.</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public void Publish(in DamageDealtEvent evt)
    {
        // When the buffer is full the event is dropped from the buffer without any error, and the
        // count stays at the array length, so the span never goes past the end.
        if (_damageCount < _damageEvents.Length)
        {
            // The post-increment stores the event at the old count and then grows the visible span
            // by one.
            _damageEvents[_damageCount++] = evt;
        }

        // Dispatch happens even when the buffer is full, so listeners see every event while
        // DamageEvents keeps only the first capacity of them in the tick.
        OnDamageDealt?.Invoke(evt);
    }

    /// <summary>
    /// Publishes an entity destroyed event to the fixed buffer and dispatches it to subscribers.
    /// </summary>
    /// <param name="evt">The event payload.</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public void Publish(in EntityDestroyedEvent evt)
    {
        // Same rule as damage: a full buffer drops the record, but subscribers are still invoked.
        if (_destroyedCount < _destroyedEvents.Length)
        {
            _destroyedEvents[_destroyedCount++] = evt;
        }

        // A handler that throws stops this call after the record is stored, so the buffer and the
        // listeners can differ.
        OnEntityDestroyed?.Invoke(evt);
    }

    /// <summary>
    /// Publishes a weapon fired event to the fixed buffer and dispatches it to subscribers.
    /// </summary>
    /// <param name="evt">The event payload.</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public void Publish(in WeaponFiredEvent evt)
    {
        // A full weapon fired buffer stops recording, and dispatch continues.
        if (_weaponFiredCount < _weaponFiredEvents.Length)
        {
            _weaponFiredEvents[_weaponFiredCount++] = evt;
        }

        OnWeaponFired?.Invoke(evt);
    }

    /// <summary>
    /// Publishes a missile locked event to the fixed buffer and dispatches it to subscribers.
    /// </summary>
    /// <param name="evt">The event payload.</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public void Publish(in MissileLockedEvent evt)
    {
        // A full missile lock buffer stops recording, and dispatch continues.
        if (_missileLockedCount < _missileLockedEvents.Length)
        {
            _missileLockedEvents[_missileLockedCount++] = evt;
        }

        OnMissileLocked?.Invoke(evt);
    }

    /// <summary>
    /// Publishes an overheat state changed event to the fixed buffer and dispatches it to subscribers.
    /// </summary>
    /// <param name="evt">The event payload.</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public void Publish(in OverheatStateChangedEvent evt)
    {
        // A full overheat buffer stops recording, and dispatch continues.
        if (_overheatCount < _overheatEvents.Length)
        {
            _overheatEvents[_overheatCount++] = evt;
        }

        OnOverheatChanged?.Invoke(evt);
    }

    /// <summary>
    /// Publishes a countermeasure deployed event to the fixed buffer and dispatches it to subscribers.
    /// </summary>
    /// <param name="evt">The event payload.</param>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public void Publish(in CountermeasureDeployedEvent evt)
    {
        // A full countermeasure buffer stops recording, and dispatch continues.
        if (_countermeasureCount < _countermeasureEvents.Length)
        {
            _countermeasureEvents[_countermeasureCount++] = evt;
        }

        OnCountermeasureDeployed?.Invoke(evt);
    }

    /// <summary>
    /// Clears all recorded events but preserves listeners. Call at the start of each tick.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public void ClearForTick()
    {
        // Only the counts are reset; old structs stay in the arrays and are overwritten by later
        // publishes. The spans expose just the first count entries, so stale data is never read
        // through them.
        _damageCount = 0;
        _destroyedCount = 0;
        _weaponFiredCount = 0;
        _missileLockedCount = 0;
        _overheatCount = 0;
        _countermeasureCount = 0;
    }
}
