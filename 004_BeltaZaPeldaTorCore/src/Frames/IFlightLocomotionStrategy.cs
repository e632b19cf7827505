/*
 * Defines role-specific locomotion. A caller advances kinematics through AdvanceLocomotion on each
 * fixed tick, passing a ground sample, and gets back the new state together with the active domain
 * and a barrel roll direction.
 */
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Frames;

/// <summary>
/// Role-specific locomotion that advances flight kinematics by one fixed step.
/// </summary>
public interface IFlightLocomotionStrategy
{
    FrameRole Role { get; }

    FlightHullProfile HullProfile { get; }

    void UpdateHullProfile(FlightHullProfile hullProfile);

    bool IsGroundModeActive { get; set; }

    float BarrelRollCooldownSeconds { get; }

    /// <summary>
    /// Both trailing parameters are out values, so every implementation must assign them before
    /// returning.
    /// </summary>
    FlightKinematics AdvanceLocomotion(
        in FlightKinematics currentState,
        in FlightInput input,
        in GroundContactSample groundContact,
        float fixedDeltaTimeSeconds,
        out LocomotionDomain activeDomain,
        out float triggeredBarrelRollDirection);

    void ResetState();
}
