/*
 * Holds an orbit camera's yaw and pitch in radians as an immutable value.
 */
namespace BeltaZa.PeldaTor.Core.OnFoot;

public readonly record struct OrbitCameraState(float YawRad, float PitchRad);
