using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Simulation;

/// <summary>
/// Advances flight kinematics by one fixed simulation step.
/// </summary>
public interface IFlightKinematicsStepper
{
    /// <summary>
    /// The step length is passed in by the caller, so results depend on it being fixed.
    /// </summary>
    FlightKinematics AdvanceKinematics(in FlightKinematics currentState, in FlightInput input, float fixedDeltaTimeSeconds);

    /// <summary>
    /// Clears internal state carried between steps, for example when the simulation restarts.
    /// </summary>
    void ResetState();
}
