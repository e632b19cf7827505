/*
 * Holds an immutable snapshot of camera effect values (field of view, intensities, offsets,
 * previous velocity, elapsed time) and builds a neutral starting one.
 */
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Camera;

public readonly record struct FlightCameraEffectsState(
    float CurrentFovDegrees,
    float SpeedLinesIntensity,
    float HighGRumbleIntensity,
    float NearMissShudderEnergy,
    Vector3 PositionOffset,
    Quaternion RotationOffset,
    Vector3 NearMissDirection,
    Vector3 PreviousVelocity,
    float ElapsedSeconds)
{
    /// <summary>
    /// Zeroes every intensity, offset and velocity and sets the identity rotation; the default 75
    /// degrees equals the preset base field of view.
    /// </summary>
    public static FlightCameraEffectsState CreateInitial(float baseFovDegrees = 75.0f)
    {
        return new FlightCameraEffectsState(
            CurrentFovDegrees: baseFovDegrees,
            SpeedLinesIntensity: 0.0f,
            HighGRumbleIntensity: 0.0f,
            NearMissShudderEnergy: 0.0f,
            PositionOffset: Vector3.Zero,
            RotationOffset: Quaternion.Identity,
            NearMissDirection: Vector3.Zero,
            PreviousVelocity: Vector3.Zero,
            ElapsedSeconds: 0.0f);
    }
}
