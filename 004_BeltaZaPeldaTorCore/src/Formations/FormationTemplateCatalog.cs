using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Formations;

namespace BeltaZa.PeldaTor.Core.Formations
{
    /// <summary>
    /// Static asset store containing canonical spatial slot lists for escort layouts.
    /// Serves as a low-GC catalog source.
    /// </summary>
    public static class FormationTemplateCatalog
    {
        /// <summary>
        /// Offsets are in leader-local space, with positive Z behind the leader since forward is
        /// negative Z; the outer slots get wider tolerance because they sit farther back.
        /// </summary>
        private static readonly FormationTemplateSlot[] VicWedgeSlots =
        [
            new FormationTemplateSlot(0, new Vector3(-25f, 0f, 35f), 15f),
            new FormationTemplateSlot(1, new Vector3(25f, 0f, 35f), 15f),
            new FormationTemplateSlot(2, new Vector3(-50f, 0f, 70f), 18f),
            new FormationTemplateSlot(3, new Vector3(50f, 0f, 70f), 18f)
        ];

        /// <summary>
        /// All echelon slots lie on the positive X side; a mirrored echelon on the other side will
        /// not match these slots.
        /// </summary>
        private static readonly FormationTemplateSlot[] EchelonSlots =
        [
            new FormationTemplateSlot(0, new Vector3(25f, 0f, 30f), 15f),
            new FormationTemplateSlot(1, new Vector3(50f, 0f, 60f), 15f),
            new FormationTemplateSlot(2, new Vector3(75f, 0f, 90f), 18f)
        ];

        private static readonly FormationTemplateSlot[] TrailSlots =
        [
            new FormationTemplateSlot(0, new Vector3(0f, 0f, 35f), 15f),
            new FormationTemplateSlot(1, new Vector3(0f, 0f, 70f), 15f),
            new FormationTemplateSlot(2, new Vector3(0f, 0f, 105f), 18f)
        ];

        /// <summary>
        /// Diamond has three slots, so under the wedge's 4-slot denominator its coherence can reach
        /// only 0.75.
        /// </summary>
        private static readonly FormationTemplateSlot[] DiamondSlots =
        [
            new FormationTemplateSlot(0, new Vector3(-30f, 0f, 35f), 15f),
            new FormationTemplateSlot(1, new Vector3(30f, 0f, 35f), 15f),
            new FormationTemplateSlot(2, new Vector3(0f, 0f, 70f), 15f)
        ];

        /// <summary>
        /// Yields contiguous spatial anchor coordinates for requested mesh pattern profile.
        /// </summary>
        /// <param name="kind">Target tactical structure pattern.</param>
        /// <returns>Read-only slot array for the pattern, or empty for unknown patterns.</returns>
        public static ReadOnlySpan<FormationTemplateSlot> GetSlotsForFormation(FormationKind kind) => kind switch
        {
            FormationKind.VicWedge => VicWedgeSlots,
            FormationKind.Echelon  => EchelonSlots,
            FormationKind.Trail    => TrailSlots,
            FormationKind.Diamond  => DiamondSlots,
            _                      => ReadOnlySpan<FormationTemplateSlot>.Empty
        };
    }
}
