using BeltaZa.PeldaTor.Core.Warfare.Balancing;

namespace BeltaZa.PeldaTor.Core.Events;

/// <summary>
/// The main Bus/Dispatcher interface exposed by the outer orchestrator, gateways, or clients.
/// Allows other modules to publish their internal events to the rest of the application.
/// </summary>
public interface ISimulationEventPublisher
{
    /// <summary>
    /// Each overload takes its event by readonly reference, so a large struct event is not copied
    /// into the call.
    /// </summary>
    void Publish(in DamageDealtEvent evt);
    void Publish(in EntityDestroyedEvent evt);
    void Publish(in WeaponFiredEvent evt);
    void Publish(in MissileLockedEvent evt);
    void Publish(in OverheatStateChangedEvent evt);
    void Publish(in CountermeasureDeployedEvent evt);
    /// <summary>
    /// Resets the per-tick event state; publishing after this call begins the next tick's batch.
    /// </summary>
    void ClearForTick();
}

/// <summary>
/// Interface representing the internal event queue of a specific simulation module.
/// Enforces separation of concerns by restricting consumers to read-only access.
/// </summary>
public interface ISimulationEventReader
{
    /// <summary>
    /// Raised when damage is dealt.
    /// </summary>
    event Action<DamageDealtEvent> OnDamageDealt;

    /// <summary>
    /// Raised when an entity is destroyed.
    /// </summary>
    event Action<EntityDestroyedEvent> OnEntityDestroyed;

    /// <summary>
    /// Raised when a weapon is fired.
    /// </summary>
    event Action<WeaponFiredEvent> OnWeaponFired;

    /// <summary>
    /// Raised when a missile achieves lock.
    /// </summary>
    event Action<MissileLockedEvent> OnMissileLocked;

    /// <summary>
    /// Raised when the overheat state changes.
    /// </summary>
    event Action<OverheatStateChangedEvent> OnOverheatChanged;

    /// <summary>
    /// Raised when a countermeasure is deployed.
    /// </summary>
    event Action<CountermeasureDeployedEvent> OnCountermeasureDeployed;

    /// <summary>
    /// Spans cannot be stored on the heap, so consumers must read these within the call that
    /// obtained them.
    /// </summary>
    ReadOnlySpan<DamageDealtEvent> DamageEvents { get; }
    ReadOnlySpan<EntityDestroyedEvent> DestroyedEvents { get; }
    ReadOnlySpan<WeaponFiredEvent> WeaponFiredEvents { get; }
    ReadOnlySpan<MissileLockedEvent> MissileLockedEvents { get; }
    ReadOnlySpan<OverheatStateChangedEvent> OverheatEvents { get; }
    ReadOnlySpan<CountermeasureDeployedEvent> CountermeasureEvents { get; }
}
