/*
 * Picks the target speed and the motion state for the on-foot stepper from input, grounding and
 * the previous snapshot.
 */
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.OnFoot;

internal static class OnFootStateResolver
{
    private const float StopSpeedThresholdMps = 0.1f;

    internal static float SelectSpeed(
        in OnFootInput input,
        in OnFootConfig config,
        bool crouching,
        bool landingActive)
    {
        // Priority is crouch, then sprint, then walk, then jog. Landing recovery then scales the
        // choice by LandingSpeedFactor.
        var baseSpeed = crouching
            ? config.CrouchSpeedMps
            : input.WantsSprint ? config.SprintSpeedMps
            : input.WantsWalk ? config.WalkSpeedMps
            : config.JogSpeedMps;
        return landingActive ? baseSpeed * config.LandingSpeedFactor : baseSpeed;
    }

    internal static OnFootMotionState ResolveState(
        in OnFootKinematics previous,
        bool grounded,
        Vector3 velocity,
        in OnFootInput input,
        bool hasInput,
        in OnFootConfig config,
        bool crouching)
    {
        if (!grounded)
        {
            return velocity.Y > 0.0f ? OnFootMotionState.Jumping : OnFootMotionState.Falling;
        }

        // A hard landing is judged by the previous tick's downward speed, read on the first
        // grounded tick. Recovery then holds Landing until StateTicks reaches
        // LandingRecoveryTicks.
        var landedHard = !previous.IsGrounded && (-previous.Velocity.Y) >= config.HardLandingSpeedMps;
        var landingActive = previous.State == OnFootMotionState.Landing &&
            previous.StateTicks < config.LandingRecoveryTicks;
        if (landedHard || landingActive)
        {
            return OnFootMotionState.Landing;
        }

        // Horizontal speed above 0.1 m/s still counts as moving, so a body slowing down without
        // input keeps its movement state until it has nearly stopped.
        var moving = hasInput ||
            MathF.Sqrt((velocity.X * velocity.X) + (velocity.Z * velocity.Z)) > StopSpeedThresholdMps;
        if (crouching)
        {
            return moving ? OnFootMotionState.CrouchWalk : OnFootMotionState.CrouchIdle;
        }

        if (!moving)
        {
            return OnFootMotionState.Idle;
        }

        return input.WantsSprint ? OnFootMotionState.Sprint
            : input.WantsWalk ? OnFootMotionState.Walk
            : OnFootMotionState.Jog;
    }
}
