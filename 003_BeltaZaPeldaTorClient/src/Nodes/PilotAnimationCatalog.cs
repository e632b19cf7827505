using System;
using BeltaZa.PeldaTor.Core.OnFoot;

namespace BeltaZa.PeldaTor.Client.Nodes;

// One animation cue for the pilot body in a single frame: the clip to play and
// a speed multiplier.
public readonly record struct PilotAnimationCue(string ClipName, float SpeedScale);

// Maps the deterministic on-foot motion FSM output (OnFootKinematics) onto the
// pilot mesh's animation clips. Pure: no tree access, Godot-independent, so the
// gait selection is testable without a running engine.
public static class PilotAnimationCatalog
{
    public const string Idle = "Idle";
    public const string Walk = "Walk";
    public const string Jog = "Jog_Fwd";
    public const string Sprint = "Sprint";
    public const string CrouchIdle = "Crouch_Idle";
    public const string CrouchWalk = "Crouch_Fwd";
    public const string JumpStart = "Jump_Start";
    public const string JumpLoop = "Jump";
    public const string JumpLand = "Jump_Land";

    // A jump is airborne for JumpStart then JumpLoop; StateTicks resets when the
    // state changes, so this switch can tell them apart without extra state.
    private const int JumpStartTicks = 10;

    // The gait clip is blended to the body's real movement speed rather than
    // played back at the authored rate. Clamped so a near-stationary blend
    // between gaits never plays visibly too slow or too fast; beyond the clamp
    // the rate stays at the clamp limit.
    private const float MinSpeedScale = 0.6f;
    private const float MaxSpeedScale = 1.4f;

    /// <summary>
    /// Every motion state maps to exactly one cue; unlisted states fall back to Idle at normal
    /// rate.
    /// </summary>
    public static PilotAnimationCue Select(in OnFootKinematics state, in OnFootConfig config)
    {
        return state.State switch
        {
            OnFootMotionState.Walk => new PilotAnimationCue(Walk, Scale(in state, config.WalkSpeedMps)),
            OnFootMotionState.Jog => new PilotAnimationCue(Jog, Scale(in state, config.JogSpeedMps)),
            OnFootMotionState.Sprint => new PilotAnimationCue(Sprint, Scale(in state, config.SprintSpeedMps)),
            OnFootMotionState.CrouchIdle => new PilotAnimationCue(CrouchIdle, 1f),
            OnFootMotionState.CrouchWalk => new PilotAnimationCue(CrouchWalk, Scale(in state, config.CrouchSpeedMps)),
            OnFootMotionState.Jumping => new PilotAnimationCue(
                state.StateTicks < JumpStartTicks ? JumpStart : JumpLoop, 1f),
            OnFootMotionState.Falling => new PilotAnimationCue(JumpLoop, 1f),
            OnFootMotionState.Landing => new PilotAnimationCue(JumpLand, 1f),
            _ => new PilotAnimationCue(Idle, 1f),
        };
    }

    /// <summary>
    /// Ratio of actual to nominal speed for the gait. For example, 3 m/s against a 2 m/s nominal
    /// gives 1.5, which is clamped to 1.4.
    /// </summary>
    private static float Scale(in OnFootKinematics state, float nominalSpeed)
    {
        // The 0.01 floor prevents division by zero when a configured gait speed is zero or
        // negative.
        return Math.Clamp(state.HorizontalSpeed / MathF.Max(nominalSpeed, 0.01f), MinSpeedScale, MaxSpeedScale);
    }
}
