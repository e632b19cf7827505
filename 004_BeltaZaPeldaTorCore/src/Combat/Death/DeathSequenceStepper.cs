using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Combat.Death;

/// <summary>
/// A completely pure, allocation-free calculator evaluating elapsed ship death sequence state ticks.
/// </summary>
public static class DeathSequenceStepper
{
    /// <summary>
    /// Initiates a new catastrophic ship loss sequence matching the requested effect class kind.
    /// </summary>
    public static DeathSequenceState StartSequence(
        DeathEffectKind effectKind,
        Vector3 initialVelocity,
        Vector3? customTumbleAngularVelocity = null)
    {
        // Each total lifecycle exceeds its tumble duration, so detonation always fires before
        // completion for the listed kinds. Example: capital ships detonate at 1.0 s and complete
        // at 2.4 s.
        float totalLifecycle = effectKind switch
        {
            DeathEffectKind.GoldenNovaExplosion => 1.35f,
            DeathEffectKind.SpectralVioletImplosion => 1.20f,
            DeathEffectKind.CapitalMultiStageDetonation => 2.40f,
            DeathEffectKind.GroundTurretCraterCollapse => 1.50f,
            DeathEffectKind.PlayerFrameCriticalEjection => 1.80f,
            _ => 0.95f
        };

        float tumbleDuration = effectKind switch
        {
            DeathEffectKind.GoldenNovaExplosion => 0.55f,
            DeathEffectKind.SpectralVioletImplosion => 0.50f,
            DeathEffectKind.CapitalMultiStageDetonation => 1.00f,
            DeathEffectKind.GroundTurretCraterCollapse => 0.40f,
            DeathEffectKind.PlayerFrameCriticalEjection => 0.70f,
            _ => 0.45f
        };

        Vector3 angularTumble = customTumbleAngularVelocity ?? new Vector3(3.20f, 4.80f, 2.50f);

        // Ground turrets override any custom tumble and any initial velocity.
        if (effectKind == DeathEffectKind.GroundTurretCraterCollapse)
        {
            angularTumble = new Vector3(0.50f, 0.20f, 0.30f); // slow ground rubble sinking
            initialVelocity = Vector3.Zero; // turrets are stationary
        }

        return new DeathSequenceState(
            Phase: DeathSequencePhase.CatastrophicTumble,
            EffectKind: effectKind,
            ElapsedSeconds: 0.0f,
            TotalDurationSeconds: totalLifecycle,
            TumbleDurationSeconds: tumbleDuration,
            TumbleAngularVelocityRadPerSec: angularTumble,
            LinearDriftVelocity: initialVelocity,
            DidTriggerDetonation: false);
    }

    /// <summary>
    /// Steps the state timer forward by <paramref name="fixedDeltaTimeSeconds"/>.
    /// Returns the updated sequence state and signals detonation triggers.
    /// </summary>
    public static DeathSequenceState StepTick(
        in DeathSequenceState state,
        float fixedDeltaTimeSeconds,
        out bool shouldDetonateNow)
    {
        shouldDetonateNow = false;

        if (!state.IsActive)
        {
            return state;
        }

        // Detonation and completion are both tested on the same tick, so a large delta can fire
        // the detonation signal and finish the sequence at once.
        float elapsed = state.ElapsedSeconds + fixedDeltaTimeSeconds;
        bool detonated = state.DidTriggerDetonation;
        DeathSequencePhase phase = state.Phase;

        // Transition from tumble to detonation peak burst
        if (!detonated && elapsed >= state.TumbleDurationSeconds)
        {
            shouldDetonateNow = true;
            detonated = true;
            phase = DeathSequencePhase.Detonation;
        }

        // Check lifecycle completion
        if (elapsed >= state.TotalDurationSeconds)
        {
            phase = DeathSequencePhase.Completed;
        }

        // Decelerate residual linear drift smoothly
        Vector3 drift = state.LinearDriftVelocity * MathF.Max(0f, 1f - fixedDeltaTimeSeconds * 1.5f);

        return state with
        {
            Phase = phase,
            ElapsedSeconds = elapsed,
            LinearDriftVelocity = drift,
            DidTriggerDetonation = detonated
        };
    }
}
