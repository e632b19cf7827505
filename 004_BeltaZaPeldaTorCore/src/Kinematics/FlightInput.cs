using System.Numerics;
using BeltaZa.Framework.Math;

namespace BeltaZa.PeldaTor.Core.Kinematics;

/// <summary>
/// Represents a complete, atomic input frame for a flight session, decoupled from hardware specifics.
/// </summary>
/// <param name="Tick">The global simulation tick this input belongs to for conflict resolution.</param>
/// <param name="AimCursorNormalized">2D decoupled aiming cursor offset, clamped to the unit circle when sanitized.</param>
/// <param name="SteeringRingOffset">Normalized directional bias offsets for lateral steering.</param>
/// <param name="ThrottleAxis">Main engine thrust: -1.0 (Full Brake) to 1.0 (Full Throttle).</param>
/// <param name="PitchOverrideAxis">Axial pitch override layered over automatic flight models.</param>
/// <param name="YawOverrideAxis">Axial yaw override layered over automatic flight models.</param>
/// <param name="RollOverrideAxis">Axial roll override layered over automatic flight models.</param>
/// <param name="IsAfterburnerActive">Steady state flag requesting inefficient high-intensity thrust.</param>
/// <param name="IsAirBrakeActive">Steady state physical drag braking override.</param>
/// <param name="IsPrimaryFireHeld">State flag indicating if the primary button is held down.</param>
/// <param name="IsSecondaryFireHeld">State flag indicating if the secondary missile button is held down.</param>
/// <param name="IsFreeLookActive">Toggles axis isolation so camera pans independent of ship orientation.</param>
/// <param name="SubTickFireOffsetQuantized">Quantized sub-tick fraction (see SubTickFraction) at which fire was pressed.</param>
/// <param name="SubTickManeuverOffsetQuantized">Quantized sub-tick fraction at which the maneuver input changed.</param>
/// <param name="RenderedSubTickAlphaQuantized">Quantized interpolation alpha of the frame the pilot saw when sampling.</param>
public readonly record struct FlightInput(
    uint Tick,
    Vector2 AimCursorNormalized,
    Vector2 SteeringRingOffset,
    float ThrottleAxis,
    float PitchOverrideAxis,
    float YawOverrideAxis,
    float RollOverrideAxis,
    bool IsAfterburnerActive,
    bool IsAirBrakeActive,
    bool IsPrimaryFireHeld,
    bool IsSecondaryFireHeld,
    bool IsFreeLookActive,
    byte SubTickFireOffsetQuantized = 0,
    byte SubTickManeuverOffsetQuantized = 0,
    byte RenderedSubTickAlphaQuantized = 0)
{
    /// <summary>
    /// Creates a blank neutral input state.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public static FlightInput Neutral(uint tick = 0) => new(
        Tick: tick,
        AimCursorNormalized: Vector2.Zero,
        SteeringRingOffset: Vector2.Zero,
        ThrottleAxis: 0f,
        PitchOverrideAxis: 0f,
        YawOverrideAxis: 0f,
        RollOverrideAxis: 0f,
        IsAfterburnerActive: false,
        IsAirBrakeActive: false,
        IsPrimaryFireHeld: false,
        IsSecondaryFireHeld: false,
        IsFreeLookActive: false);

    /// <summary>
    /// Enforces mathematical bounds on axes using deterministic math utility constraints.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public FlightInput Sanitize()
    {
        // Only the analog axes are clamped here. Tick and all flags pass through unchanged. Each
        // call builds a new value, so the caller must keep the returned copy, because the original
        // stays unsanitized. The two 2D vectors and the four scalar axes go through separate
        // clamps and are not checked against each other.
        return new FlightInput(
            Tick: Tick,
            AimCursorNormalized: DeterministicMath.ClampUnitCircle(AimCursorNormalized),
            SteeringRingOffset: DeterministicMath.ClampUnitCircle(SteeringRingOffset),
            ThrottleAxis: DeterministicMath.ClampSymmetricUnit(ThrottleAxis),
            PitchOverrideAxis: DeterministicMath.ClampSymmetricUnit(PitchOverrideAxis),
            YawOverrideAxis: DeterministicMath.ClampSymmetricUnit(YawOverrideAxis),
            RollOverrideAxis: DeterministicMath.ClampSymmetricUnit(RollOverrideAxis),
            IsAfterburnerActive: IsAfterburnerActive,
            IsAirBrakeActive: IsAirBrakeActive,
            IsPrimaryFireHeld: IsPrimaryFireHeld,
            IsSecondaryFireHeld: IsSecondaryFireHeld,
            IsFreeLookActive: IsFreeLookActive,
            SubTickFireOffsetQuantized: SubTickFireOffsetQuantized,
            SubTickManeuverOffsetQuantized: SubTickManeuverOffsetQuantized,
            RenderedSubTickAlphaQuantized: RenderedSubTickAlphaQuantized);
    }

    /// <summary>
    /// Returns a copy of this input with adjusted throttle value.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
    public FlightInput WithThrottle(float throttleAxis, bool afterburner = false, bool airBrake = false)
    {
        // Afterburner and air brake are always overwritten, never kept. Calling this with only a
        // throttle value clears both flags back to false. The throttle goes through the same
        // symmetric clamp that Sanitize applies, while the steering and aim axes are copied as
        // they are.
        return this with
        {
            ThrottleAxis = DeterministicMath.ClampSymmetricUnit(throttleAxis),
            IsAfterburnerActive = afterburner,
            IsAirBrakeActive = airBrake
        };
    }
}
