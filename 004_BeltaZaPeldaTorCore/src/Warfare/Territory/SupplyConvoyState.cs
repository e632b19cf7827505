using System.Numerics;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.Territory;

/// <summary>
/// Immutable value type representing the physical state, progression, and integrity of a server-authoritative supply convoy.
/// Standardized property names align with zone logistics telemetry, navigation pathing, and UI diagnostics.
/// </summary>
/// <param name="ConvoyId">Unique numeric identifier of the convoy instance.</param>
/// <param name="ControllingFaction">Current occupying or controlling faction of this convoy.</param>
/// <param name="CurrentPosition">World-space coordinates of the convoy.</param>
/// <param name="DestinationPosition">Target world-space coordinates.</param>
/// <param name="HealthRatio">Integrity ratio ranging from 0.0 (destroyed) to 1.0 (fully operational).</param>
/// <param name="SpeedMps">Maximum forward movement speed in meters per second.</param>
/// <param name="IsEscorted">Whether the convoy is currently under escort by NPC warp companions.</param>
public readonly record struct SupplyConvoyState(
    uint ConvoyId,
    ZoneFaction ControllingFaction,
    Vector3 CurrentPosition,
    Vector3 DestinationPosition,
    float HealthRatio,
    float SpeedMps,
    bool IsEscorted)
{
    /// <summary>
    /// Evaluates whether the convoy has successfully reached its destination zone boundary.
    /// </summary>
    public bool HasArrived => Vector3.Distance(CurrentPosition, DestinationPosition) <= 50.0f;

    /// <summary>
    /// Indicates whether the convoy has been destroyed in combat.
    /// </summary>
    public bool IsDestroyed => HealthRatio <= 0.001f;
}
