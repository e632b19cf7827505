/*
 * Turns a lateral roll or yaw override into a barrel-roll trigger when the same direction is
 * pressed twice. A short first press, held no longer than the single-tap limit, primes that
 * direction. A new press in the same direction within the window after release fires, if the
 * cooldown has expired and energy covers the cost. EvaluateRoll must be called once per fixed
 * tick, because the hold time, the release timer and the cooldown all advance by the tick length
 * passed in.
 */
namespace BeltaZa.PeldaTor.Core.Frames.Strategies;

using System;
using System.Runtime.CompilerServices;
using BeltaZa.PeldaTor.Core.Kinematics;

/// <summary>Timestamp FSM detecting explicit tap-and-release gestures rather than hold-focused rolls.</summary>
public sealed class DoubleTapRollDetector
{
    public const float DefaultDoubleTapWindowSeconds = 0.35f;
    public const float DefaultMaxSingleTapHoldSeconds = 0.25f;
    /// <summary>
    /// An axis magnitude at or above this counts as a press; exactly 0.5 qualifies.
    /// </summary>
    private const float LateralTapActivationThreshold = 0.50f;

    private readonly float _rollCooldownSeconds;
    private readonly float _doubleTapWindowSeconds;
    private readonly float _maxSingleTapHoldSeconds;
    private readonly float _energyCost;

    private float _currentTapHoldSeconds;
    private float _secondsSinceRelease;
    private float _primedTapDirection;
    private float _lastActiveTapDirection;
    private bool _wasLateralHeldPreviousTick;
    private float _cooldownRemainingSeconds;

    public DoubleTapRollDetector(
        float rollCooldownSeconds,
        float doubleTapWindowSeconds = DefaultDoubleTapWindowSeconds,
        float maxSingleTapHoldSeconds = DefaultMaxSingleTapHoldSeconds,
        float energyCost = 22f)
    {
        // Only the cooldown is floored at zero; the window, hold limit and cost are stored as
        // given.
        _rollCooldownSeconds = MathF.Max(0f, rollCooldownSeconds);
        _doubleTapWindowSeconds = doubleTapWindowSeconds;
        _maxSingleTapHoldSeconds = maxSingleTapHoldSeconds;
        _energyCost = energyCost;
        Reset();
    }

    public float RollCooldownSeconds => _rollCooldownSeconds;
    public float CooldownRemainingSeconds => _cooldownRemainingSeconds;
    public bool IsOnCooldown => _cooldownRemainingSeconds > 0f;

    public void Reset()
    {
        _currentTapHoldSeconds = 0f;
        _secondsSinceRelease = 0f;
        _primedTapDirection = 0f;
        _lastActiveTapDirection = 0f;
        _wasLateralHeldPreviousTick = false;
        _cooldownRemainingSeconds = 0f;
    }

    public float EvaluateRoll(in FlightInput input, float currentEnergy, float fixedDeltaTimeSeconds)
    {
        // The cooldown counts down before the press is checked, so a double tap on the tick the
        // cooldown reaches zero can already fire.
        if (_cooldownRemainingSeconds > 0f)
        {
            _cooldownRemainingSeconds = MathF.Max(0f, _cooldownRemainingSeconds - fixedDeltaTimeSeconds);
        }

        float intentDirection = ResolveLateralIntent(in input);
        bool isLateralHeld = !intentDirection.Equals(0f);

        // Timeout primed window
        if (_primedTapDirection != 0f && !isLateralHeld)
        {
            // The release timer runs only while a direction is primed and nothing is held. With
            // the 0.35 s window and a 0.02 s tick, the prime expires on the 18th released tick
            // (0.36 s).
            _secondsSinceRelease += fixedDeltaTimeSeconds;
            if (_secondsSinceRelease > _doubleTapWindowSeconds)
            {
                _primedTapDirection = 0f;
                _secondsSinceRelease = 0f;
            }
        }

        if (!isLateralHeld)
        {
            if (_wasLateralHeldPreviousTick)
            {
                // Validate initial lateral tap was quick and held within limit
                if (_currentTapHoldSeconds <= _maxSingleTapHoldSeconds && _currentTapHoldSeconds > 0f)
                {
                    // A tap primes only if it lasted at least one tick and no longer than the hold
                    // limit. With a 0.02 s tick, a 12-tick press accumulates 0.24 s and primes; a
                    // 13-tick press reaches 0.26 s and does not.
                    _primedTapDirection = _lastActiveTapDirection;
                    _secondsSinceRelease = 0f;
                }
                else
                {
                    _primedTapDirection = 0f; // A sustained long hold does not prime a double tap
                }
            }

            _currentTapHoldSeconds = 0f;
            _wasLateralHeldPreviousTick = false;
            return 0f;
        }

        // Lateral intent asserted
        bool isNewPress = !_wasLateralHeldPreviousTick;
        _wasLateralHeldPreviousTick = true;
        // The direction is recorded on every held tick, so the direction primed on release is the
        // last one held, even if the input flipped mid-press.
        _lastActiveTapDirection = intentDirection;

        if (isNewPress)
        {
            _currentTapHoldSeconds = 0f;
            // Check double-tap match
            if (_primedTapDirection != 0f &&
                _secondsSinceRelease <= _doubleTapWindowSeconds &&
                MathF.Abs(intentDirection - _primedTapDirection) < 0.1f)
            {
                // A matching second press consumes the prime whether or not the roll fires, so a
                // press blocked by cooldown or low energy needs a fresh pair of taps.
                _primedTapDirection = 0f;
                _secondsSinceRelease = 0f;

                // Energy must be at least the cost, 22 by default. The detector only checks
                // energy; the caller subtracts it.
                if (_cooldownRemainingSeconds <= 0f && currentEnergy >= _energyCost)
                {
                    _cooldownRemainingSeconds = _rollCooldownSeconds;
                    return intentDirection;
                }
                return 0f;
            }

            // A new press that does not complete a pair clears any prime, including one in the
            // opposite direction; this press may itself prime on release.
            _primedTapDirection = 0f;
        }

        // Hold time counts the press tick itself, so a one-tick tap holds exactly one tick length.
        // A press that fires or is blocked returns before reaching this.
        _currentTapHoldSeconds += fixedDeltaTimeSeconds;
        return 0f;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static float ResolveLateralIntent(in FlightInput input)
    {
        // The roll override takes priority when both axes pass the threshold; any input below the
        // threshold on both axes yields no intent.
        if (MathF.Abs(input.RollOverrideAxis) >= LateralTapActivationThreshold)
        {
            return input.RollOverrideAxis >= 0f ? 1f : -1f;
        }

        if (MathF.Abs(input.YawOverrideAxis) >= LateralTapActivationThreshold)
        {
            // A negative yaw override maps to a positive roll direction.
            return input.YawOverrideAxis < 0f ? 1f : -1f;
        }

        return 0f;
    }
}
