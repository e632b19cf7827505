using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Radar;

/// <summary>
/// Pure, stateless mathematical resolver determining cockpit entity reveal states under radar occlusion conditions.
/// </summary>
public static class RadarFogOfWarResolver
{
    /// <summary>
    /// The default data-link relay radius, measured in meters, within which wingmen share their radar contacts.
    /// </summary>
    public const float DefaultDataLinkRelayRangeMeters = 3000f;

    /// <summary>
    /// Evaluates whether a target entity is actively revealed on the pilot's cockpit sensor suite.
    /// </summary>
    /// <param name="pilotPosition">World coordinates of the pilot.</param>
    /// <param name="radarDetectionRangeMeters">Maximum radar detection range.</param>
    /// <param name="candidate">The target entity.</param>
    /// <param name="alliedWingmenPositions">The world positions of allied wingmen.</param>
    /// <param name="dataLinkRangeMeters">Data-link relay range limit (defaults to 3km).</param>
    /// <param name="isLineOfSightOccluded">Indicates whether the pilot's direct line of sight to the target is blocked.</param>
    /// <returns>True if the entity registers on the local sensor arrays; false otherwise.</returns>
    public static bool IsEntitySensorRevealed(
        Vector3 pilotPosition,
        float radarDetectionRangeMeters,
        in TargetCandidate candidate,
        ReadOnlySpan<Vector3> alliedWingmenPositions,
        float dataLinkRangeMeters = DefaultDataLinkRelayRangeMeters,
        bool isLineOfSightOccluded = false)
    {
        // An inactive candidate is never revealed, not even through a wingman's data link.
        if (!candidate.IsActive)
        {
            return false;
        }

        // Occlusion only blocks the pilot's own radar. Wingman relay below still applies.
        if (!isLineOfSightOccluded)
        {
            float selfDistanceSqr = (candidate.Position - pilotPosition).LengthSquared();
            // The cross-section factor scales detection range and is floored at 0.1. For example,
            // a 10000 m range with factor 0.05 gives 1000 m, not 500 m.
            float adjustedRadarRange = radarDetectionRangeMeters * MathF.Max(0.1f, candidate.RadarCrossSectionFactor);
            // Squared distances are compared to avoid a square root.
            if (selfDistanceSqr <= adjustedRadarRange * adjustedRadarRange)
            {
                return true;
            }
        }

        float dataLinkRangeSqr = dataLinkRangeMeters * dataLinkRangeMeters;
        for (int i = 0; i < alliedWingmenPositions.Length; i++)
        {
            var wingmanPos = alliedWingmenPositions[i];
            float wingmanToPilotDistSqr = (wingmanPos - pilotPosition).LengthSquared();
            // A wingman farther from the pilot than the relay range contributes nothing, however
            // close it is to the target.
            if (wingmanToPilotDistSqr > dataLinkRangeSqr)
            {
                continue;
            }

            float wingmanToEntityDistSqr = (candidate.Position - wingmanPos).LengthSquared();
            // Wingmen are assumed to have the pilot's detection range and the same cross-section
            // scaling, and occlusion is not tested for them.
            float wingmanSensorRange = radarDetectionRangeMeters * MathF.Max(0.1f, candidate.RadarCrossSectionFactor);
            if (wingmanToEntityDistSqr <= wingmanSensorRange * wingmanSensorRange)
            {
                return true;
            }
        }

        return false;
    }
}
