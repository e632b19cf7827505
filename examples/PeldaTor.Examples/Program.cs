// A short tour of the framework libraries and of the Core services that the game does not reach: each
// call runs on the seed, latency (ms) and packet loss given on the command line and prints what it
// computed.
// Usage: dotnet run --project examples/PeldaTor.Examples -- [seed] [latencyMs] [lossRatio]
using System.Globalization;
using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.Framework.Netcode;
using BeltaZa.Framework.Netcode.Interpolation;
using BeltaZa.Framework.Netcode.LagCompensation;
using BeltaZa.Framework.Netcode.Packets;
using BeltaZa.Framework.Netcode.Simulation;
using BeltaZa.PeldaTor.Core.Audio.Patterns;
using BeltaZa.PeldaTor.Core.Bonuses;
using BeltaZa.PeldaTor.Core.Chat;
using BeltaZa.PeldaTor.Core.Combat.Balance;
using BeltaZa.PeldaTor.Core.Config;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.LiveOps;
using BeltaZa.PeldaTor.Core.Netcode;
using BeltaZa.PeldaTor.Core.Persistence;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.PvE;
using BeltaZa.PeldaTor.Core.Simulation;
using BeltaZa.PeldaTor.Core.Squadrons;
using BeltaZa.PeldaTor.Core.Squadrons.Comms;
using BeltaZa.PeldaTor.Core.Trading;
using BeltaZa.PeldaTor.Core.Warfare;
using BeltaZa.PeldaTor.Core.Warfare.Balancing;
using BeltaZa.PeldaTor.Core.Warfare.CapitalShips;
using BeltaZa.PeldaTor.Core.Warfare.Siege;
using BeltaZa.PeldaTor.Core.Warfare.Territory;
using BeltaZa.PeldaTor.Core.Zones;
using MemoryPack;

// Arguments are read by position with the invariant culture, so "0.05" parses the same under any
// locale. Any argument left out takes its default (seed 1337, 80 ms, 5 % loss), and one that does
// not parse throws before anything else runs.
ulong seed = args.Length > 0 ? ulong.Parse(args[0], CultureInfo.InvariantCulture) : 1337UL;
float latencyMs = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 80f;
float lossRatio = args.Length > 2 ? float.Parse(args[2], CultureInfo.InvariantCulture) : 0.05f;
Console.WriteLine($"seed {seed}, latency {latencyMs} ms, loss {lossRatio:P0}");

// Math
var rng = Xoroshiro128StarStar.Create(seed);
// Every random value in this part comes from this one seeded generator in draw order. A given seed
// therefore reproduces the whole run, and adding or moving a draw shifts every value drawn after
// it.
float accuracy = rng.NextSingle(0f, 2000f);
float evasion = rng.NextSingle(0f, 2000f);
Console.WriteLine($"[combat] accuracy {accuracy:F0} vs evasion {evasion:F0}: hit chance {CombatMath.CalculateHitProbability(accuracy, evasion):P1}");
// Pierce is derived from the same accuracy and evasion pair, then fed back in with evasion
// standing in as the defence value.
float pierce = CombatMath.CalculateEffectivePierce(accuracy, evasion);
Console.WriteLine($"[combat] 100 raw damage against defence {evasion:F0}, pierce {pierce:F2}: {CombatMath.CalculateMitigatedDamage(100f, evasion, pierce):F1}");
Console.WriteLine($"[deterministic] move 0 -> 10 by 3: {DeterministicMath.MoveTowards(0f, 10f, 3f)}");

// The target is 800 m down -Z with a random sideways offset and sideways speed, and is shot at
// from the origin at 900 m/s. The lead line is printed only when the predictor reports a solution.
var targetPosition = new Vector3(rng.NextSingle(-200f, 200f), 0f, -800f);
var targetVelocity = new Vector3(rng.NextSingle(-150f, 150f), 0f, 0f);
if (LeadTargetPredictor.TryPredictLeadIntercept(Vector3.Zero, targetPosition, targetVelocity, 900f, out Vector3 lead, out float leadTime))
{
    Console.WriteLine($"[lead] target {targetPosition} moving {targetVelocity}: aim at {lead} ({leadTime:F3} s)");
}
// The ballistics solver computes the same intercept, which is then pulled back to at most π/18 rad
// (10°) from straight ahead along -Z.
PredictiveBallisticsSolver.TryCalculateIntercept(Vector3.Zero, Vector3.Zero, targetPosition, targetVelocity, 900f, out Vector3 aim, out _, out _);
Console.WriteLine($"[ballistics] aim {aim}, clamped to a 10 degree cone: {PredictiveBallisticsSolver.ClampAimDirectionToCone(-Vector3.UnitZ, aim, MathF.PI / 18f)}");

var pid = PidState.Zero;
float rate = 0f;
for (int tick = 0; tick < 30; tick++)
{
    // Thirty ticks of 1/60 s make half a second. The controller output is treated as an angular
    // acceleration, so each tick adds output × 1/60 to the rate that the next step measures.
    rate += PidController.Step(PidConfig.DefaultPitchYaw, ref pid, 1f, rate, 1f / 60f) / 60f;
}
Console.WriteLine($"[pid] pitch rate after 30 ticks towards 1 rad/s: {rate:F3}");
float stick = rng.NextSingle(-1f, 1f);
Console.WriteLine($"[axis] raw {stick:F3} -> {AnalogAxisMapper.MapAxis(stick, sensitivityExponent: 2f):F3} (exponent 2)");
// The box sits 50 m down -Z and is turned by a random angle between 0 and π about Y. Its centre
// stays on the ray from the origin down -Z at every angle.
var box = new OrientedBoundingBox(new Vector3(0, 0, -50), new Vector3(2, 2, 6), Quaternion.CreateFromAxisAngle(Vector3.UnitY, rng.NextSingle(0f, MathF.PI)));
Console.WriteLine($"[obb] ray down -Z hits the rotated box: {box.IntersectsRay(Vector3.Zero, -Vector3.UnitZ, out float boxDistance)} at {boxDistance:F2} m");

// Netcode
var baseline = new EntityKinematicsSnapshot(1, 100, Vector3.Zero, Quaternion.Identity, new Vector3(60, 0, 0), Vector3.Zero, 60f, 50f, 100f, 100f, 200f, 200f, false, false, 0, 1);
// At 60 ticks per second, six ticks at the baseline's 60 m/s along X is 6 m, so tick and position
// stay consistent with the baseline velocity. Only those two fields and a random shield value
// differ from the baseline.
var current = baseline with { ServerTick = 106, Position = new Vector3(6, 0, 0), ShieldPoints = 100f - rng.NextSingle(0f, 100f) };
// Compression and decompression use the same baseline, so a receiver can rebuild the snapshot from
// the changed fields only if it holds that baseline too.
DeltaSnapshotPacket delta = SnapshotDeltaCompressor.Compress(current, baseline);
// The packet makes a round trip through MemoryPack bytes. The printed size is therefore the wire
// size, and the rebuilt shield comes from the deserialized copy.
byte[] wire = MemoryPackSerializer.Serialize(delta);
var received = MemoryPackSerializer.Deserialize<DeltaSnapshotPacket>(wire);
Console.WriteLine($"[delta] changed {delta.ChangedFields}, {wire.Length} bytes on the wire, rebuilt shield {SnapshotDeltaCompressor.Decompress(received, baseline).ShieldPoints:F1}");

var faults = new NetworkFaultSimulator<EntityKinematicsSnapshot>(256, new NetworkFaultProfile(latencyMs, latencyMs / 4f, lossRatio), seed);
var interpolator = new SnapshotInterpolator(1);
// The arrival buffer holds 256 snapshots, the same number the fault simulator is built with.
var arrived = new EntityKinematicsSnapshot[256];
int sent = 0, delivered = 0;
for (uint tick = 100; tick < 220; tick++)
{
    // Snapshots go out on every tick divisible by 3 from 102 to 177, 26 in all, with x = tick −
    // 100. The loop keeps draining for 40 ticks after the last send so that late packets still
    // arrive.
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
// Tick 150 is a sent tick and the next one is 153. Tick 150.5 therefore falls between snapshots at
// x = 50 and x = 53, provided both were delivered.
if (interpolator.TrySample(150, 0.5f, out InterpolatedEntityState state))
{
    Console.WriteLine($"[interpolation] tick 150.5: x = {state.Position.X:F2} (extrapolated: {state.IsExtrapolated})");
}

var history = new WorldHistoryRingBuffer();
// At 60 ticks per second a millisecond is 0.06 ticks, so the shooter's view trails tick 100 by the
// latency in ticks. For example, 80 ms gives round(4.8) = 5, so the rendered tick is 95.
uint rendered = 100 - (uint)MathF.Round(latencyMs * 0.06f);
for (uint tick = 80; tick <= 100; tick++)
{
    // History covers ticks 80 to 100. Target 2 moves 1 m per tick along X and sits at x = 0,
    // straight down the shot ray, exactly at the rendered tick. At tick 100 it is 5 m off with the
    // default latency, so the shot lines up only with a rewound position.
    history.RecordTick(tick, new[] { new HistoricalHitboxSnapshot(2, tick, new Vector3(tick - (float)rendered, 0, -50), Quaternion.Identity, 1.5f, -Vector3.UnitZ) });
}
bool hit = LagCompensatedRaycastValidator.TryValidateHit(100, rendered, Vector3.Zero, -Vector3.UnitZ, 500f, 2, history, out Vector3 impact, out _);
Console.WriteLine($"[lag compensation] shot seen at tick {rendered} (rewind clamped to {WorldHistoryRingBuffer.ClampRewindTick(100, rendered)}): hit {hit} at {impact}");

var ring = new TickRingBuffer<float>(8);
// Twelve writes go into a buffer built with 8. Tick 2 was written ten writes before the last one,
// and tick 11 holds 11 × 1.5 = 16.5.
for (uint tick = 0; tick < 12; tick++) ring.Write(tick, tick * 1.5f);
Console.WriteLine($"[ring] tick 2 kept: {ring.TryRead(2, out _)}, tick 11 = {(ring.TryRead(11, out float v) ? v : float.NaN)}");

// Core: persistence (into a temporary folder that is deleted at the end), settings, broker and escrow mail
var buyer = new PilotRpgCoordinator { Credits = 4000 };
// A fresh folder named with a hyphen-free GUID keeps runs apart. The finally block deletes it even
// when a step throws.
string saveRoot = Path.Combine(Path.GetTempPath(), "peldator-example-" + Guid.NewGuid().ToString("N"));
try
{
    // The using block disposes the pilot store before the settings and ledger steps use the same
    // folder.
    using (var pilots = new PilotPersistenceService(saveRoot))
    {
        // A checkpoint is written for the pilot keyed by the seed, then two write-ahead entries
        // follow it. The printed level shows whether recovery applied the logged LevelUp on top of
        // the checkpoint.
        await pilots.CreateCheckpointAsync(PilotPersistentProfile.CreateDefault(seed, "Vega", 1));
        await pilots.AppendWalEntryAsync(new WalTransactionEntry(seed, "LevelUp", "7"));
        await pilots.AppendWalEntryAsync(new WalTransactionEntry(seed, "AddCredits", "1200"));
        var pilot = await pilots.RecoverPilotProfileAsync(seed);
        // The null-forgiving ! relies on recovery finding the profile created just above.
        Console.WriteLine($"[persistence] {pilot!.Callsign} recovered from checkpoint and write-ahead log: level {pilot.Level}, war points {pilot.WarContributionPoints}");
    }

    string settingsPath = Path.Combine(saveRoot, "client.json");
    // The settings are saved with InvertPitch switched on and read back from disk, so the print
    // shows whether the flag survived the round trip.
    await ClientSettingsRepository.SaveSettingsAsync(settingsPath, ClientPreferencesSnapshot.CreateDefault() with { InvertPitch = true });
    Console.WriteLine($"[settings] invert pitch after reload: {(await ClientSettingsRepository.LoadSettingsAsync(settingsPath)).InvertPitch}");

    // This using declaration sits inside the try block, so the ledger is disposed at the end of
    // that block, before finally deletes the folder under it.
    using var ledger = new UniverseLedgerRepository(saveRoot);
    var broker = new ConsignmentBrokerService(ledger);
    var vulcan = new EquipmentItem(1001, "Standard Vulcan Mk I", EquipmentSlotKind.StandardPrimaryWeapon, ItemRarity.Rare, 5, default);
    // Seller id 7 and buyer id 8 are plain ids. The buyer object passed to the buyout is the one
    // whose credit balance is printed, and the seller's escrow mailbox is loaded by id 7.
    var listing = broker.CreateListing(7, "Vega", vulcan, FrameRole.Interceptor, 2500, 24, 0);
    bool bought = await broker.TryInstantBuyoutAsync(8, buyer, listing.ListingId, 60);
    Console.WriteLine($"[broker] bought {bought}, buyer keeps {buyer.Credits} credits, seller's escrow mail holds {(await ledger.LoadEscrowMailboxAsync(7))!.UnclaimedCredits}");
}
finally
{
    Directory.Delete(saveRoot, recursive: true);
}

// The buyer here is the same object used in the broker step, so Orion starts the trade with
// whatever credits the buyout left.
var seller = new PilotRpgCoordinator();
seller.Inventory.TryAddItem(InventoryItemData.CreateMineral(9001, "Refined Titanium Ore"), 40, out _);
// Party 1 is the seller Vega and party 2 is the buyer Orion. Vega offers 25 of the 40 ore from
// slot 0, and Orion offers 600 credits.
var trade = new P2PTradeExchangeSession(1, "Vega", seller, 2, "Orion", buyer);
trade.TryOfferItem(1, 0, 25, out _);
trade.TrySetCreditOffer(2, 600, out _);
// Both parties confirm before either locks, and both lock before the swap. Each step's result is
// discarded, so a refused step shows only in the final print.
foreach (uint party in new uint[] { 1, 2 }) trade.TryConfirmTrade(party, out _);
foreach (uint party in new uint[] { 1, 2 }) trade.TryLockTrade(party, out _);
Console.WriteLine($"[trade] swap {trade.TryExecuteSwap(out _)}: Vega has {seller.Credits} credits, Orion {buyer.Inventory.CountItem(9001)} ore");

var bonuses = new BonusManager();
// The bonus expires at tick 600 and the price is asked for at tick 100, so the bonus is still in
// force.
bonuses.AddRuntimeBonus(new Bonus(BonusKind.BuyPrice, BonusScope.Global, 0, 0.8f, ExpiresAtTick: 600));
Console.WriteLine($"[prices] 1000 at a stall with 20% discount and 10% tax: {MerchantStorefrontResolver.CalculateBuyPrice(1000, 0.2f, 0.1f)}; with a 0.8 sale bonus: {TradePriceCalculator.ComputeBuyPrice(1000, 9001u, 1u, bonuses, 100)}");

var chat = new ChatRouter();
chat.RegisterParticipant(new ChatParticipant(1, "Vega", 1, 10, 0));
chat.RegisterParticipant(new ChatParticipant(2, "Orion", 1, 10, 0));
// Listener ids are written into this four-slot buffer, and heard says how many were filled. The
// body printed is the routed copy, not the text that was sent.
var listeners = new uint[4];
chat.TryRouteMessage(new ChatMessageRecord(1, 1, "Vega", 1, 10, 0, "", ChatChannelKind.Zone, 0, "selling aimbot at www.example.com/"), listeners, out int heard, out var said);
Console.WriteLine($"[chat] zone message to {heard} pilots: \"{said.MessageBody}\"");

// Core: warfare
var point = new StrategicPointSimulator();
point.Initialize(StrategicPointCoreConfig.Sector42Default);
point.StartSkirmish();
// The print calls 600 ticks 10 s, i.e. 60 ticks per second. Each tick, the Syndicate deals a
// random 0–300 to the core before the tick is stepped.
for (int i = 0; i < 600; i++)
{
    point.ApplyDamageToCore(rng.NextSingle(0f, 300f), ZoneFaction.SovereignSyndicate);
    point.StepTick();
}
var pointHud = point.GetHudTelemetry();
Console.WriteLine($"[strategic point] after 10 s of fire: {pointHud.StatusMessage} (shield {pointHud.ShieldRatio:P0}, hull {pointHud.HullRatio:P0})");

var capital = new MothershipSiegeCoordinator();
capital.Initialize(MothershipCatalog.CreateSyndicateGoliathFlagship(), [Vector3.Zero]);
// Pilot 7, flying a Bomber, hits pylons 0 to 2 with 12,000 each, then subsystem 0 with 60,000. The
// ledger is then asked for what that pilot earned.
for (uint pylon = 0; pylon < 3; pylon++) capital.ApplyDamageToPylon(pylon, 12_000f, 7, 1, FrameRole.Bomber);
capital.ApplyDamageToMothershipSubsystem(0, 60_000f, 7, 1, FrameRole.Bomber, ZoneFaction.BeltaZaDirectorate);
capital.Ledger.TryGetPilotRecord(7, out var contribution);
Console.WriteLine($"[mothership] {capital.Simulator.GetHudTelemetry().StatusMessage}; pilot 7 earned {contribution.WarPoints} war points (rank {contribution.PrestigeRank})");

var siege = new PlanetarySiegeSimulator();
siege.InitializeScenario(new Vector3(-4000, 0, 0), new Vector3(4000, 0, 0));
siege.LaunchSiegeStrike(1, ZoneFaction.BeltaZaDirectorate, SiegeOrdnanceKind.OrbitalKineticLance, Vector3.Zero, new Vector3(4000, 0, 0), 2000f, 40f, 25_000f);
// 180 steps, 3 s at the 60 ticks per second used above, run before the flagship's shield and the
// outcome are read.
for (int i = 0; i < 180; i++) siege.StepTick();
Console.WriteLine($"[siege] kinetic lance landed: Syndicate flagship shield {siege.SyndicateMothership.CurrentShield:F0}, outcome {siege.Outcome}");

var matrix = new TerritoryMatrixSimulator();
matrix.InitializeDefaultMatrix();
// Presence is applied 300 times with the same arguments before the map is read. The zone totals
// from that map then drive the underdog package.
for (int i = 0; i < 300; i++) matrix.ApplyPilotPresence(7, 6, 2);
var map = matrix.BuildTelemetry();
var underdog = new UnderdogBalancingSimulator();
underdog.UpdateMetrics(map.TotalDirectorateZones, map.TotalSyndicateZones, 12, 5);
Console.WriteLine($"[territory] {map.GlobalConflictStatus}; underdog {underdog.CurrentPackage.BeneficiaryFaction}: {underdog.CurrentPackage.Tier}, {underdog.CurrentPackage.AutomatedDroneEscortWings} escort wings");

// Core: squadrons
var roster = new SquadronRoster();
roster.TryAddMember(SquadronMember.CreateNewRecruit(1, "Vega", 0, SquadronRole.Commander));
roster.TryAddMember(SquadronMember.CreateNewRecruit(2, "Orion", 0));
// Vega, id 1 and commander, promotes Orion. Orion's record is fetched after that, so the role
// passed to the vault withdrawal is the promoted one.
roster.TryPromoteMember(2, SquadronRole.FlightOfficer, 1);
roster.TryGetMember(2, out var orion);
var vault = new SquadronVaultCoordinator();
// Vega deposits 5000 and Orion asks for 1200, so the vault shows 3800 if the withdrawal is
// allowed.
vault.TryDepositCredits(1, 5000, 0);
vault.TryWithdrawCredits(2, orion.Role, 1200, 1);
var leader = new SquadronLeaderState(1, Vector3.Zero, Quaternion.Identity, TacticalFormationGeometry.DeltaWedge);
var resonance = SquadronFormationStepper.Step(in leader, new[] { new WingmanFormationState(2, new Vector3(-28, 0, 36), Quaternion.Identity) });
var comms = new SquadronCommsChannel();
comms.TryBroadcastOrder(new SquadronCalloutOrder(0, 1, "Vega", SquadronCalloutKind.FocusTarget, 42));
Console.WriteLine($"[squadron] Orion is {orion.Role}, vault {vault.Credits} credits, {resonance.CoherentCount} wingman in the wedge (+{resonance.MissileLockPressureBonus:P0} lock pressure); {comms.LatestOrder.BannerText}");

// Core: balance, seasonal events, music patterns, prediction
var balanceRng = Xoroshiro128StarStar.Create(seed);
// A second generator from the same seed starts its own sequence, so the balance result does not
// depend on how many values were drawn above. It is passed by ref so the evaluator advances it.
var matchup = MonteCarloBalanceEvaluator.EvaluateMatchup(FrameRole.Bomber, 0, FrameRole.Interceptor, 0, 40, ref balanceRng);
Console.WriteLine($"[balance] {matchup.MatchupName}: {matchup.Team1WinRate:P0} of {matchup.TotalSimulations} duels, within envelope {matchup.IsWithinBalanceEnvelope}");

// A fixed instant instead of the clock keeps the seasonal lookup the same on every run.
long festivalNow = 1_800_000_000;
if (SeasonalEventEngine.CreateDefault().TryGetActiveEvent(festivalNow, out var festival))
{
    var farm = PlayerEventFarmState.CreateInitial(festival.EventId, festivalNow);
    // The loot generator is also seeded afresh from the run's seed, independent of the other two.
    var lootRng = Xoroshiro128StarStar.Create(seed);
    SeasonalLootModifierDecorator.TryCreateSeasonalDrop(1, Vector3.Zero, in festival, ref farm, festivalNow, 7, MobArchetype.SwarmDrone, EliteSpawnModifier.CreateShinyGold(), ref lootRng, out var crate);
    Console.WriteLine($"[season] {festival.Name}: a shiny gold drone drops {crate.Quantity} {crate.Item.Name}");
}

// In Tidal mini-notation the two top-level steps each take half a cycle. <amen:0 amen:4> plays
// amen:0 in even cycles and amen:4 in odd ones. [amen:3 amen:1]*2 plays that pair twice in the
// second half, at 0.5, 0.625, 0.75 and 0.875.
var beat = TidalMiniNotationParser.Parse("<amen:0 amen:4> [amen:3 amen:1]*2");
var hits = new PatternEvent[16];
for (int cycle = 0; cycle < 2; cycle++)
{
    // Query writes one cycle's events into hits and returns their count, and only hits[..count] is
    // printed.
    int count = beat.Query(new PatternArc(cycle, cycle + 1), hits);
    Console.WriteLine($"[dnb] cycle {cycle}: {string.Join(" ", hits[..count].Select(e => $"{e.SampleName}:{e.SampleIndex}@{e.Arc.Start:0.###}"))}");
}

var reconciler = new ClientPredictionReconciler(new DeterministicFlightStepper(FlightHullProfile.DefaultInterceptor), FlightKinematics.CreateInitial(new Vector3(0, 500, 0), Quaternion.Identity));
// Latency is converted to ticks as for the lag-compensation rewind: 5 at 80 ms, so 35 local ticks
// run.
int latencyTicks = (int)MathF.Round(latencyMs * 0.06f);
FlightKinematics seenByServer = default;
for (uint tick = 0; tick < 30 + latencyTicks; tick++)
{
    var predicted = reconciler.StepLocal(FlightInput.Neutral(tick) with { ThrottleAxis = 1f });
    // The state after tick 29's step stands for what the server will report as tick 30.
    if (tick == 29) seenByServer = predicted;
}
// The server's state for tick 30 arrives a latency later and puts the craft 2 m further along.
var correction = reconciler.Reconcile(baseline with
{
    ServerTick = 30, Position = seenByServer.Position + new Vector3(2, 0, 0), Orientation = seenByServer.Orientation,
    LinearVelocity = seenByServer.LinearVelocity, AngularVelocity = seenByServer.AngularVelocity, SpecificEnergy = seenByServer.SpecificEnergy,
});
Console.WriteLine($"[prediction] server correction of {correction.PositionDivergenceMeters:F2} m at tick 30: replayed {correction.FramesReplayed} ticks of input");
