using System.Numerics;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Hubs;

/// <summary>
/// Immutable configuration class defining a spaceport hub's topology, spatial coordinates, and faction alignment.
/// </summary>
/// <param name="HubId">Unique identifier for the spaceport hub.</param>
/// <param name="HubName">Human-readable name of the spaceport hub.</param>
/// <param name="Faction">The faction controlling this hub.</param>
/// <param name="FlightZoneId">The flight zone ID where the station resides.</param>
/// <param name="HubZoneId">The spaceport entity/zone ID where pilots disembark.</param>
/// <param name="ApproachPoint">World position of the approach vector (e.g. 0, 60, -600).</param>
/// <param name="LandingPadPoint">World position of the landing pad (e.g. 0, 1, 0).</param>
/// <param name="PilotDisembarkPoint">World position where pilots transition to first-person on foot.</param>
/// <param name="LaunchExitPoint">World position outside the docking clamps where the ship is placed upon exit.</param>
/// <param name="CaptureRadiusMeters">Radius around the approach point where the ship is intercepted by tractor beam.</param>
/// <param name="LaunchSpeedMps">Initial launch speed in meters per second.</param>
/// <param name="TacticalDescription">Tactical overview of the spaceport station.</param>
public sealed record SpaceportHubDefinition(
    SpaceportHubId HubId,
    string HubName,
    ZoneFaction Faction,
    uint FlightZoneId,
    uint HubZoneId,
    Vector3 ApproachPoint,
    Vector3 LandingPadPoint,
    Vector3 PilotDisembarkPoint,
    Vector3 LaunchExitPoint,
    float CaptureRadiusMeters,
    float LaunchSpeedMps,
    string TacticalDescription)
{
    /// <summary>
    /// Returns the primary zone ID (flight zone) used by the strategic zone registry.
    /// </summary>
    public uint ZoneId => FlightZoneId;

    /// <summary>
    /// Determines whether a given world position is within the tractor beam capture range of this hub.
    /// </summary>
    public bool IsInCaptureRange(Vector3 position)
    {
        // Squared distance avoids a square root; e.g. a ship at (0, 60, -530) is 70 m from (0, 60,
        // -600), and 4900 <= 75*75 = 5625 puts it in range.
        var dx = position.X - ApproachPoint.X;
        var dy = position.Y - ApproachPoint.Y;
        var dz = position.Z - ApproachPoint.Z;
        // The boundary is inclusive, so a ship exactly at the radius is captured.
        return (dx * dx + dy * dy + dz * dz) <= (CaptureRadiusMeters * CaptureRadiusMeters);
    }
}
