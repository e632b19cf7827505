// A short tour of the framework libraries: each call runs on the seed, latency (ms) and packet loss
// given on the command line and prints what it computed.
// Usage: dotnet run --project examples/PeldaTor.Examples -- [seed] [latencyMs] [lossRatio]
using System.Globalization;
using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.Framework.Netcode;
using BeltaZa.Framework.Netcode.Interpolation;
using BeltaZa.Framework.Netcode.LagCompensation;
using BeltaZa.Framework.Netcode.Packets;
using BeltaZa.Framework.Netcode.Simulation;
using MemoryPack;

ulong seed = args.Length > 0 ? ulong.Parse(args[0], CultureInfo.InvariantCulture) : 1337UL;
float latencyMs = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 80f;
float lossRatio = args.Length > 2 ? float.Parse(args[2], CultureInfo.InvariantCulture) : 0.05f;
Console.WriteLine($"seed {seed}, latency {latencyMs} ms, loss {lossRatio:P0}");

// Math
var rng = Xoroshiro128StarStar.Create(seed);
float accuracy = rng.NextSingle(0f, 2000f);
float evasion = rng.NextSingle(0f, 2000f);
Console.WriteLine($"[combat] accuracy {accuracy:F0} vs evasion {evasion:F0}: hit chance {CombatMath.CalculateHitProbability(accuracy, evasion):P1}");
float pierce = CombatMath.CalculateEffectivePierce(accuracy, evasion);
Console.WriteLine($"[combat] 100 raw damage against defence {evasion:F0}, pierce {pierce:F2}: {CombatMath.CalculateMitigatedDamage(100f, evasion, pierce):F1}");
Console.WriteLine($"[deterministic] move 0 -> 10 by 3: {DeterministicMath.MoveTowards(0f, 10f, 3f)}");

var targetPosition = new Vector3(rng.NextSingle(-200f, 200f), 0f, -800f);
var targetVelocity = new Vector3(rng.NextSingle(-150f, 150f), 0f, 0f);
if (LeadTargetPredictor.TryPredictLeadIntercept(Vector3.Zero, targetPosition, targetVelocity, 900f, out Vector3 lead, out float leadTime))
{
    Console.WriteLine($"[lead] target {targetPosition} moving {targetVelocity}: aim at {lead} ({leadTime:F3} s)");
}
PredictiveBallisticsSolver.TryCalculateIntercept(Vector3.Zero, Vector3.Zero, targetPosition, targetVelocity, 900f, out Vector3 aim, out _, out _);
Console.WriteLine($"[ballistics] aim {aim}, clamped to a 10 degree cone: {PredictiveBallisticsSolver.ClampAimDirectionToCone(-Vector3.UnitZ, aim, MathF.PI / 18f)}");

var pid = PidState.Zero;
float rate = 0f;
for (int tick = 0; tick < 30; tick++)
{
    rate += PidController.Step(PidConfig.DefaultPitchYaw, ref pid, 1f, rate, 1f / 60f) / 60f;
}
Console.WriteLine($"[pid] pitch rate after 30 ticks towards 1 rad/s: {rate:F3}");
float stick = rng.NextSingle(-1f, 1f);
Console.WriteLine($"[axis] raw {stick:F3} -> {AnalogAxisMapper.MapAxis(stick, sensitivityExponent: 2f):F3} (exponent 2)");
var box = new OrientedBoundingBox(new Vector3(0, 0, -50), new Vector3(2, 2, 6), Quaternion.CreateFromAxisAngle(Vector3.UnitY, rng.NextSingle(0f, MathF.PI)));
Console.WriteLine($"[obb] ray down -Z hits the rotated box: {box.IntersectsRay(Vector3.Zero, -Vector3.UnitZ, out float boxDistance)} at {boxDistance:F2} m");

// Netcode
var baseline = new EntityKinematicsSnapshot(1, 100, Vector3.Zero, Quaternion.Identity, new Vector3(60, 0, 0), Vector3.Zero, 60f, 50f, 100f, 100f, 200f, 200f, false, false, 0, 1);
var current = baseline with { ServerTick = 106, Position = new Vector3(6, 0, 0), ShieldPoints = 100f - rng.NextSingle(0f, 100f) };
DeltaSnapshotPacket delta = SnapshotDeltaCompressor.Compress(current, baseline);
byte[] wire = MemoryPackSerializer.Serialize(delta);
var received = MemoryPackSerializer.Deserialize<DeltaSnapshotPacket>(wire);
Console.WriteLine($"[delta] changed {delta.ChangedFields}, {wire.Length} bytes on the wire, rebuilt shield {SnapshotDeltaCompressor.Decompress(received, baseline).ShieldPoints:F1}");

var faults = new NetworkFaultSimulator<EntityKinematicsSnapshot>(256, new NetworkFaultProfile(latencyMs, latencyMs / 4f, lossRatio), seed);
var interpolator = new SnapshotInterpolator(1);
var arrived = new EntityKinematicsSnapshot[256];
int sent = 0, delivered = 0;
for (uint tick = 100; tick < 220; tick++)
{
    if (tick % 3 == 0 && tick < 180)
    {
        faults.Enqueue(tick, baseline with { ServerTick = tick, Position = new Vector3(tick - 100, 0, 0) });
        sent++;
    }
    int count = faults.DequeueReady(tick, arrived);
    for (int i = 0; i < count; i++) interpolator.PushSnapshot(arrived[i]);
    delivered += count;
}
Console.WriteLine($"[faults] sent {sent}, delivered {delivered} (with loss and duplicates)");
if (interpolator.TrySample(150, 0.5f, out InterpolatedEntityState state))
{
    Console.WriteLine($"[interpolation] tick 150.5: x = {state.Position.X:F2} (extrapolated: {state.IsExtrapolated})");
}

var history = new WorldHistoryRingBuffer();
uint rendered = 100 - (uint)MathF.Round(latencyMs * 0.06f);
for (uint tick = 80; tick <= 100; tick++)
{
    history.RecordTick(tick, new[] { new HistoricalHitboxSnapshot(2, tick, new Vector3(tick - (float)rendered, 0, -50), Quaternion.Identity, 1.5f, -Vector3.UnitZ) });
}
bool hit = LagCompensatedRaycastValidator.TryValidateHit(100, rendered, Vector3.Zero, -Vector3.UnitZ, 500f, 2, history, out Vector3 impact, out _);
Console.WriteLine($"[lag compensation] shot seen at tick {rendered} (rewind clamped to {WorldHistoryRingBuffer.ClampRewindTick(100, rendered)}): hit {hit} at {impact}");

var ring = new TickRingBuffer<float>(8);
for (uint tick = 0; tick < 12; tick++) ring.Write(tick, tick * 1.5f);
Console.WriteLine($"[ring] tick 2 kept: {ring.TryRead(2, out _)}, tick 11 = {(ring.TryRead(11, out float v) ? v : float.NaN)}");
