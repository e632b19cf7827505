/*
 * Exercises the netcode layer with xUnit facts: MemoryPack round trips of packets, delta
 * compression against a baseline snapshot, snapshot interpolation with capped extrapolation,
 * lag-compensated raycasts against a recorded hitbox history, a fault simulator that delays, drops
 * and duplicates packets, and a tick-indexed ring buffer. Each fact builds its own objects, so no
 * state carries between facts.
 */
using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.Framework.Netcode;
using BeltaZa.Framework.Netcode.Interpolation;
using BeltaZa.Framework.Netcode.LagCompensation;
using BeltaZa.Framework.Netcode.Packets;
using BeltaZa.Framework.Netcode.Simulation;
using MemoryPack;

namespace PeldaTor.Tests.Framework;

public class NetcodeTests
{
    /// <summary>
    /// Shared snapshot builder: only tick, position, velocity and shield vary, the velocity's
    /// length fills the slot after the angular vector, and other fields are changed with `with`
    /// expressions.
    /// </summary>
    private static EntityKinematicsSnapshot Snapshot(uint tick, Vector3 position, Vector3 velocity, float shield = 100f) =>
        new(7, tick, position, Quaternion.Identity, velocity, Vector3.Zero, velocity.Length(), 50f, shield, 100f, 200f, 200f, false, false, 0, 1);

    [Fact]
    public void Packets_round_trip_through_MemoryPack()
    {
        // Tick 12 against a tick-10 baseline with only the position moved, so the packet carries a
        // partial field set.
        var delta = SnapshotDeltaCompressor.Compress(Snapshot(12, new Vector3(1, 2, 3), Vector3.UnitX), Snapshot(10, Vector3.Zero, Vector3.UnitX));
        // Assert.Equal compares the packet before and after a serialize/deserialize trip.
        Assert.Equal(delta, MemoryPackSerializer.Deserialize<DeltaSnapshotPacket>(MemoryPackSerializer.Serialize(delta)));

        var world = new WorldTickSnapshot(12, 10, new[] { Snapshot(12, Vector3.One, Vector3.Zero) },
            new[] { new CombatEventPacket(1, 12, 2, 7, Vector3.One, 30f, 10f, 20f, 0, true, false, false, false) });
        var back = MemoryPackSerializer.Deserialize<WorldTickSnapshot>(MemoryPackSerializer.Serialize(world));
        // Entities and Events are read through Span, so their first elements are compared rather
        // than the containers.
        Assert.Equal(world.Entities.Span[0], back.Entities.Span[0]);
        Assert.Equal(world.Events.Span[0], back.Events.Span[0]);

        // One string field is empty, so an empty text also goes through the serializer.
        var chat = new ChatMessagePacket(9, 3, "Vex", 1, 0, 0, "", 2, 1700000000, "o7");
        Assert.Equal(chat, MemoryPackSerializer.Deserialize<ChatMessagePacket>(MemoryPackSerializer.Serialize(chat)));
    }

    [Fact]
    public void Delta_compression_sends_only_changed_fields_and_rebuilds_the_snapshot()
    {
        var baseline = Snapshot(10, Vector3.Zero, Vector3.UnitX);
        var current = Snapshot(12, new Vector3(5, 0, 0), Vector3.UnitX, shield: 40f);

        DeltaSnapshotPacket delta = SnapshotDeltaCompressor.Compress(current, baseline);
        // Position moved and shield fell from 100 to 40; velocity and the other fields match, so
        // only these two bits are set.
        Assert.Equal(SnapshotDeltaMask.Position | SnapshotDeltaMask.Shield, delta.ChangedFields);
        Assert.Equal(10u, delta.BaselineTick);
        // Velocity matches the baseline, so the packet leaves that field at zero instead of UnitX.
        Assert.Equal(Vector3.Zero, delta.LinearVelocity);

        // Decompress fills the unmarked fields from the baseline and rebuilds the current snapshot
        // exactly.
        Assert.Equal(current, SnapshotDeltaCompressor.Decompress(delta, baseline));
        // A 0.0005 shift along X sets no Position bit, so changes that small count as unchanged.
        Assert.Equal(SnapshotDeltaMask.None, SnapshotDeltaCompressor.ComputeDeltaFlags(baseline, baseline with { Position = new Vector3(0.0005f, 0, 0) }));
        // A faction change is reported under the Tactical bit.
        Assert.Equal(SnapshotDeltaMask.Tactical, SnapshotDeltaCompressor.ComputeDeltaFlags(baseline with { FactionId = 2 }, baseline));
    }

    [Fact]
    public void Interpolator_blends_between_snapshots_and_caps_extrapolation()
    {
        var interpolator = new SnapshotInterpolator(7);
        // An interpolator with no snapshots cannot sample.
        Assert.False(interpolator.TrySample(100, 0f, out _));

        interpolator.PushSnapshot(Snapshot(104, new Vector3(4, 0, 0), Vector3.Zero, shield: 0f));
        // Pushed after tick 104, so snapshots need not arrive in tick order.
        interpolator.PushSnapshot(Snapshot(100, Vector3.Zero, Vector3.Zero, shield: 100f));
        // Tick 102 is halfway between 100 and 104: position 0→4 gives 2 and shield 100→0 gives 50.
        Assert.True(interpolator.TrySample(102, 0f, out InterpolatedEntityState mid));
        Assert.False(mid.IsExtrapolated);
        Assert.Equal(2f, mid.Position.X, 3);
        Assert.Equal(50f, mid.ShieldPoints, 3);

        // Past the newest snapshot it projects along the velocity, at most 0.25 s (15 m at 60 m/s).
        interpolator.PushSnapshot(Snapshot(110, Vector3.Zero, new Vector3(60, 0, 0)));
        Assert.True(interpolator.TrySample(112, 0f, out InterpolatedEntityState twoTicks) && twoTicks.IsExtrapolated);
        // Two ticks at 60 m/s give 2 m, so one tick is 1/60 s here.
        Assert.Equal(2f, twoTicks.Position.X, 3);
        // Tick 126 is 16 ticks past 110, about 0.27 s, over the 0.25 s cap.
        Assert.True(interpolator.TrySample(126, 0f, out InterpolatedEntityState capped));
        Assert.Equal(15f, capped.Position.X, 3);

        // Nothing within 16 ticks before the render tick: the newest snapshot is shown as is.
        Assert.True(interpolator.TrySample(200, 0f, out InterpolatedEntityState late));
        // Tick 200 is 90 ticks past the newest snapshot, so no extrapolation is applied.
        Assert.False(late.IsExtrapolated);
        Assert.Equal(Vector3.Zero, late.Position);
    }

    [Fact]
    public void Lag_compensated_raycast_hits_where_the_target_was_when_the_client_saw_it()
    {
        var history = new WorldHistoryRingBuffer(capacity: 64);
        // Eleven ticks, 90 to 100, all fit in 64 slots.
        for (uint tick = 90; tick <= 100; tick++)
        {
            // The target slides along +X one metre a tick, 50 m ahead.
            history.RecordTick(tick, new[] { new HistoricalHitboxSnapshot(7, tick, new Vector3(tick - 95f, 0, -50), Quaternion.Identity, 1f, -Vector3.UnitZ) });
        }

        // The client saw tick 95, when the target crossed the boresight; now it is 5 m to the side.
        Assert.True(LagCompensatedRaycastValidator.TryValidateHit(100, 95, Vector3.Zero, -Vector3.UnitZ, 500f, 7, history, out Vector3 impact, out float distance));
        // At tick 95 the target's centre is at z = -50 and its size argument is 1, so the ray
        // meets it 49 m out.
        Assert.Equal(49f, distance, 3);
        Assert.Equal(-49f, impact.Z, 3);
        // At tick 100 the target sits 5 m off the ray.
        Assert.False(LagCompensatedRaycastValidator.TryValidateHit(100, 100, Vector3.Zero, -Vector3.UnitZ, 500f, 7, history, out _, out _));
        // A 20 m range falls short of the 49 m hit.
        Assert.False(LagCompensatedRaycastValidator.TryValidateHit(100, 95, Vector3.Zero, -Vector3.UnitZ, 20f, 7, history, out _, out _));
    }

    [Fact]
    public void Lag_compensation_clamps_the_rewind_and_misses_on_an_empty_history()
    {
        // Requested tick 10 is held to 88, twelve ticks behind 100; a future tick 150 drops to
        // 100; near zero the unsigned result stays 0.
        Assert.Equal(88u, WorldHistoryRingBuffer.ClampRewindTick(100, 10));
        Assert.Equal(100u, WorldHistoryRingBuffer.ClampRewindTick(100, 150));
        Assert.Equal(0u, WorldHistoryRingBuffer.ClampRewindTick(5, 0));

        // Default capacity with nothing recorded.
        var empty = new WorldHistoryRingBuffer();
        Assert.False(LagCompensatedRaycastValidator.TryValidateHit(100, 95, Vector3.Zero, -Vector3.UnitZ, 500f, 7, empty, out _, out _));
        Assert.False(LagCompensatedRaycastValidator.TryValidateSubTickHit(100, 95, SubTickFraction.Half, Vector3.Zero, Vector3.Zero, SubTickFraction.Zero,
            -Vector3.UnitZ, 500f, 7, empty, out _, out _));

        // A tick that the ring has since overwritten is gone, not answered with the newer entry.
        var small = new WorldHistoryRingBuffer(capacity: 4, maxEntitiesPerTick: 1);
        small.RecordTick(1, new[] { new HistoricalHitboxSnapshot(7, 1, Vector3.Zero, Quaternion.Identity, 1f, -Vector3.UnitZ) });
        // With capacity 4, tick 5 lands in tick 1's slot.
        small.RecordTick(5, new[] { new HistoricalHitboxSnapshot(7, 5, Vector3.One, Quaternion.Identity, 1f, -Vector3.UnitZ) });
        Assert.False(small.TryGetEntityAtTick(1, 7, out _));
        // No tick 6 exists, yet the half-tick sample succeeds and returns tick 5's position
        // unchanged.
        Assert.True(small.TrySampleEntityAtSubTick(5, SubTickFraction.Half, 7, out HistoricalHitboxSnapshot extrapolated));
        Assert.Equal(Vector3.One, extrapolated.Position);
    }

    [Fact]
    public void Sub_tick_validation_interpolates_the_target_between_ticks()
    {
        var history = new WorldHistoryRingBuffer();
        history.RecordTick(95, new[] { new HistoricalHitboxSnapshot(7, 95, new Vector3(-2, 0, -50), Quaternion.Identity, 0.5f, -Vector3.UnitZ) });
        // The target moves from x = -2 to x = 2 with size 0.5, so it is on the ray only near
        // mid-tick.
        history.RecordTick(96, new[] { new HistoricalHitboxSnapshot(7, 96, new Vector3(2, 0, -50), Quaternion.Identity, 0.5f, -Vector3.UnitZ) });

        Assert.True(LagCompensatedRaycastValidator.TryValidateSubTickHit(100, 95, SubTickFraction.Half, Vector3.Zero, Vector3.Zero, SubTickFraction.Max,
            -Vector3.UnitZ, 500f, 7, history, out _, out float distance));
        // Halfway the centre is at x = 0 and z = -50, so the hit falls between 49 and 50 m.
        Assert.InRange(distance, 49f, 50f);
    }

    [Fact]
    public void Fault_simulator_delays_drops_and_duplicates_by_profile()
    {
        // Eight slots, 100 ms delay, no jitter or loss.
        var ideal = new NetworkFaultSimulator<int>(8, new NetworkFaultProfile(100f, 0f, 0f));
        Span<int> received = stackalloc int[8];
        Assert.True(ideal.Enqueue(10, 42));
        // 100 ms is 6 ticks at 60 Hz.
        Assert.Equal(0, ideal.DequeueReady(15, received));
        // Enqueued at tick 10, the packet is ready at tick 16.
        Assert.Equal(1, ideal.DequeueReady(16, received));
        Assert.Equal(42, received[0]);
        // A delivered packet is not handed out again.
        Assert.Equal(0, ideal.DequeueReady(100, received));

        var lossy = new NetworkFaultSimulator<int>(8, new NetworkFaultProfile(0f, 0f, 1f));
        // Loss ratio 1 drops every packet, and Enqueue reports it with false.
        Assert.False(lossy.Enqueue(0, 1));

        var duplicating = new NetworkFaultSimulator<int>(8, new NetworkFaultProfile(0f, 0f, 0f, DuplicationRatio: 1f));
        Assert.True(duplicating.Enqueue(0, 5));
        // Duplication ratio 1 turns one enqueue into two deliveries.
        Assert.Equal(2, duplicating.DequeueReady(1, received));

        // A full queue refuses the packet.
        var full = new NetworkFaultSimulator<int>(1, NetworkFaultProfile.Ideal);
        Assert.True(full.Enqueue(0, 1));
        Assert.False(full.Enqueue(0, 2));
    }

    [Fact]
    public void TickRingBuffer_reads_back_by_tick_and_forgets_overwritten_ticks()
    {
        var ring = new TickRingBuffer<int>(4);
        ring.Write(3, 30);
        Assert.True(ring.TryRead(3, out int value));
        Assert.Equal(30, value);

        // Tick 7 shares slot 3: the stale tick is gone.
        ring.Write(7, 70);
        Assert.False(ring.TryRead(3, out _));
        Assert.True(ring.TryRead(7, out value));
        Assert.Equal(70, value);

        ring.Clear();
        // Clear forgets every written tick.
        Assert.False(ring.TryRead(7, out _));
        // A capacity of zero is rejected at construction.
        Assert.Throws<ArgumentOutOfRangeException>(() => new TickRingBuffer<int>(0));
    }
}
