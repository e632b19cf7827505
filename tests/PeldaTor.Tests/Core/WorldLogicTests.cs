/*
 * Tests for world rules: warp-gate transit between two zones in a registry, formation detection
 * against a leader's template slots, and blueprint storage in a squadron vault. Inputs are built
 * by hand. Yaw turns degrees about Y into a rotation, and Ship sets a velocity along that
 * heading's −Z.
 */
using System.Numerics;
using BeltaZa.PeldaTor.Core.Formations;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Squadrons;
using BeltaZa.PeldaTor.Core.Zones;

namespace PeldaTor.Tests.Core;

public class WorldLogicTests
{
    private static Quaternion Yaw(float degrees) => Quaternion.CreateFromAxisAngle(Vector3.UnitY, degrees * MathF.PI / 180f);

    [Fact]
    public void Warp_gate_transit_arrives_ahead_of_the_linked_gate_at_its_minimum_speed()
    {
        var bounds = new AirspaceBounds(new Vector3(-5000), new Vector3(5000), 100f);
        WarpGateDefinition[] cradleGates = { new(1, "To Rim", 10, 20, 2, new Vector3(0, 0, -1000), Quaternion.Identity) };
        WarpGateDefinition[] rimGates = { new(2, "To Cradle", 20, 10, 1, new Vector3(500, 0, 0), Yaw(90f)) };
        var registry = new ZoneRegistry(new[]
        {
            new ZoneDefinition(10, "Cradle", bounds, ZoneFaction.Neutral, ZoneBiome.TemperateRunway, cradleGates),
            new ZoneDefinition(20, "Rim", bounds, ZoneFaction.Contested, ZoneBiome.TemperateRunway, rimGates)
        });
        var resolver = new DeterministicWarpGateResolver();
        // The craft is 10 units past the cradle gate, moving along −Z at 10.
        var craft = new FlightKinematics(41, new Vector3(0, 0, -990), Quaternion.Identity, new Vector3(0, 0, -10), Vector3.UnitX, 80f);

        Assert.True(resolver.TryResolveTransit(registry, 10, 1, craft, 0f, 0f, 0.5f, out WarpTransitResult result));
        Assert.Equal((20u, 2u), (result.TargetZoneId, result.TargetGateId));
        FlightKinematics arrival = result.DestinationKinematics;
        // The rim gate faces -X; half the radial spread puts the craft 120 m out along it.
        Assert.True(Vector3.Distance(new Vector3(380, 0, 0), arrival.Position) < 0.01f);
        // The arrival speed is 40, along the rim gate's facing.
        Assert.True(Vector3.Distance(new Vector3(-40, 0, 0), arrival.LinearVelocity) < 0.01f);

        // Zone 10 has no gate 5, so transit fails and the result equals WarpTransitResult.Failed.
        Assert.False(resolver.TryResolveTransit(registry, 10, 5, craft, 0f, 0f, 0.5f, out result));
        Assert.Equal(WarpTransitResult.Failed, result);
    }

    /// <summary>
    /// Every sample has id 0 and the final flag true; only position, heading and speed vary.
    /// </summary>
    private static WingmanSpatialSample Ship(float x, float z, float speed = 100f, float yaw = 0f) =>
        new(0, new Vector3(x, 0, z), Vector3.Transform(-Vector3.UnitZ, Yaw(yaw)) * speed, Yaw(yaw), true);

    [Fact]
    public void Formation_detector_counts_aligned_wingmen_once_per_template_slot()
    {
        WingmanSpatialSample leader = Ship(0, 0);
        // The third wingman flies across the leader's heading and the fourth at half its speed.
        WingmanSpatialSample[] wedge = { Ship(-25, 35), Ship(25, 35), Ship(-50, 70, yaw: 90f), Ship(50, 70, speed: 50f) };
        // Two of four wingmen match, giving a coherence of 2 / 4 = 0.5, and the active wedge
        // carries its standard buffs.
        FormationEvaluationResult result = FormationDetector.Evaluate(leader, wedge);
        Assert.Equal((FormationKind.VicWedge, 2, 0.5f, true), (result.Kind, result.MatchedWingmenCount, result.CoherenceRatio, result.IsFormationActive));
        Assert.Equal(FormationBuffModifiers.ForFormation(FormationKind.VicWedge), result.Buffs);

        // Three ships straight behind match Trail. Coherence is 3 / 4 = 0.75 although only three
        // were given, so the denominator is not the count supplied.
        result = FormationDetector.Evaluate(leader, new[] { Ship(0, 35), Ship(0, 70), Ship(0, 105) });
        Assert.Equal((FormationKind.Trail, 3, 0.75f), (result.Kind, result.MatchedWingmenCount, result.CoherenceRatio));

        // Two wingmen in the same spot hold one slot between them: too few for a formation.
        result = FormationDetector.Evaluate(leader, new[] { Ship(-25, 35), Ship(-25, 35) });
        Assert.Equal((FormationKind.None, 1, false), (result.Kind, result.MatchedWingmenCount, result.IsFormationActive));

    }

    [Fact]
    public void Squadron_vault_blueprints_need_stock_and_an_officer_to_withdraw()
    {
        var vault = new SquadronVaultCoordinator();
        // Deposits with the same blueprint and second figure merge: 2 + 1 gives 3 of (501, 2),
        // while (501, 3) stays a separate entry.
        Assert.True(vault.TryDepositBlueprint(7, 501, 2, 2, 1000));
        Assert.True(vault.TryDepositBlueprint(7, 501, 2, 1, 1001));
        Assert.True(vault.TryDepositBlueprint(7, 501, 3, 1, 1002));

        // Asking for 4 of the 3 held is refused, as is any cadet request. Taking all 3 removes the
        // (501, 2) entry entirely.
        Assert.False(vault.TryWithdrawBlueprint(8, SquadronRole.FlightOfficer, 501, 2, 4, 1003));
        Assert.False(vault.TryWithdrawBlueprint(8, SquadronRole.Cadet, 501, 2, 1, 1004));
        Assert.True(vault.TryWithdrawBlueprint(8, SquadronRole.FlightOfficer, 501, 2, 3, 1005));
        Assert.Equal(new[] { new SquadronBlueprintEntry(501, 3, 1) }, vault.Blueprints.ToArray());

        var log = new SquadronVaultLogEntry[8];
        // Only the three deposits and the one successful withdrawal are logged, and the newest
        // entry, a withdrawal of −3, comes first.
        Assert.Equal(4, vault.CopyRecentAuditLogs(log));
        Assert.Equal(new SquadronVaultLogEntry(1005, 8, SquadronVaultActionType.WithdrawBlueprint, 501, -3), log[0]);
    }
}
