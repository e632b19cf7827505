/*
 * Connects the core docking state machine to one registered tractor gate. On each flight tick it
 * tries to begin a capture while the ship is undocked. While any other phase is active it lets the
 * core coordinator produce the kinematics and reports when transit to the hub is ready. The return
 * value tells the caller whether docking replaced the flight kinematics for that tick.
 */
using System;
using BeltaZa.PeldaTor.Core.Hubs;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Zones;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

public sealed class DockingModeCoordinator : IDisposable
{
    private readonly DockingTransitionCoordinator _coreCoordinator = new();
    private DockingTractorGateNode? _activeGate;

    public DockingPhase CurrentPhase => _coreCoordinator.CurrentPhase;
    public DockingTractorGateNode? ActiveGate => _activeGate;

    public void RegisterTractorGate(DockingTractorGateNode gate)
    {
        // Registering a gate replaces any previous one and resets the core state, so any docking
        // already under way is dropped.
        _activeGate = gate;
        _coreCoordinator.Reset();
    }

    public bool StepFlightDockingTick(float delta, in FlightKinematics currentKinematics, out FlightKinematics updatedKinematics, out uint targetHubZoneId, out bool transitToHubRequested)
    {
        // 1. Discover active gravity wells
        if (_activeGate is not null && _coreCoordinator.CurrentPhase == DockingPhase.Undocked)
        {
            // If the hub id is not in the catalog, no capture is attempted and the kinematics pass
            // through unchanged.
            if (SpaceportHubCatalog.TryGetHub(_activeGate.HubId, out var hubDef) && hubDef is not null)
            {
                _coreCoordinator.TryBeginTractorCapture(hubDef, currentKinematics);
            }
        }

        // 2. Step loop kinematics
        if (_coreCoordinator.CurrentPhase != DockingPhase.Undocked)
        {
            _coreCoordinator.StepFixedTick(delta, currentKinematics, out updatedKinematics);

            if (_coreCoordinator.IsTransitReadyToHub && _coreCoordinator.ActiveHub is not null)
            {
                targetHubZoneId = _coreCoordinator.ActiveHub.HubZoneId;
                transitToHubRequested = true;

                // The state is reset right after transit is reported, so a single call carries the
                // request.
                _coreCoordinator.Reset();
                return true;
            }

            targetHubZoneId = 0;
            transitToHubRequested = false;
            return true;
        }

        // In the undocked case the input kinematics are returned unchanged with a result of false,
        // so the caller keeps its own flight result.
        updatedKinematics = currentKinematics;
        targetHubZoneId = 0;
        transitToHubRequested = false;
        return false;
    }

    public void Reset()
    {
        _coreCoordinator.Reset();
    }

    public void Dispose()
    {
        _coreCoordinator.Reset();
    }
}
