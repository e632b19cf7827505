using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Formations
{
    public static partial class FormationDetector
    {
        /// <summary>
        /// Counts the template slots of <paramref name="kind"/> held by an active, kinematically
        /// aligned wingman. Each wingman fills at most one slot, the first free one whose tolerance
        /// sphere contains its leader-local offset, and each slot is filled at most once.
        /// </summary>
        /// <param name="expectedSlotCount">The number of slots in the template.</param>
        private static int CountSlotMatches(
            FormationKind kind,
            in WingmanSpatialSample leader,
            Vector3 leaderFwd,
            float leaderSpeed,
            Quaternion inverseLeaderRotation,
            ReadOnlySpan<WingmanSpatialSample> wingmen,
            out int expectedSlotCount)
        {
            ReadOnlySpan<FormationTemplateSlot> slots = FormationTemplateCatalog.GetSlotsForFormation(kind);
            expectedSlotCount = slots.Length;
            if (slots.IsEmpty)
            {
                return 0;
            }

            Span<bool> filled = stackalloc bool[slots.Length];
            int matches = 0;

            for (int w = 0; w < wingmen.Length && matches < slots.Length; w++)
            {
                ref readonly WingmanSpatialSample wingman = ref wingmen[w];
                if (!wingman.IsActive || !IsKinematicallyAligned(leaderFwd, leaderSpeed, in wingman))
                {
                    continue;
                }

                Vector3 localOffset = Vector3.Transform(wingman.Position - leader.Position, inverseLeaderRotation);
                for (int s = 0; s < slots.Length; s++)
                {
                    if (!filled[s] && slots[s].ContainsOffset(localOffset))
                    {
                        filled[s] = true;
                        matches++;
                        break;
                    }
                }
            }

            return matches;
        }
    }
}
