/*
 * Advances on-foot motion by exactly one fixed tick. First, landing and crouch flags from the
 * previous snapshot pick a target speed, and horizontal velocity and yaw move toward the input.
 * Then the jump timers advance, gravity or a jump sets vertical velocity, and position is
 * integrated and corrected against the ground sensor. The motion state is resolved last, from the
 * corrected result.
 */
using System.Numerics;
using BeltaZa.PeldaTor.Core.Frames;

namespace BeltaZa.PeldaTor.Core.OnFoot;

public static class OnFootLocomotionStepper
{
    private const float GroundEpsilonMeters = 0.001f;

    public static OnFootKinematics Step(
        in OnFootKinematics previous,
        in OnFootInput input,
        in OnFootConfig config,
        IGroundContactSensor groundSensor)
    {
        ArgumentNullException.ThrowIfNull(groundSensor);
        // The step is always the fixed tick length, never the frame time, so results depend only
        // on the tick count.
        var deltaSeconds = (float)OnFootTimingModel.FixedStepSeconds;
        var wishDirection = OnFootMotionMath.ComputeWishDirection(input.Move, input.CameraYawRad, config.InputDeadzone);
        var hasMovementInput = wishDirection != Vector3.Zero;

        // Recovery counts ticks spent in Landing. While StateTicks is below LandingRecoveryTicks,
        // it slows movement and forbids jumping.
        var landingActive = previous.State == OnFootMotionState.Landing &&
            previous.StateTicks < config.LandingRecoveryTicks;
        // Crouch is honored only if the previous tick was grounded.
        var crouching = input.WantsCrouch && previous.IsGrounded;
        var targetSpeed = OnFootStateResolver.SelectSpeed(input, config, crouching, landingActive);
        var velocity = StepHorizontal(previous, wishDirection, hasMovementInput, targetSpeed, config, deltaSeconds);

        var yaw = hasMovementInput
            ? OnFootMotionMath.TurnToward(
                previous.YawRad,
                OnFootMotionMath.YawFromDirection(wishDirection),
                config.TurnRateRadPerSecond * deltaSeconds)
            : previous.YawRad;

        var (nextJumpBuffer, nextCoyote) = AdvanceJumpTimers(previous, input, config);
        // A grounded body restarts vertical speed from zero. An airborne body gains gravity,
        // floored at minus the terminal fall speed.
        var verticalVelocity = previous.IsGrounded
            ? 0.0f
            : MathF.Max(previous.Velocity.Y - (config.GravityMps2 * deltaSeconds), -config.TerminalFallSpeedMps);
        // A jump needs both a buffered press and remaining coyote time. Clearing both stops the
        // same press from firing again on the next tick.
        if (nextJumpBuffer > 0 && nextCoyote > 0 && !crouching && !landingActive)
        {
            verticalVelocity = config.JumpSpeedMps;
            nextJumpBuffer = 0;
            nextCoyote = 0;
        }

        velocity.Y = verticalVelocity;
        var unsupportedPosition = previous.Position + (velocity * deltaSeconds);
        var (grounded, position, blockedByStep) = ResolveGround(
            previous,
            unsupportedPosition,
            velocity,
            config,
            groundSensor);
        if (blockedByStep)
        {
            velocity.X = 0.0f;
            velocity.Z = 0.0f;
        }

        if (grounded)
        {
            velocity.Y = 0.0f;
        }

        var state = OnFootStateResolver.ResolveState(
            previous,
            grounded,
            velocity,
            input,
            hasMovementInput,
            config,
            crouching);
        // StateTicks restarts at 0 on any state change, and this is what the landing recovery
        // measures.
        var stateTicks = state == previous.State ? previous.StateTicks + 1 : 0;

        return new OnFootKinematics(
            previous.Tick + 1,
            position,
            yaw,
            velocity,
            grounded,
            state,
            stateTicks,
            grounded ? config.CoyoteTicks : nextCoyote,
            nextJumpBuffer);
    }

    private static Vector3 StepHorizontal(
        in OnFootKinematics previous,
        in Vector3 wishDirection,
        bool hasMovementInput,
        float targetSpeed,
        in OnFootConfig config,
        float deltaSeconds)
    {
        float acceleration;
        if (previous.IsGrounded)
        {
            acceleration = hasMovementInput ? config.AccelerationMps2 : config.DecelerationMps2;
        }
        else
        {
            // Preserve horizontal inertia in the air.
            acceleration = hasMovementInput
                ? config.AccelerationMps2 * config.AirControlFraction
                : 0.0f;
        }

        // The desired velocity is wishDirection scaled by speed, so a stick deflection under 1
        // gives a proportionally slower target.
        var desiredVelocity = hasMovementInput ? wishDirection * targetSpeed : Vector3.Zero;
        return OnFootMotionMath.MoveTowardsPlanar(previous.Velocity, desiredVelocity, acceleration * deltaSeconds);
    }

    private static (int JumpBufferTicks, int CoyoteTicks) AdvanceJumpTimers(
        in OnFootKinematics previous,
        in OnFootInput input,
        in OnFootConfig config)
    {
        // Coyote time refills while the previous tick was grounded and otherwise counts down to 0.
        // The buffer refills on a press, so a JumpBufferTicks of 5 gives 5, 4, 3, 2, 1, 0 on later
        // ticks.
        var coyoteTicks = previous.IsGrounded
            ? config.CoyoteTicks
            : Math.Max(0, previous.CoyoteTicksRemaining - 1);
        var jumpBufferTicks = input.JumpPressed
            ? config.JumpBufferTicks
            : Math.Max(0, previous.JumpBufferTicksRemaining - 1);
        return (jumpBufferTicks, coyoteTicks);
    }

    private static (bool IsGrounded, Vector3 Position, bool BlockedByStep) ResolveGround(
        in OnFootKinematics previous,
        Vector3 position,
        in Vector3 velocity,
        in OnFootConfig config,
        IGroundContactSensor groundSensor)
    {
        var contact = groundSensor.SampleGround(position);
        var blockedByStep = false;
        // Ground more than one step above the previous feet blocks the move. X and Z revert to the
        // previous spot, the new Y stays, and ground is sampled again there.
        if (HasGround(in contact) && contact.GroundHeightMeters > previous.Position.Y + config.StepHeightMeters)
        {
            blockedByStep = true;
            position = new Vector3(previous.Position.X, position.Y, previous.Position.Z);
            contact = groundSensor.SampleGround(position);
        }

        if (!HasGround(in contact) || velocity.Y > 0.0f)
        {
            return (false, position, blockedByStep);
        }

        var groundHeight = contact.GroundHeightMeters;
        var belowGround = position.Y <= groundHeight + GroundEpsilonMeters;
        // A previously grounded body snaps down over drops up to StepHeightMeters instead of
        // falling off each small step; for example, 0.2 m above ground with a 0.3 m step stays
        // grounded.
        var smallDrop = previous.IsGrounded && (position.Y - groundHeight) <= config.StepHeightMeters;
        return belowGround || smallDrop
            ? (true, new Vector3(position.X, groundHeight, position.Z), blockedByStep)
            : (false, position, blockedByStep);
    }

    /// <summary>
    /// The sensor signals no ground with a height of float.MinValue.
    /// </summary>
    private static bool HasGround(in GroundContactSample sample) =>
        sample.GroundHeightMeters > float.MinValue;
}
