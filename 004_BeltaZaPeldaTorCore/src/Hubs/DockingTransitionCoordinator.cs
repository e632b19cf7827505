using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// Coordinates headless, zero-allocation docking, landing, hangar bay disembarkation, and catapult launch state transitions.
/// </summary>
public sealed class DockingTransitionCoordinator
{
    /// <summary>
    /// This is the speed cap passed to the tractor guidance during the landing approach, in metres
    /// per second.
    /// </summary>
    private const float DefaultApproachSpeedMps = 95.0f;

    /// <summary>
    /// Gets the current headless phase in the docking transition state machine.
    /// </summary>
    public DockingPhase CurrentPhase { get; private set; } = DockingPhase.Undocked;

    /// <summary>
    /// Gets the active target hub asset being approached or landed on.
    /// </summary>
    public SpaceportHubDefinition? ActiveHub { get; private set; }

    /// <summary>
    /// Gets the numeric identifier of the active target hub, or None if undocked.
    /// </summary>
    public SpaceportHubId ActiveHubId => ActiveHub?.HubId ?? SpaceportHubId.None;

    /// <summary>
    /// Gets a value indicating whether the pilot ship is in a safe zone (not in combat).
    /// </summary>
    public bool IsInSafeZone =>
        CurrentPhase is
            DockingPhase.LandingApproach or
            DockingPhase.Docked;

    /// <summary>
    /// Gets a value indicating whether the pilot ship is fully landed and ready to interface with hub infrastructure systems.
    /// </summary>
    public bool IsTransitReadyToHub { get; private set; } = false;

    /// <summary>
    /// Attempts to initiate high-speed space approach by connecting a gravity-tug tractor capture beam
    /// to pull the ship within perimeter magnetic docking range.
    /// </summary>
    public bool TryBeginTractorCapture(SpaceportHubDefinition hub, in FlightKinematics currentKinematics)
    {
        // Capture is only allowed from Undocked, and only inside the hub's capture range. A
        // refusal leaves all state unchanged.
        ArgumentNullException.ThrowIfNull(hub, nameof(hub));

        if (CurrentPhase != DockingPhase.Undocked)
        {
            return false;
        }

        if (!hub.IsInCaptureRange(currentKinematics.Position))
        {
            return false;
        }

        ActiveHub = hub;
        CurrentPhase = DockingPhase.TractorCapture;
        IsTransitReadyToHub = false;

        return true;
    }

    /// <summary>
    /// Finalizes a docked state directly for cold start logins or headless login persistence states.
    /// </summary>
    public void SetHubDocked(SpaceportHubDefinition hub)
    {
        // Jumps straight to Docked from any phase. IsTransitReadyToHub stays false on this path;
        // only a completed approach sets it true.
        ArgumentNullException.ThrowIfNull(hub, nameof(hub));

        ActiveHub = hub;
        CurrentPhase = DockingPhase.Docked;
        IsTransitReadyToHub = false;
    }

    /// <summary>
    /// Advances headless magnetic vector interpolation and transition state machine for a single fixed tick.
    /// </summary>
    public bool StepFixedTick(float dt, in FlightKinematics currentKinematics, out FlightKinematics updatedKinematics)
    {
        // Returns false when nothing was simulated, so callers can keep their own kinematics.
        if (ActiveHub == null || CurrentPhase == DockingPhase.Undocked)
        {
            updatedKinematics = currentKinematics;
            return false;
        }

        // Capture lasts exactly one tick. It cuts velocity to a quarter, then falls through so
        // guidance runs in the same tick.
        if (CurrentPhase == DockingPhase.TractorCapture)
        {
            CurrentPhase = DockingPhase.LandingApproach;
            updatedKinematics = currentKinematics with
            {
                LinearVelocity = currentKinematics.LinearVelocity * 0.25f
            };
        }
        else
        {
            updatedKinematics = currentKinematics;
        }

        if (CurrentPhase == DockingPhase.LandingApproach)
        {
            DockingGuidanceMath.StepTractorGuidance(
                updatedKinematics.Position,
                updatedKinematics.LinearVelocity,
                ActiveHub.ApproachPoint,
                dt,
                maxApproachSpeed: DefaultApproachSpeedMps,
                out var newPos,
                out var newVel,
                out bool reached);

            if (reached)
            {
                CurrentPhase = DockingPhase.Docked;
                IsTransitReadyToHub = true;
            }

            // The result is built from currentKinematics, not the damped copy; position and
            // velocity are overwritten by the guidance output anyway.
            updatedKinematics = currentKinematics with
            {
                Position = newPos,
                LinearVelocity = newVel
            };

            return true;
        }
        else if (CurrentPhase == DockingPhase.Docked)
        {
            // While docked, the ship is pinned to the landing pad every tick. The approach ends at
            // ApproachPoint, so it snaps to LandingPadPoint on the first docked tick.
            updatedKinematics = currentKinematics with
            {
                Position = ActiveHub.LandingPadPoint,
                LinearVelocity = Vector3.Zero
            };

            return true;
        }
        else if (CurrentPhase == DockingPhase.LaunchCatapult)
        {
            DockingGuidanceMath.StepCatapultLaunch(
                currentKinematics.Position,
                currentKinematics.LinearVelocity,
                ActiveHub.LaunchExitPoint,
                launchSpeed: ActiveHub.LaunchSpeedMps,
                dt,
                out var newPos,
                out var newVel,
                out bool clearOfBay);

            // Once clear, the hub is released in the same tick. The next call then returns false
            // without moving the ship.
            if (clearOfBay)
            {
                CurrentPhase = DockingPhase.Undocked;
                ActiveHub = null;
                IsTransitReadyToHub = false;
            }

            updatedKinematics = currentKinematics with
            {
                Position = newPos,
                LinearVelocity = newVel
            };

            return true;
        }

        updatedKinematics = currentKinematics;

        return false;
    }

    /// <summary>
    /// Handles a player request to disembark from their flight ship into a safe zone interior pedestrian layout.
    /// </summary>
    public bool TryDisembark(out Vector3 pilotSpawnPosition)
    {
        // Disembarking only reads the spawn point; the phase stays Docked.
        if (CurrentPhase != DockingPhase.Docked || ActiveHub == null)
        {
            pilotSpawnPosition = Vector3.Zero;
            return false;
        }

        pilotSpawnPosition = ActiveHub.PilotDisembarkPoint;

        return true;
    }

    /// <summary>
    /// Handles a player request to board their flight ship inside the launch bay,
    /// initiating high-velocity catapult launch grid departure.
    /// </summary>
    public bool TryBoardAndLaunch(out FlightKinematics initialLaunchKinematics, out uint targetFlightZoneId)
    {
        if (CurrentPhase != DockingPhase.Docked || ActiveHub == null)
        {
            initialLaunchKinematics = default;
            targetFlightZoneId = 0;
            return false;
        }

        // Launching switches to the catapult phase before filling the outputs, so StepFixedTick
        // drives the launch from the next tick on.
        CurrentPhase = DockingPhase.LaunchCatapult;
        targetFlightZoneId = ActiveHub.FlightZoneId;

        // Launch direction defaults along the hub's standard departure vector (outwards into space)
        var departureVector = -Vector3.UnitZ;

        initialLaunchKinematics = FlightKinematics.CreateInitial(
            ActiveHub.LaunchExitPoint,
            System.Numerics.Quaternion.Identity
        );
        // CreateInitial starts at rest, so the launch velocity is set here: the hub's
        // LaunchSpeedMps along -Z.
        initialLaunchKinematics = initialLaunchKinematics with { LinearVelocity = departureVector * ActiveHub.LaunchSpeedMps };

        return true;
    }

    /// <summary>
    /// Resets headless docking states back to undocked free flight.
    /// </summary>
    public void Reset()
    {
        // Clears the hub and the ready flag together, so no stale hub survives a return to free
        // flight.
        CurrentPhase = DockingPhase.Undocked;
        ActiveHub = null;
        IsTransitReadyToHub = false;
    }
}
