using System;
using System.Numerics;
using System.Runtime.CompilerServices;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Control;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Client.Adapters;

/// <summary>
/// Sovereign adapter class converting unchecked hardware inputs and hardware cursors
/// into standardized, deterministic flight inputs using DualCursorComputer and FreeLookCamera.
/// </summary>
public sealed class DualCursorInputAdapter
{
    /// <summary>
    /// This field is not readonly because UpdateCursorConfig can replace it at runtime.
    /// </summary>
    private DualCursorConfig _cursorConfig;
    private readonly FreeLookConfig _freeLookConfig;

    private DualCursorSample _lastCursorSample;
    private FreeLookCameraState _freeLookState;
    private bool _isPitchInverted = false;
    private float _steeringSensitivity = 1.0f;

    public DualCursorInputAdapter(DualCursorConfig cursorConfig, FreeLookConfig freeLookConfig)
    {
        _cursorConfig = cursorConfig;
        _freeLookConfig = freeLookConfig;
        // Until the first cursor evaluation, aim and steering sit at zero.
        _lastCursorSample = new DualCursorSample(Vector2.Zero, Vector2.Zero, true);
        _freeLookState = FreeLookCameraState.Identity;
    }

    /// <summary>
    /// Gets the active cursor configuration.
    /// </summary>
    public DualCursorConfig CursorConfig => _cursorConfig;

    /// <summary>
    /// Gets the free look hardware parameters.
    /// </summary>
    public FreeLookConfig FreeLookConfig => _freeLookConfig;

    /// <summary>
    /// Gets the latest decomposed dual cursor setpoint sample.
    /// </summary>
    public DualCursorSample LastCursorSample => _lastCursorSample;

    /// <summary>
    /// Gets the current damped free look camera state.
    /// </summary>
    public FreeLookCameraState FreeLookState => _freeLookState;

    /// <summary>
    /// Gets or sets whether hardware pitch commands should be inverted before entering kinematics.
    /// </summary>
    public bool IsPitchInverted
    {
        get => _isPitchInverted;
        set => _isPitchInverted = value;
    }

    /// <summary>
    /// Gets or sets steering ring sensitivity (default: 1.0f).
    /// </summary>
    public float SteeringSensitivity
    {
        get => _steeringSensitivity;
        // The value is clamped to [0.1, 5]. For example, setting 10 stores 5, and setting 0 stores
        // 0.1, so steering can never be fully disabled.
        set => _steeringSensitivity = Math.Clamp(value, 0.1f, 5.0f);
    }

    /// <summary>
    /// Replaces the active dual cursor configuration (used during resolution changes/calibration).
    /// </summary>
    public void UpdateCursorConfig(in DualCursorConfig config)
    {
        _cursorConfig = config;
    }

    /// <summary>
    /// Evaluates hardware inputs and maps them into a deterministic, simulation-friendly FlightInput sample.
    /// </summary>
    /// <param name="tick">Simulation fixed tick number.</param>
    /// <param name="rawSample">Allocation-free raw hardware input sample.</param>
    /// <param name="fixedDeltaTimeSeconds">Fixed logic time step (1/60 sec).</param>
    /// <returns>Deterministic simulation-space flight input command.</returns>
    public FlightInput SampleFlightInput(
        uint tick,
        in RawHardwareFlightSample rawSample,
        float fixedDeltaTimeSeconds)
    {
        // 1. Evaluate hardware cursor setpoints if mouse-look is not actively held
        _freeLookState = FreeLookCameraRig.Advance(
            in _freeLookConfig,
            in _freeLookState,
            rawSample.MouseDeltaPixels,
            rawSample.IsFreeLookHeld,
            fixedDeltaTimeSeconds);

        // While free look is held, the previous cursor sample is reused. Aim and steering freeze
        // at their last values while the mouse turns the camera.
        if (!rawSample.IsFreeLookHeld)
        {
            // Only this result is cached. Free-look state advances every tick whether or not the
            // key is held.
            _lastCursorSample = DualCursorComputer.Evaluate(
                in _cursorConfig,
                rawSample.CursorPositionPixels,
                rawSample.ViewportSizePixels);
        }

        // 2. Compose keyboard buttons into clamped axes [-1.0f, 1.0f]
        float throttleCommand = ComposeDigitalAxis(rawSample.IsThrottleForwardHeld, rawSample.IsThrottleReverseHeld);
        // For every axis, holding both opposing keys cancels out to 0. Holding one gives exactly
        // +1 or -1.
        float pitchCommand = ComposeDigitalAxis(rawSample.IsPitchUpHeld, rawSample.IsPitchDownHeld);
        float yawCommand = ComposeDigitalAxis(rawSample.IsYawLeftHeld, rawSample.IsYawRightHeld);
        // Argument order makes roll-right positive, so the sign convention differs from the
        // left-first order used for yaw.
        float rollCommand = ComposeDigitalAxis(rawSample.IsRollRightHeld, rawSample.IsRollLeftHeld);

        // Apply user preferences to sensitivity and inversion
        var aimCursorNormalized = _lastCursorSample.AimCursorNormalized;
        // Sensitivity scales only the steering ring. The aim cursor is passed through unscaled.
        var steeringRingOffset = _lastCursorSample.SteeringRingOffset * _steeringSensitivity;

        // Inversion flips the cursor Y, the steering Y and the keyboard pitch together, so all
        // pitch sources stay consistent with each other.
        if (_isPitchInverted)
        {
            aimCursorNormalized.Y = -aimCursorNormalized.Y;
            steeringRingOffset.Y = -steeringRingOffset.Y;
            pitchCommand = -pitchCommand;
        }

        // 3. Construct primary simulation input sample
        return new FlightInput(
            Tick: tick,
            AimCursorNormalized: aimCursorNormalized,
            SteeringRingOffset: steeringRingOffset,
            ThrottleAxis: throttleCommand,
            PitchOverrideAxis: pitchCommand,
            YawOverrideAxis: yawCommand,
            RollOverrideAxis: rollCommand,
            IsAfterburnerActive: rawSample.IsAfterburnerHeld,
            IsAirBrakeActive: rawSample.IsAirBrakeHeld,
            IsPrimaryFireHeld: rawSample.IsPrimaryFireHeld,
            IsSecondaryFireHeld: rawSample.IsSecondaryFireHeld,
            IsFreeLookActive: rawSample.IsFreeLookHeld);
    }

    /// <summary>
    /// Holding both keys gives 1 - 1 = 0, and holding neither gives 0. The result is always -1, 0
    /// or 1.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static float ComposeDigitalAxis(bool positiveHeld, bool negativeHeld)
    {
        float value = 0.0f;
        if (positiveHeld) value += 1.0f;
        if (negativeHeld) value -= 1.0f;
        return value;
    }
}
