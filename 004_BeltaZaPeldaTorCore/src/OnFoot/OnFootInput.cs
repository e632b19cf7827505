/*
 * Carries a move vector, camera yaw in radians and action flags that default to false.
 */
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.OnFoot;

public readonly record struct OnFootInput(
    Vector2 Move,
    float CameraYawRad,
    bool WantsSprint = false,
    bool WantsWalk = false,
    bool WantsCrouch = false,
    bool JumpPressed = false)
{
    /// <summary>
    /// Zero movement and every flag false, keeping only the yaw.
    /// </summary>
    public static OnFootInput Neutral(float cameraYawRad = 0f) => new(Vector2.Zero, cameraYawRad);
}
