using System;
using System.Runtime.CompilerServices;
using BeltaZa.PeldaTor.Core.Audio;

namespace BeltaZa.PeldaTor.Core.Audio;

/// <summary>
/// Stateful arousal emotional smoothing framework calculating global combat dynamic vectors.
/// Enforces high-speed tactical intensity attacks mixed with weighted, slow decays.
/// </summary>
public sealed class CombatIntensityCalculator
{
    // ── Tuning Coefficients ──────────────────────────────────────────────────
    public const float AttackSpeedPerSec = 1.8f;  // Reaches full peak in ~550ms
    /// <summary>
    /// With 0.2 per second, falling from full intensity to zero takes 5 seconds once the hold has
    /// run out.
    /// </summary>
    public const float DecaySpeedPerSec = 0.2f;  // Takes ~5 seconds to decay down
    /// <summary>
    /// The hold is re-armed on every tick where the raw target is at or above the current
    /// intensity, so sustained pressure keeps it full.
    /// </summary>
    public const float HoldDurationSeconds = 3.0f;  // 3-second peak hold lock
    public const float MinReeseCutoffHz = 120.0f;
    public const float MaxReeseCutoffHz = 3500.0f;

    // ── Internal Cross-Frame Properties ──────────────────────────────────────
    private float _currentIntensity = 0.0f;
    /// <summary>
    /// The hold only ticks down while the target is below the current intensity, and decay starts
    /// only after it reaches zero.
    /// </summary>
    private float _holdTimer = 0.0f;

    /// <summary>
    /// Exposes the raw instantaneous smoothed intensity metric (0.0–1.0).
    /// </summary>
    public float CurrentIntensity => _currentIntensity;

    /// <summary>
    /// Exposes the remaining seconds locked under the 3.0s peak hold window.
    /// </summary>
    public float RemainingHoldSeconds => _holdTimer;

    /// <summary>
    /// Advances the cross-frame smoothing integrator by variable delta time.
    /// Evaluates tactical inputs and resolves the music layer mix state.
    /// </summary>
    public CombatIntensityState StepTick(
        float dt,
        int hostileTargetCount,
        ThreatAlertKind activeThreat,
        float shieldPercent,
        float hullPercent,
        bool isBossActive)
    {
        // 1. Calculate combat raw target factor (0.0 to 1.0)
        float rawTarget = CalculateRawTarget(hostileTargetCount, activeThreat, shieldPercent, hullPercent, isBossActive);

        // 2. Perform asymmetric slewing filter smoothing loop integrator
        if (rawTarget >= _currentIntensity)
        {
            // FAST ATTACK SLEW: Sudden threat (e.g. MissileInbound) boosts intensity fast
            _currentIntensity = MathF.Min(rawTarget, _currentIntensity + (AttackSpeedPerSec * dt));
            // The hold re-arms even when the target merely equals the current level, so steady
            // combat never starts a decay.
            _holdTimer = HoldDurationSeconds; // Latch the hold window lock
        }
        else
        {
            // SLOW WEIGHTED DECAY: Prevents sudden stop on break lock / dropout frames
            if (_holdTimer > 0f)
            {
                // Hold locked — keep peak intensity, tick down hold timer
                _holdTimer = MathF.Max(0.0f, _holdTimer - dt);
            }
            else
            {
                // Hold expired — slowly decay down to raw target floor
                _currentIntensity = MathF.Max(rawTarget, _currentIntensity - (DecaySpeedPerSec * dt));
            }
        }

        // 3. Crisis flag (shield at or below 5%, or hull below 30%)
        bool inCrisis = shieldPercent <= 0.05f || hullPercent < 0.30f;

        // 4. Resolve categorical state token and return unified struct snapshot
        return EvaluateState(_currentIntensity, inCrisis);
    }

    /// <summary>
    /// Forces the internal intensity value directly to a target level, resetting the hold timer.
    /// Useful for explicit test sweeps or combat-start turbo engine flares.
    /// </summary>
    public void ForceIntensity(float intensity, float holdDuration = HoldDurationSeconds)
    {
        // The value is clamped to the 0 to 1 range that StepTick and EvaluateState work within.
        _currentIntensity = Math.Clamp(intensity, 0.0f, 1.0f);
        // A negative duration is taken as zero, which lets decay begin on the next falling tick.
        _holdTimer = Math.Max(0.0f, holdDuration);
    }

    /// <summary>
    /// Completely resets the smoother state back to zero.
    /// </summary>
    public void Reset()
    {
        _currentIntensity = 0.0f;
        _holdTimer = 0.0f;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static float CalculateRawTarget(
        int hostileTargetCount,
        ThreatAlertKind activeThreat,
        float shieldPercent,
        float hullPercent,
        bool isBossActive)
    {
        float target = 0.0f;

        // Base intensity scaling from number of hostiles (max 0.45 total contribution)
        if (hostileTargetCount > 0)
        {
            // Each hostile adds 0.15, so three or more give the 0.45 cap. Zero or negative counts
            // add nothing.
            target += Math.Clamp(hostileTargetCount * 0.15f, 0f, 0.45f);
        }

        // Active threat alert boosting
        target += activeThreat switch
        {
            ThreatAlertKind.MissileInbound => 0.50f,
            ThreatAlertKind.MissileLockAcquired => 0.35f,
            ThreatAlertKind.ShieldDepleted => 0.30f,
            ThreatAlertKind.RadarPainted => 0.15f,
            _ => 0.0f
        };

        // Crisis factors (shields near zero or hull < 30%)
        if (shieldPercent <= 0.05f)
        {
            // At 5 percent shield or less, this adds 0.25. The same threshold sets the crisis flag
            // in StepTick.
            target += 0.25f;
        }

        if (hullPercent < 0.30f)
        {
            // This reuses the decay constant, so the hull bonus is 0.2. Changing DecaySpeedPerSec
            // also changes this bonus.
            target += DecaySpeedPerSec;
        }

        // Boss factor
        if (isBossActive)
        {
            // A boss plus three hostiles gives 0.85. Sums above 1 are clamped below.
            target += 0.40f;
        }

        // Several factors can stack past 1, for example 0.45 + 0.5 + 0.25 + 0.2 + 0.4 = 1.8, which
        // clamps to 1.
        return Math.Clamp(target, 0.0f, 1.0f);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static CombatIntensityState EvaluateState(float intensity, bool inCrisis)
    {
        // 1. Resolve discrete 4-layer mixer categorization threshold
        CombatMusicPhase phase = intensity switch
        {
            >= 0.90f => CombatMusicPhase.CrisisOverdrive,
            >= 0.65f => CombatMusicPhase.DogfightClimax,
            >= 0.25f => CombatMusicPhase.SkirmishRolling,
            _ => CombatMusicPhase.PatrolLiquid
        };

        // 2. Calculate track layer mixing mathematical envelopes

        // Darbuka/Taiko groove: Starts building at 0.2 threshold, hits max punch at 0.5
        float darbukaGroove = Math.Clamp((intensity - DecaySpeedPerSec) / 0.30f, 0f, 1f);

        // Crisis pipa pizzicato: Ignites at 0.65 intensity threshold
        float crisisPipaEntryBoost = Math.Clamp((intensity - 0.65f) / 0.25f, 0f, 1f);

        // Resolve offline render-time mixdown scalar map
        // Interpolates heavily distorted 1.0 to punchy tactical 4.0 based on intensity
        float dynamicDriveGain = 1.0f + (intensity * 3.0f);

        // Resolve Exponential Reese cutoff sweep limit (Hz)
        // Interpolates top bound using exponential multiplier mapping 120Hz up to 3500Hz
        float logCutoffMin = MathF.Log2(MinReeseCutoffHz);
        // Interpolating in log2 space makes equal intensity steps multiply the cutoff by a fixed
        // ratio. At 0.5, the cutoff is sqrt(120 × 3500), about 648 Hz.
        float logCutoffMax = MathF.Log2(MaxReeseCutoffHz);
        float reeseCutoff = MathF.Pow(2.0f, logCutoffMin + (intensity * (logCutoffMax - logCutoffMin)));

        // Target wet-utility artificial space reverb wetness mix ratio (0.0 dry to 0.85 heavy reverb tail)
        float wetUtilityWetnessRatio = Math.Clamp((intensity - 0.50f) * 1.70f, 0f, 0.85f);

        return new CombatIntensityState(
            NormalizedIntensity: intensity,
            Phase: phase,
            BaseStemGain: 1.0f, // Fully sustained looping drone layer
            SkirmishStemGain: darbukaGroove,
            ClimaxStemGain: crisisPipaEntryBoost,
            BreakbeatChopDensity: dynamicDriveGain,
            ReeseCutoffHz: reeseCutoff,
            DistortionDrive: wetUtilityWetnessRatio,
            IsInCrisis: inCrisis
        );
    }
}
