/*
 * Lists on-foot motion states from Idle through sprinting, crouching, jumping and landing.
 */
namespace BeltaZa.PeldaTor.Core.OnFoot;

public enum OnFootMotionState
{
    Idle = 0,
    Walk = 1,
    Jog = 2,
    Sprint = 3,
    CrouchIdle = 4,
    CrouchWalk = 5,
    Jumping = 6,
    Falling = 7,
    Landing = 8
}
