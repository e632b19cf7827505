using System.Runtime.CompilerServices;

namespace BeltaZa.PeldaTor.Core.Radar;

/// <summary>
/// A finite state machine lock-on tracking data structure.
/// This struct represents the lock-on FSM.
/// </summary>
public readonly record struct RadarLockOnFsmState(
    RadarLockState CurrentState,
    uint LockedTargetEntityId,
    uint AccumulatedLockTicks,
    float CooldownRemaining)
{
    /// <summary>
    /// Evaluates lock-on completion percentage normalized to [0.0, 1.0] range.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public float GetLockProgress(in AdvancedRadarSpec spec)
    {
        // Returns absolute 1.0f if LOCKED, a fraction if LOCKING, or 0.0f in any other state.
        bool isLocked = CurrentState == RadarLockState.Locked;
        bool isLocking = CurrentState == RadarLockState.Locking;

        float safeRequiredTicks = (float)spec.RequiredLockTicks;
        // Protect against zero requirements with branchless select
        bool hasValidReq = spec.RequiredLockTicks > 0;
        // A divisor of 1 keeps the division finite when no ticks are required; the result is
        // discarded below in that case anyway.
        float denominator = hasValidReq ? safeRequiredTicks : 1.0f;

        // Example: 30 accumulated ticks against 120 required gives 0.25; ticks past the
        // requirement clamp to 1.0.
        float lockingProgress = System.Math.Clamp((float)AccumulatedLockTicks / denominator, 0.0f, 1.0f);
        // Progress is reported only while Locking; any other non-locked state, or a non-positive
        // tick requirement, yields 0.
        lockingProgress = hasValidReq && isLocking ? lockingProgress : 0.0f;

        // Locked overrides everything and reports full progress regardless of tick counts.
        return isLocked ? 1.0f : lockingProgress;
    }

    /// <summary>
    /// Indicates if the tracking lock has completed and is ready to fire guidance.
    /// </summary>
    public bool IsSolidLock => CurrentState == RadarLockState.Locked;

    /// <summary>
    /// A default empty initial lock-on tracking state.
    /// </summary>
    public static RadarLockOnFsmState Initial => new(RadarLockState.Idle, 0, 0, 0.0f);
}
