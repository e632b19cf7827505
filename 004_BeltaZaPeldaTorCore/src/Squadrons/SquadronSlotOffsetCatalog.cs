using System;
using System.Numerics;

namespace BeltaZa.PeldaTor.Core.Squadrons
{
    /// <summary>
    /// Slot offsets are in the leader's local frame, in metres, with positive Z behind the leader.
    /// </summary>
    public static class SquadronSlotOffsetCatalog
    {
        public const int MaxWingmenPerSquad = 5;

        private static readonly Vector3[] DeltaWedgeOffsets =
        [
            new Vector3(-30.0f, 0.0f, 35.0f),  // Slot 0: Left of leader, slightly behind
            new Vector3( 30.0f, 0.0f, 35.0f),  // Slot 1: Right of leader, slightly behind
            new Vector3(-60.0f, 0.0f, 70.0f),  // Slot 2: Left, further back
            new Vector3( 60.0f, 0.0f, 70.0f),  // Slot 3: Right, further back
            new Vector3(  0.0f, 0.0f, 80.0f)   // Slot 4: Directly behind leader, tail gunner
        ];

        private static readonly Vector3[] EchelonRightOffsets =
        [
            new Vector3( 30.0f, 0.0f, 30.0f),  // Slot 0
            new Vector3( 60.0f, 0.0f, 60.0f),  // Slot 1
            new Vector3( 90.0f, 0.0f, 90.0f),  // Slot 2
            new Vector3(120.0f, 0.0f, 120.0f), // Slot 3
            new Vector3(150.0f, 0.0f, 150.0f)  // Slot 4
        ];

        private static readonly Vector3[] WallAbreastOffsets =
        [
            new Vector3(-35.0f, 0.0f, 0.0f),   // Slot 0
            new Vector3( 35.0f, 0.0f, 0.0f),   // Slot 1
            new Vector3(-70.0f, 0.0f, 0.0f),   // Slot 2
            new Vector3( 70.0f, 0.0f, 0.0f),   // Slot 3
            new Vector3(-105.0f, 0.0f, 0.0f)   // Slot 4
        ];

        private static readonly Vector3[] DiamondBoxOffsets =
        [
            new Vector3(-35.0f, 0.0f,  35.0f), // Slot 0: Slot Left
            new Vector3( 35.0f, 0.0f,  35.0f), // Slot 1: Slot Right
            new Vector3(  0.0f, 25.0f, 50.0f), // Slot 2: Top Center
            new Vector3(  0.0f, -25.0f, 50.0f),// Slot 3: Bottom Center
            new Vector3(  0.0f, 0.0f,  70.0f)  // Slot 4: Deep Center Tail
        ];

        private static readonly Vector3[] SpearheadColumnOffsets =
        [
            new Vector3( 0.0f, 0.0f,  35.0f),  // Slot 0
            new Vector3( 0.0f, 0.0f,  70.0f),  // Slot 1
            new Vector3( 0.0f, 0.0f, 105.0f),  // Slot 2
            new Vector3( 0.0f, 0.0f, 140.0f),  // Slot 3
            new Vector3( 0.0f, 0.0f, 175.0f)   // Slot 4
        ];

        /// <summary>
        /// Unknown geometries fall back to DeltaWedge slots, even though the buff calculation gives
        /// them neutral modifiers.
        /// </summary>
        public static ReadOnlySpan<Vector3> GetOffsets(TacticalFormationGeometry geometry) => geometry switch
        {
            TacticalFormationGeometry.DeltaWedge => DeltaWedgeOffsets,
            TacticalFormationGeometry.EchelonRight => EchelonRightOffsets,
            TacticalFormationGeometry.WallAbreast => WallAbreastOffsets,
            TacticalFormationGeometry.DiamondBox => DiamondBoxOffsets,
            TacticalFormationGeometry.SpearheadColumn => SpearheadColumnOffsets,
            _ => DeltaWedgeOffsets
        };

        public static Vector3 GetSlotOffset(TacticalFormationGeometry geometry, int slotIndex)
        {
            ReadOnlySpan<Vector3> offsets = GetOffsets(geometry);
            // The uint cast rejects negative indexes in the same comparison; any slot that is out
            // of range returns a zero offset.
            return (uint)slotIndex < (uint)offsets.Length ? offsets[slotIndex] : Vector3.Zero;
        }
    }
}
