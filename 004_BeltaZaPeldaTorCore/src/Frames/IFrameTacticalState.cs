using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Frames;

/// <summary>
/// Tactical state that may override the kinematics produced by locomotion.
/// </summary>
public interface IFrameTacticalState
{
    TacticalStateKind Kind { get; }

    /// <summary>
    /// Receives both the state before locomotion and the state after it, so an override can blend
    /// or revert. The context is passed by ref so changes persist between steps.
    /// </summary>
    FlightKinematics ApplyTacticalOverride(
        in FlightKinematics previousState,
        in FlightKinematics postLocomotionState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        ref FrameTacticalContext tacticalContext);

    void Reset();
}
