using BeltaZa.PeldaTor.Core.Kinematics;

namespace BeltaZa.PeldaTor.Core.Zones;

/// <summary>
/// Resolves the destination of a transit through a warp gate.
/// </summary>
public interface IWarpGateResolver
{
    /// <summary>
    /// Returns false when no destination resolves, in which case the result should not be used. The
    /// roll, pitch and radial fraction describe where the craft entered the gate.
    /// </summary>
    bool TryResolveTransit(
        ZoneRegistry registry,
        uint sourceZoneId,
        uint sourceGateId,
        in FlightKinematics currentKinematics,
        float rollAngleRad,
        float pitchOffsetRad,
        float radialFraction,
        out WarpTransitResult result);
}
