namespace BeltaZa.PeldaTor.Client.Nodes;

using System;
using BeltaZa.PeldaTor.Core.Kinematics;

/// <summary>
/// Describes the flight zone and the launch kinematics used to leave it.
/// </summary>
public sealed class LaunchAirspaceEventArgs : EventArgs
{
    public LaunchAirspaceEventArgs(uint flightZoneId, FlightKinematics launchKinematics)
    {
        FlightZoneId = flightZoneId;
        LaunchKinematics = launchKinematics;
    }

    public uint FlightZoneId { get; }

    public FlightKinematics LaunchKinematics { get; }
}
