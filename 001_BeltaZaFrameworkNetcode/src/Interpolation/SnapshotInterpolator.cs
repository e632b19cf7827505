/*
 * Keeps one entity's server snapshots in a ring buffer keyed by server tick and turns them into a
 * render-time state. PushSnapshot stores each snapshot and widens the oldest and newest tick
 * bounds. TrySample looks for a snapshot at or up to 16 ticks before the render tick, then for the
 * next stored one up to 16 ticks after it. It blends the two with a Hermite position curve and
 * slerp or lerp for the rest, or extrapolates linearly from the single earlier snapshot. With no
 * earlier snapshot, it shows a bounding snapshot unchanged. Reset empties everything, and
 * TrySample fails until the next push.
 */
using System.Numerics;
using BeltaZa.Framework.Netcode.Packets;

namespace BeltaZa.Framework.Netcode.Interpolation;

public sealed class SnapshotInterpolator
{
    /// <summary>
    /// One tick is 1/60 s; tick gaps are converted to seconds with this so per-second velocities
    /// can be applied.
    /// </summary>
    private const float FixedDeltaSeconds = 1.0f / 60.0f;
    /// <summary>
    /// Both searches stop after this many ticks, so a larger gap between snapshots counts as no
    /// snapshot.
    /// </summary>
    private const int MaxSearchWindowTicks = 16;
    /// <summary>
    /// At 60 ticks per second this caps projection at 15 ticks past the last snapshot.
    /// </summary>
    private const float MaxExtrapolationSeconds = 0.25f;

    private readonly TickRingBuffer<EntityKinematicsSnapshot> _buffer;
    private readonly uint _entityId;
    /// <summary>
    /// Only PushSnapshot widens these bounds; only Reset clears them.
    /// </summary>
    private uint _newestTick;
    private uint _oldestTick;
    private bool _hasSnapshots;

    public SnapshotInterpolator(uint entityId, int bufferCapacity = 64)
    {
        _entityId = entityId;
        _buffer = new TickRingBuffer<EntityKinematicsSnapshot>(bufferCapacity);
    }

    public uint NewestTick => _newestTick;

    public void PushSnapshot(in EntityKinematicsSnapshot snapshot)
    {
        // The first snapshot after construction or Reset sets both bounds.
        if (!_hasSnapshots)
        {
            _oldestTick = snapshot.ServerTick;
            _newestTick = snapshot.ServerTick;
            _hasSnapshots = true;
        }
        else
        {
            if (snapshot.ServerTick > _newestTick) _newestTick = snapshot.ServerTick;
            if (snapshot.ServerTick < _oldestTick) _oldestTick = snapshot.ServerTick;
        }

        _buffer.Write(snapshot.ServerTick, snapshot);
    }

    /// <summary>
    /// Returns false only when no usable snapshot exists; otherwise interpolates, extrapolates, or
    /// falls back to the newest or oldest snapshot.
    /// </summary>
    public bool TrySample(uint renderTick, float subTickAlpha, out InterpolatedEntityState state)
    {
        if (!_hasSnapshots)
        {
            state = default;
            return false;
        }

        // For example, render tick 100 with alpha 0.5 gives 100.5; clamping keeps the target
        // inside [renderTick, renderTick + 1].
        float exactTick = renderTick + System.Math.Clamp(subTickAlpha, 0f, 1f);
        // The render tick itself is tried first, so an exact match becomes the start point.
        bool hasA = TryFindSnapshotBefore(renderTick, out var snapA);

        if (!hasA)
        {
            // When nothing lies at or shortly before the render tick, the newest buffered snapshot
            // (if the render tick is past it) or else the oldest is shown as is, unprojected.
            uint fallbackTick = renderTick > _newestTick ? _newestTick : _oldestTick;
            if (_buffer.TryRead(fallbackTick, out var fallback))
            {
                state = CreateFromSnapshot(fallback, isExtrapolated: false);
                return true;
            }
            state = default;
            return false;
        }

        // The search starts from A's tick, not the render tick, so B is the first stored snapshot
        // after A.
        if (TryFindSnapshotAfter(snapA.ServerTick, out var snapB))
        {
            state = InterpolateBetween(snapA, snapB, exactTick);
            return true;
        }

        state = ExtrapolateFrom(snapA, exactTick);
        return true;
    }

    public void Reset()
    {
        _buffer.Clear();
        _hasSnapshots = false;
        _newestTick = 0;
        _oldestTick = 0;
    }

    /// <summary>
    /// Tries targetTick, then targetTick - 1, and so on, 17 candidates in all.
    /// </summary>
    private bool TryFindSnapshotBefore(uint targetTick, out EntityKinematicsSnapshot result)
    {
        for (int i = 0; i <= MaxSearchWindowTicks; i++)
        {
            // Stops before subtracting past zero; for target 3 the loop ends at i = 4 instead of
            // wrapping to a huge tick.
            if (targetTick < (uint)i) break;
            uint candidateTick = targetTick - (uint)i;
            if (_buffer.TryRead(candidateTick, out result)) return true;
        }
        result = default;
        return false;
    }

    private bool TryFindSnapshotAfter(uint tickA, out EntityKinematicsSnapshot result)
    {
        for (int i = 1; i <= MaxSearchWindowTicks; i++)
        {
            uint candidateTick = tickA + (uint)i;
            if (_buffer.TryRead(candidateTick, out result)) return true;
        }
        result = default;
        return false;
    }

    private InterpolatedEntityState InterpolateBetween(
        in EntityKinematicsSnapshot snapA,
        in EntityKinematicsSnapshot snapB,
        float targetTick)
    {
        float tickDiff = snapB.ServerTick - snapA.ServerTick;
        // Example: A = 100, B = 104, target 101.5 gives (101.5 - 100) / 4 = 0.375; the guard
        // avoids dividing by zero.
        float alpha = tickDiff > 0.0001f ? System.Math.Clamp((targetTick - snapA.ServerTick) / tickDiff, 0f, 1f) : 0f;

        // Alpha is normalized to 0..1, so velocities are scaled by the gap in seconds (4 ticks is
        // about 0.067 s) to form curve tangents.
        Vector3 hermiteCubicPosition = CalculateHermiteCubic(
            snapA.Position, snapA.LinearVelocity,
            snapB.Position, snapB.LinearVelocity,
            alpha,
            tickDiff * FixedDeltaSeconds);

        var orientation = Quaternion.Slerp(snapA.Orientation, snapB.Orientation, alpha);
        var velocity = Vector3.Lerp(snapA.LinearVelocity, snapB.LinearVelocity, alpha);
        float speed = float.Lerp(snapA.SpeedMetersPerSec, snapB.SpeedMetersPerSec, alpha);
        float shields = float.Lerp(snapA.ShieldPoints, snapB.ShieldPoints, alpha);
        float hull = float.Lerp(snapA.HullIntegrity, snapB.HullIntegrity, alpha);

        return new InterpolatedEntityState(
            EntityId: _entityId,
            Position: hermiteCubicPosition,
            Orientation: orientation,
            LinearVelocity: velocity,
            SpeedMetersPerSec: speed,
            ShieldPoints: shields,
            HullIntegrity: hull,
            IsExtrapolated: false);
    }

    private InterpolatedEntityState ExtrapolateFrom(in EntityKinematicsSnapshot snapA, float targetTick)
    {
        // Example: A = 100 and target 110.5 give 10.5 / 60 = 0.175 s; a 20-tick gap gives 0.333 s,
        // which is capped to 0.25.
        float elapsedSeconds = MathF.Max(0f, (targetTick - snapA.ServerTick) * FixedDeltaSeconds);
        float clampedElapsed = MathF.Min(elapsedSeconds, MaxExtrapolationSeconds);

        // Only position moves; orientation and the other values stay as they were at A.
        Vector3 advancedPosition = snapA.Position + snapA.LinearVelocity * clampedElapsed;

        return new InterpolatedEntityState(
            EntityId: _entityId,
            Position: advancedPosition,
            Orientation: snapA.Orientation,
            LinearVelocity: snapA.LinearVelocity,
            SpeedMetersPerSec: snapA.SpeedMetersPerSec,
            ShieldPoints: snapA.ShieldPoints,
            HullIntegrity: snapA.HullIntegrity,
            IsExtrapolated: true);
    }

    /// <summary>
    /// Cubic Hermite basis: t = 0 returns p0 and t = 1 returns p1, with the curve leaving and
    /// arriving along the scaled velocities.
    /// </summary>
    private static Vector3 CalculateHermiteCubic(
        Vector3 p0, Vector3 v0,
        Vector3 p1, Vector3 v1,
        float t, float dt)
    {
        float t2 = t * t;
        float t3 = t2 * t;
        float h00 = 2f * t3 - 3f * t2 + 1f;
        float h10 = t3 - 2f * t2 + t;
        float h01 = -2f * t3 + 3f * t2;
        float h11 = t3 - t2;
        return (h00 * p0) + (h10 * v0 * dt) + (h01 * p1) + (h11 * v1 * dt);
    }

    private InterpolatedEntityState CreateFromSnapshot(in EntityKinematicsSnapshot s, bool isExtrapolated)
    {
        return new InterpolatedEntityState(
            _entityId,
            s.Position,
            s.Orientation,
            s.LinearVelocity,
            s.SpeedMetersPerSec,
            s.ShieldPoints,
            s.HullIntegrity,
            isExtrapolated);
    }
}
