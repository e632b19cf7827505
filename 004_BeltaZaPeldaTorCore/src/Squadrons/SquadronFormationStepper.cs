/*
 * Places each wingman against a slot in the leader's formation, then turns the number holding
 * their slot into formation buffs. Step walks the wingmen span and uses each index as the slot
 * number. For each wingman it rotates the slot's local offset by the leader's orientation, adds
 * the leader's position, and writes the ideal position, distance, alignment and coherence flag
 * back through a ref. The coherent count then goes to ComputeResonanceBuffs, which picks one fixed
 * bonus set per formation.
 */
using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Squadrons
{
    public static class SquadronFormationStepper
    {
        /// <summary>
        /// This is an inclusive limit: a wingman exactly 65 m from its ideal slot still counts as
        /// holding it.
        /// </summary>
        public const float MaxCoherenceDistanceMeters = 65.0f;
        public const float MinHeadingAlignment = 0.8f; // Within roughly 36.8 degrees of leader's heading

        public static FormationResonanceModifiers Step(
            in SquadronLeaderState leader,
            Span<WingmanFormationState> wingmen)
        {
            Vector3 leaderForward = leader.Forward;
            int coherentCount = 0;

            for (int i = 0; i < wingmen.Length; i++)
            {
                // A ref into the span, so the writes below change the caller's element rather than
                // a copy.
                ref WingmanFormationState wingman = ref wingmen[i];

                // 1. Calculate the ideal slot position in world space
                Vector3 localOffset = SquadronSlotOffsetCatalog.GetSlotOffset(leader.Formation, i);
                // Slot offsets are authored in the leader's local frame, and rotating them keeps
                // the formation fixed relative to the leader's facing. Indices from 5 upward fall
                // outside the catalog tables and get a zero offset, so their ideal slot is the
                // leader's own position.
                Vector3 rotatedOffset = Vector3.Transform(localOffset, leader.Orientation);
                Vector3 idealPosition = leader.Position + rotatedOffset;

                wingman.IdealSlotPosition = idealPosition;

                // 2. Update distance and alignment metrics
                wingman.DistanceToSlot = (wingman.Position - idealPosition).Length();
                // This is the cosine of the angle between the two headings only if both forward
                // vectors are unit length; perpendicular headings, for example, give 0 and fail
                // the 0.8 test.
                wingman.HeadingAlignment = Vector3.Dot(wingman.Forward, leaderForward);

                // 3. Evaluate coherence
                bool isCoherent = wingman.DistanceToSlot <= MaxCoherenceDistanceMeters &&
                                  wingman.HeadingAlignment >= MinHeadingAlignment;

                wingman.IsCoherentInFormation = isCoherent;

                if (isCoherent)
                {
                    coherentCount++;
                }
            }

            return ComputeResonanceBuffs(leader.Formation, coherentCount);
        }

        public static FormationResonanceModifiers ComputeResonanceBuffs(
            TacticalFormationGeometry geometry,
            int coherentCount)
        {
            // Zero coherent wingmen, or a negative count from a direct caller, yields Neutral
            // whatever the formation; the leader itself is never part of this count.
            if (coherentCount <= 0) return FormationResonanceModifiers.Neutral;

            // DeltaWedge and DiamondBox grow with the count until a cap. DeltaWedge gives 0.08 for
            // one wingman and 0.12 for three, reaching its 0.16 cap at five. DiamondBox gives
            // 0.12, then 0.18, then 0.24 at five. The other formations grant the same flat values
            // for any count from one up, and an unlisted geometry falls back to Neutral.
            return geometry switch
            {
                TacticalFormationGeometry.DeltaWedge => new FormationResonanceModifiers(
                    geometry,
                    coherentCount,
                    missileLockPressureBonus: Math.Min(0.16f, 0.08f + (coherentCount - 1) * 0.02f),
                    countermeasureEfficiencyBonus: 0f,
                    energyRegenBonus: 0f,
                    executionHitChanceBonus: 0f,
                    executionDmgBonus: 0f,
                    missileThreatSuppression: 0f,
                    gunAccuracyBonus: 0f),

                TacticalFormationGeometry.DiamondBox => new FormationResonanceModifiers(
                    geometry,
                    coherentCount,
                    missileLockPressureBonus: 0f,
                    countermeasureEfficiencyBonus: Math.Min(0.24f, 0.12f + (coherentCount - 1) * 0.03f),
                    energyRegenBonus: 0.15f,
                    executionHitChanceBonus: 0f,
                    executionDmgBonus: 0f,
                    missileThreatSuppression: 0f,
                    gunAccuracyBonus: 0f),

                TacticalFormationGeometry.SpearheadColumn => new FormationResonanceModifiers(
                    geometry,
                    coherentCount,
                    missileLockPressureBonus: 0f,
                    countermeasureEfficiencyBonus: 0f,
                    energyRegenBonus: 0f,
                    executionHitChanceBonus: 0.10f,
                    executionDmgBonus: 0.20f,
                    missileThreatSuppression: 0f,
                    gunAccuracyBonus: 0f),

                TacticalFormationGeometry.EchelonRight => new FormationResonanceModifiers(
                    geometry,
                    coherentCount,
                    missileLockPressureBonus: 0f,
                    countermeasureEfficiencyBonus: 0f,
                    energyRegenBonus: 0f,
                    executionHitChanceBonus: 0f,
                    executionDmgBonus: 0f,
                    missileThreatSuppression: 0.25f,
                    gunAccuracyBonus: 0.12f),

                TacticalFormationGeometry.WallAbreast => new FormationResonanceModifiers(
                    geometry,
                    coherentCount,
                    missileLockPressureBonus: 0.10f,
                    countermeasureEfficiencyBonus: 0f,
                    energyRegenBonus: 0f,
                    executionHitChanceBonus: 0.05f,
                    executionDmgBonus: 0f,
                    missileThreatSuppression: 0.15f,
                    gunAccuracyBonus: 0.05f),

                _ => FormationResonanceModifiers.Neutral
            };
        }
    }
}
