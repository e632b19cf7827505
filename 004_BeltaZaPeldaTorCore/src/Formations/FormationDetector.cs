using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Formations
{
    /// <summary>
    /// Kinematic spatial inference engine evaluating local telemetry snapshots against
    /// pre-defined slot template layouts across the squadron.
    /// </summary>
    public static partial class FormationDetector
    {
        /// <summary>
        /// Order matters: the first entry sets the coherence denominator, and on equal match counts
        /// the earlier template wins because only a strictly greater count replaces the leader.
        /// </summary>
        private static readonly FormationKind[] EvaluatedFormations =
        [
            FormationKind.VicWedge,
            FormationKind.Diamond,
            FormationKind.Echelon,
            FormationKind.Trail
        ];

        /// <summary>
        /// Minimum kinematic speed threshold in m/s. Leaders slower than this
        /// are excluded from tactical cohesion buffs.
        /// </summary>
        public const float MinFormationSpeedMetersPerSecond = 25.0f;

        /// <summary>
        /// Cosine alignment dot product limit. Wingmen forward facing vectors must
        /// have a dot product of at least 0.65 with the leader heading.
        /// </summary>
        public const float MinHeadingAlignmentDot = 0.65f;

        /// <summary>
        /// Executes structural formation evaluation over local spatial buffers.
        /// Resolves which template layout matches the local field best.
        /// </summary>
        /// <param name="leader">The leader spatial snapshot.</param>
        /// <param name="wingmen">Read-only collection of wingman spatial snapshots.</param>
        /// <returns>Structured formation evaluation record.</returns>
        public static FormationEvaluationResult Evaluate(in WingmanSpatialSample leader, ReadOnlySpan<WingmanSpatialSample> wingmen)
        {
            // A leader below 25 m/s, an inactive leader or no wingmen yields Inactive before any
            // template is scored.
            if (!leader.IsActive || leader.SpeedMetersPerSecond < MinFormationSpeedMetersPerSecond || wingmen.IsEmpty)
            {
                return FormationEvaluationResult.Inactive;
            }

            // Computed once so each wingman offset can be rotated into leader-local space, the
            // frame the template slots are written in.
            Quaternion inverseLeaderRotation = Quaternion.Inverse(leader.Orientation);
            Vector3 leaderFwd = leader.Forward;
            float leaderSpeed = leader.SpeedMetersPerSecond;

            FormationKind winningFormation = FormationKind.None;
            int bestMatchCount = 0;
            int authoritativeSlotCount = 0;

            // Iterate across available templates to find the best spatial fit
            for (int fIdx = 0; fIdx < EvaluatedFormations.Length; fIdx++)
            {
                var candidate = EvaluatedFormations[fIdx];
                int matches = CountSlotMatches(candidate, in leader, leaderFwd, leaderSpeed, inverseLeaderRotation, wingmen, out int expected);
                
                // The first template's slot count serves as the coherence denominator
                if (fIdx == 0) authoritativeSlotCount = expected; 

                if (matches > bestMatchCount)
                {
                    bestMatchCount = matches;
                    winningFormation = candidate;
                }
            }

            // Zero matches, or a first template with no slots, would make coherence meaningless or
            // divide by zero.
            if (bestMatchCount == 0 || authoritativeSlotCount == 0)
            {
                return FormationEvaluationResult.Inactive;
            }

            // Coherence is measured against the first template's slot count, so a 3-slot shape
            // with 3 matches scores 3/4 = 0.75 against the 4-slot wedge; the clamp caps shapes
            // that match more than that count.
            float coherence = Math.Clamp((float)bestMatchCount / authoritativeSlotCount, 0f, 1.0f);
            
            // Minimum threshold validation to qualify as an active tactical formation:
            // Requires at least 2 wingmen in-position, and 50% spatial coherence.
            bool isActive = bestMatchCount >= Math.Min(2, authoritativeSlotCount) && coherence >= 0.5f;

            return new FormationEvaluationResult(
                Kind: isActive ? winningFormation : FormationKind.None,
                CoherenceRatio: coherence,
                MatchedWingmenCount: bestMatchCount,
                Buffs: isActive ? FormationBuffModifiers.ForFormation(winningFormation) : FormationBuffModifiers.Neutral,
                IsFormationActive: isActive
            );
        }

        private static bool IsKinematicallyAligned(Vector3 leaderFwd, float leaderSpeed, in WingmanSpatialSample wingman)
        {
            float headingDot = Vector3.Dot(leaderFwd, wingman.Forward);
            if (headingDot < MinHeadingAlignmentDot) return false;

            float wingSpeed = wingman.SpeedMetersPerSecond;
            // Ratio of wingman to leader speed, not a difference; the leader speed floor of 1
            // avoids division by zero. Example: leader 100 m/s, wingman 130 m/s gives 1.3, inside
            // the 0.6 to 1.45 band.
            float speedRatio = wingSpeed / Math.Max(leaderSpeed, 1.0f);

            return speedRatio >= 0.6f && speedRatio <= 1.45f;
        }
    }
}
