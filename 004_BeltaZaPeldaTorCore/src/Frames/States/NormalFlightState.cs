using System.Numerics;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Frames.States;

/// <summary>
/// Glue-node transient state implementing default aimable acquisition aircraft behavior.
/// Maps geometric turret/bore pointing directly onto the vehicle flight path vector.
/// </summary>
public sealed class NormalFlightState : IFrameTacticalState
{
    public TacticalStateKind Kind => TacticalStateKind.NormalFlight;

    public FlightKinematics ApplyTacticalOverride(
        in FlightKinematics previousState,
        in FlightKinematics postLocomotionState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        ref FrameTacticalContext tacticalContext)
    {
        // The turret and flight path both follow the hull orientation, and roll immunity and any
        // state timer are cleared.
        tacticalContext = tacticalContext with
        {
            ActiveStateKind = TacticalStateKind.NormalFlight,
            TurretWorldOrientation = postLocomotionState.Orientation,
            FlightPathOrientation = postLocomotionState.Orientation,
            HasEvasiveImmunityFrames = false,
            StateRemainingSeconds = 0f
        };

        // Locomotion output passes through unchanged in this state.
        return postLocomotionState;
    }

    public void Reset()
    {
    }
}
