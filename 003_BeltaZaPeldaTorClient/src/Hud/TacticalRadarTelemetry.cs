using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Client.Hud
{
    /// <summary>
    /// Aggregates spatial parameters, overworld location metrics, and distance constraints
    /// to paint the tactical overlay Pseudo-3D HUD radar.
    /// </summary>
    public readonly record struct TacticalRadarTelemetry(
        float CompassHeadingRad,
        Vector3 CraftPosition,
        float RadarRangeMeters,
        AirspaceBounds ActiveBounds,
        AirspaceBoundaryState BoundaryState,
        float DistanceToBoundaryMeters,
        ReadOnlyMemory<TacticalRadarNavPoint> NavPoints
    )
    {
        /// <summary>
        /// Default radar configuration frame representing sector-wide baseline scans.
        /// </summary>
        public static TacticalRadarTelemetry Default => new TacticalRadarTelemetry(
            CompassHeadingRad: 0.0f,
            CraftPosition: System.Numerics.Vector3.Zero,
            RadarRangeMeters: 5000.0f,
            ActiveBounds: default,
            BoundaryState: AirspaceBoundaryState.Safe,
            DistanceToBoundaryMeters: 9999.0f,
            NavPoints: ReadOnlyMemory<TacticalRadarNavPoint>.Empty
        );
    }
}
