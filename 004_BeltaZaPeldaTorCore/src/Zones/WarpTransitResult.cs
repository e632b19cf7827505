/*
 * Holds the outcome of a warp evaluation: whether it succeeded, the source and target zone and
 * gate ids, and the kinematics and transit state for the destination.
 */
using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Zones;

/// <summary>
/// WarpTransitResult encapsulates the output of a warp state evaluation.
/// </summary>
public readonly record struct WarpTransitResult(
    bool Success,
    uint SourceZoneId,
    uint SourceGateId,
    uint TargetZoneId,
    uint TargetGateId,
    FlightKinematics DestinationKinematics,
    WarpTransitState DestinationState)
{
    /// <summary>
    /// Each read builds a new result with Success false, all ids zero, default kinematics and the
    /// default transit state.
    /// </summary>
    public static WarpTransitResult Failed => new WarpTransitResult(
        Success: false,
        SourceZoneId: 0,
        SourceGateId: 0,
        TargetZoneId: 0,
        TargetGateId: 0,
        DestinationKinematics: default,
        DestinationState: WarpTransitState.Default
    );
}
