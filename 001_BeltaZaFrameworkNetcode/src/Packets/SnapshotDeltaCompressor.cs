/*
 * Builds sparse per-entity updates by comparing a current snapshot with a baseline snapshot and
 * recording which field groups moved beyond fixed tolerances. Compress calls ComputeDeltaFlags,
 * which combines a mask from position and orientation checks with the three private group checks,
 * and then copies only the flagged groups into a DeltaSnapshotPacket. Decompress reverses this,
 * taking flagged groups from the packet and everything else from the baseline. For a round trip to
 * work, the receiver must hold the same baseline the sender compared against, because unflagged
 * fields are rebuilt from it.
 */
using System;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace BeltaZa.Framework.Netcode.Packets;

/// <summary>
/// Delta Snapshot Compressor compares full entity snapshot frames against reference baselines
/// to generate highly compressed sparse updates, extracting only fields that exceeded mathematical tolerances.
/// </summary>
public static class SnapshotDeltaCompressor
{
    /// <summary>
    /// Position and velocity limits are squared distances, so they match distances of 0.001 and
    /// 0.01. FloatTolerance is an absolute difference. QuatDotTolerance is a lower bound on the
    /// absolute quaternion dot product.
    /// </summary>
    private const float PositionToleranceSq = 1e-06f;
    private const float VelocityToleranceSq = 0.0001f;
    private const float FloatTolerance = 0.001f;
    private const float QuatDotTolerance = 0.99999f;

    /// <summary>
    /// Compresses the delta between two snapshot frames into a structured sparse packet.
    /// </summary>
    public static DeltaSnapshotPacket Compress(in EntityKinematicsSnapshot current, in EntityKinematicsSnapshot baseline)
    {
        // Each group is judged against the baseline, not against the last value sent. Drift below
        // tolerance is therefore dropped, and the receiver keeps the baseline value.
        var changedFields = ComputeDeltaFlags(in current, in baseline);

        // The third argument records the baseline's tick so the receiver can find the matching
        // baseline. Unflagged groups are filled with zero, identity, false or 0. These
        // placeholders carry no state and are replaced by baseline values in Decompress.
        return new DeltaSnapshotPacket(
            current.EntityId,
            current.ServerTick,
            baseline.ServerTick,
            changedFields,
            PickVector3(changedFields, SnapshotDeltaMask.Position, current.Position, Vector3.Zero),
            PickQuaternion(changedFields, SnapshotDeltaMask.Orientation, current.Orientation, Quaternion.Identity),
            PickVector3(changedFields, SnapshotDeltaMask.LinearVelocity, current.LinearVelocity, Vector3.Zero),
            PickVector3(changedFields, SnapshotDeltaMask.AngularVelocity, current.AngularVelocity, Vector3.Zero),
            PickFloat(changedFields, SnapshotDeltaMask.Speed, current.SpeedMetersPerSec, 0f),
            PickFloat(changedFields, SnapshotDeltaMask.SpecificEnergy, current.SpecificEnergy, 0f),
            PickFloat(changedFields, SnapshotDeltaMask.Shield, current.ShieldPoints, 0f),
            PickFloat(changedFields, SnapshotDeltaMask.Shield, current.MaxShieldPoints, 0f),
            PickFloat(changedFields, SnapshotDeltaMask.Hull, current.HullIntegrity, 0f),
            PickFloat(changedFields, SnapshotDeltaMask.Hull, current.MaxHullIntegrity, 0f),
            PickBool(changedFields, SnapshotDeltaMask.Tactical, current.HasShieldGateActive),
            PickBool(changedFields, SnapshotDeltaMask.Tactical, current.IsInvulnerable),
            PickByte(changedFields, SnapshotDeltaMask.Tactical, current.TacticalStateId),
            PickByte(changedFields, SnapshotDeltaMask.Tactical, current.FactionId)
        );
    }

    /// <summary>
    /// Reconstructs a full entity state snapshot by applying a compressed delta packet onto a reference baseline.
    /// </summary>
    public static EntityKinematicsSnapshot Decompress(in DeltaSnapshotPacket delta, in EntityKinematicsSnapshot baseline)
    {
        // Entity id and tick come from the delta. The baseline supplies only the values for groups
        // whose bit is clear.
        var flags = delta.ChangedFields;

        // One flag can cover several fields. Shield restores both shield values, Hull restores
        // both hull values, and Tactical restores all four tactical fields together.
        return new EntityKinematicsSnapshot(
            delta.EntityId,
            delta.ServerTick,
            PickVector3(flags, SnapshotDeltaMask.Position, delta.Position, baseline.Position),
            PickQuaternion(flags, SnapshotDeltaMask.Orientation, delta.Orientation, baseline.Orientation),
            PickVector3(flags, SnapshotDeltaMask.LinearVelocity, delta.LinearVelocity, baseline.LinearVelocity),
            PickVector3(flags, SnapshotDeltaMask.AngularVelocity, delta.AngularVelocity, baseline.AngularVelocity),
            PickFloat(flags, SnapshotDeltaMask.Speed, delta.SpeedMetersPerSec, baseline.SpeedMetersPerSec),
            PickFloat(flags, SnapshotDeltaMask.SpecificEnergy, delta.SpecificEnergy, baseline.SpecificEnergy),
            PickFloat(flags, SnapshotDeltaMask.Shield, delta.ShieldPoints, baseline.ShieldPoints),
            PickFloat(flags, SnapshotDeltaMask.Shield, delta.MaxShieldPoints, baseline.MaxShieldPoints),
            PickFloat(flags, SnapshotDeltaMask.Hull, delta.HullIntegrity, baseline.HullIntegrity),
            PickFloat(flags, SnapshotDeltaMask.Hull, delta.MaxHullIntegrity, baseline.MaxHullIntegrity),
            PickBool(flags, SnapshotDeltaMask.Tactical, delta.HasShieldGateActive, baseline.HasShieldGateActive),
            PickBool(flags, SnapshotDeltaMask.Tactical, delta.IsInvulnerable, baseline.IsInvulnerable),
            PickByte(flags, SnapshotDeltaMask.Tactical, delta.TacticalStateId, baseline.TacticalStateId),
            PickByte(flags, SnapshotDeltaMask.Tactical, delta.FactionId, baseline.FactionId)
        );
    }

    /// <summary>
    /// Calculates delta flags between two state frames by performing squared distance and absolute tolerance comparisons.
    /// </summary>
    public static SnapshotDeltaMask ComputeDeltaFlags(in EntityKinematicsSnapshot current, in EntityKinematicsSnapshot baseline)
    {
        var mask = SnapshotDeltaMask.None;

        // Example: a move of 0.002 along x gives a squared distance of 4e-06, which is above
        // 1e-06, so Position is flagged. A move of 0.0005 gives 2.5e-07 and is not flagged.
        if (Vector3.DistanceSquared(current.Position, baseline.Position) > PositionToleranceSq)
            mask |= SnapshotDeltaMask.Position;

        // The absolute value is taken because q and -q describe the same rotation. Their dot
        // product is -1, its absolute value is 1, and no change is flagged. If the dot product is
        // NaN, the comparison is false and the flag stays clear.
        if (MathF.Abs(Quaternion.Dot(current.Orientation, baseline.Orientation)) < QuatDotTolerance)
            mask |= SnapshotDeltaMask.Orientation;

        // The group checks set disjoint bits, so the order of these OR steps does not change the
        // result.
        mask |= CheckKinematicsDiff(in current, in baseline);
        mask |= CheckVitalsDiff(in current, in baseline);
        mask |= CheckTacticalDiff(in current, in baseline);

        return mask;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static SnapshotDeltaMask CheckKinematicsDiff(in EntityKinematicsSnapshot current, in EntityKinematicsSnapshot baseline)
    {
        var mask = SnapshotDeltaMask.None;

        if (Vector3.DistanceSquared(current.LinearVelocity, baseline.LinearVelocity) > VelocityToleranceSq)
            mask |= SnapshotDeltaMask.LinearVelocity;

        if (Vector3.DistanceSquared(current.AngularVelocity, baseline.AngularVelocity) > VelocityToleranceSq)
            mask |= SnapshotDeltaMask.AngularVelocity;

        // Example: speeds of 10.0005 and 10.0 differ by 0.0005, which does not exceed 0.001. Speed
        // is not flagged and decompresses as 10.0.
        if (MathF.Abs(current.SpeedMetersPerSec - baseline.SpeedMetersPerSec) > FloatTolerance)
            mask |= SnapshotDeltaMask.Speed;

        if (MathF.Abs(current.SpecificEnergy - baseline.SpecificEnergy) > FloatTolerance)
            mask |= SnapshotDeltaMask.SpecificEnergy;

        return mask;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static SnapshotDeltaMask CheckVitalsDiff(in EntityKinematicsSnapshot current, in EntityKinematicsSnapshot baseline)
    {
        var mask = SnapshotDeltaMask.None;

        // A change in either the current or the maximum value flags the whole group, so both
        // values travel together whenever one of them changes.
        if (MathF.Abs(current.ShieldPoints - baseline.ShieldPoints) > FloatTolerance ||
            MathF.Abs(current.MaxShieldPoints - baseline.MaxShieldPoints) > FloatTolerance)
        {
            mask |= SnapshotDeltaMask.Shield;
        }

        if (MathF.Abs(current.HullIntegrity - baseline.HullIntegrity) > FloatTolerance ||
            MathF.Abs(current.MaxHullIntegrity - baseline.MaxHullIntegrity) > FloatTolerance)
        {
            mask |= SnapshotDeltaMask.Hull;
        }

        return mask;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static SnapshotDeltaMask CheckTacticalDiff(in EntityKinematicsSnapshot current, in EntityKinematicsSnapshot baseline)
    {
        // Exact comparison is used here because these fields are bools and bytes. Any single
        // difference sends all four tactical fields.
        return (current.HasShieldGateActive != baseline.HasShieldGateActive ||
                current.IsInvulnerable != baseline.IsInvulnerable ||
                current.TacticalStateId != baseline.TacticalStateId ||
                current.FactionId != baseline.FactionId)
            ? SnapshotDeltaMask.Tactical
            : SnapshotDeltaMask.None;
    }

    /// <summary>
    /// Every Pick helper returns value when any bit of flag is set in mask, and fallback otherwise.
    /// Compress passes placeholder fallbacks, while Decompress passes baseline fields.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static Vector3 PickVector3(SnapshotDeltaMask mask, SnapshotDeltaMask flag, Vector3 value, Vector3 fallback)
        => (mask & flag) != 0 ? value : fallback;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static Quaternion PickQuaternion(SnapshotDeltaMask mask, SnapshotDeltaMask flag, Quaternion value, Quaternion fallback)
        => (mask & flag) != 0 ? value : fallback;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static float PickFloat(SnapshotDeltaMask mask, SnapshotDeltaMask flag, float value, float fallback)
        => (mask & flag) != 0 ? value : fallback;

    /// <summary>
    /// The default fallback of false is what Compress relies on, since it passes no fallback for
    /// the tactical bools. PickByte's default of 0 works the same way for the tactical bytes.
    /// </summary>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static bool PickBool(SnapshotDeltaMask mask, SnapshotDeltaMask flag, bool value, bool fallback = false)
        => (mask & flag) != 0 ? value : fallback;

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static byte PickByte(SnapshotDeltaMask mask, SnapshotDeltaMask flag, byte value, byte fallback = 0)
        => (mask & flag) != 0 ? value : fallback;
}
