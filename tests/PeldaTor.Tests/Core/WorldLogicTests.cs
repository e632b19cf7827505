using System.Numerics;
using BeltaZa.PeldaTor.Core.Formations;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Squadrons;
using BeltaZa.PeldaTor.Core.Warfare.CapitalShips;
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
        var craft = new FlightKinematics(41, new Vector3(0, 0, -990), Quaternion.Identity, new Vector3(0, 0, -10), Vector3.UnitX, 80f);

        Assert.True(resolver.TryResolveTransit(registry, 10, 1, craft, 0f, 0f, 0.5f, out WarpTransitResult result));
        Assert.Equal((20u, 2u), (result.TargetZoneId, result.TargetGateId));
        FlightKinematics arrival = result.DestinationKinematics;
        // The rim gate faces -X; half the radial spread puts the craft 120 m out along it.
        Assert.True(Vector3.Distance(new Vector3(380, 0, 0), arrival.Position) < 0.01f);
        Assert.True(Vector3.Distance(new Vector3(-40, 0, 0), arrival.LinearVelocity) < 0.01f);

        Assert.False(resolver.TryResolveTransit(registry, 10, 5, craft, 0f, 0f, 0.5f, out result));
        Assert.Equal(WarpTransitResult.Failed, result);
    }

    private static WingmanSpatialSample Ship(float x, float z, float speed = 100f, float yaw = 0f) =>
        new(0, new Vector3(x, 0, z), Vector3.Transform(-Vector3.UnitZ, Yaw(yaw)) * speed, Yaw(yaw), true);

    [Fact]
    public void Formation_detector_counts_aligned_wingmen_once_per_template_slot()
    {
        WingmanSpatialSample leader = Ship(0, 0);
        // The third wingman flies across the leader's heading and the fourth at half its speed.
        WingmanSpatialSample[] wedge = { Ship(-25, 35), Ship(25, 35), Ship(-50, 70, yaw: 90f), Ship(50, 70, speed: 50f) };
        FormationEvaluationResult result = FormationDetector.Evaluate(leader, wedge);
        Assert.Equal((FormationKind.VicWedge, 2, 0.5f, true), (result.Kind, result.MatchedWingmenCount, result.CoherenceRatio, result.IsFormationActive));
        Assert.Equal(FormationBuffModifiers.ForFormation(FormationKind.VicWedge), result.Buffs);

        result = FormationDetector.Evaluate(leader, new[] { Ship(0, 35), Ship(0, 70), Ship(0, 105) });
        Assert.Equal((FormationKind.Trail, 3, 0.75f), (result.Kind, result.MatchedWingmenCount, result.CoherenceRatio));

        // Two wingmen in the same spot hold one slot between them: too few for a formation.
        result = FormationDetector.Evaluate(leader, new[] { Ship(-25, 35), Ship(-25, 35) });
        Assert.Equal((FormationKind.None, 1, false), (result.Kind, result.MatchedWingmenCount, result.IsFormationActive));

    }

    private static WingmanFormationState Wingman(float x, float z, float yaw = 0f) => new(0, new Vector3(x, 0, z), Yaw(yaw));

    [Fact]
    public void Formation_resonance_follows_the_count_of_coherent_wingmen()
    {
        var leader = new SquadronLeaderState(1, Vector3.Zero, Quaternion.Identity, TacticalFormationGeometry.DeltaWedge);
        // Slots 0 and 1 are held; slot 2 faces away and slot 3 sits 70 m behind its spot.
        WingmanFormationState[] wingmen = { Wingman(-30, 35), Wingman(30, 35), Wingman(-60, 70, yaw: 90f), Wingman(60, 140) };
        FormationResonanceModifiers wedge = SquadronFormationStepper.Step(leader, wingmen);
        Assert.Equal(2, wedge.CoherentCount);
        Assert.Equal(0.10f, wedge.MissileLockPressureBonus, 5);
        Assert.Equal(new[] { true, true, false, false }, wingmen.Select(w => w.IsCoherentInFormation));
        Assert.Equal(70f, wingmen[3].DistanceToSlot, 3);

        // Turned 90 degrees, the leader's first diamond slot (-35, 0, 35) lies at (35, 0, 35) in the world.
        var turned = leader with { Orientation = Yaw(90f), Formation = TacticalFormationGeometry.DiamondBox };
        FormationResonanceModifiers diamond = SquadronFormationStepper.Step(turned, new[] { Wingman(35, 35, yaw: 90f) });
        Assert.Equal((1, 0.12f, 0.15f), (diamond.CoherentCount, diamond.CountermeasureEfficiencyBonus, diamond.EnergyRegenBonus));

        Assert.Equal(FormationResonanceModifiers.Neutral, SquadronFormationStepper.Step(leader, new[] { Wingman(-35, 35, yaw: 90f) }));
    }

    [Fact]
    public void Squadron_vault_blueprints_need_stock_and_an_officer_to_withdraw()
    {
        var vault = new SquadronVaultCoordinator();
        Assert.True(vault.TryDepositBlueprint(7, 501, 2, 2, 1000));
        Assert.True(vault.TryDepositBlueprint(7, 501, 2, 1, 1001));
        Assert.True(vault.TryDepositBlueprint(7, 501, 3, 1, 1002));

        Assert.False(vault.TryWithdrawBlueprint(8, SquadronRole.FlightOfficer, 501, 2, 4, 1003));
        Assert.False(vault.TryWithdrawBlueprint(8, SquadronRole.Cadet, 501, 2, 1, 1004));
        Assert.True(vault.TryWithdrawBlueprint(8, SquadronRole.FlightOfficer, 501, 2, 3, 1005));
        Assert.Equal(new[] { new SquadronBlueprintEntry(501, 3, 1) }, vault.Blueprints.ToArray());

        var log = new SquadronVaultLogEntry[8];
        Assert.Equal(4, vault.CopyRecentAuditLogs(log));
        Assert.Equal(new SquadronVaultLogEntry(1005, 8, SquadronVaultActionType.WithdrawBlueprint, 501, -3), log[0]);
    }

    private static MothershipSubsystemState Part(uint id, MothershipSubsystemKind kind, float health) =>
        new(id, kind, Vector3.Zero, health, health, 0f, false);

    [Fact]
    public void Mothership_siege_moves_through_its_phases_and_reports_them_on_the_hud()
    {
        MothershipSubsystemState[] parts =
        {
            Part(1, MothershipSubsystemKind.ShieldGeneratorDome, 50f), Part(2, MothershipSubsystemKind.CoolingRadiator, 10f),
            Part(3, MothershipSubsystemKind.PointDefenseFlakBattery, 10f), Part(4, MothershipSubsystemKind.CommandBridgeCore, 20f)
        };
        var config = new MothershipConfig("Leviathan", ZoneFaction.BeltaZaDirectorate, 100f, 1000f, 60f, parts, 800f, 60f);
        var ship = new MothershipSimulator();
        ship.Initialize(config, Vector3.Zero, Quaternion.Identity);
        const ZoneFaction attacker = ZoneFaction.SovereignSyndicate;

        Assert.False(ship.ApplyDamageToSubsystem(2, 10f, attacker));
        // The dome's shield soaks 100 of 130; losing the shield opens the siege.
        Assert.True(ship.ApplyDamageToSubsystem(1, 130f, attacker));
        Assert.Equal((MothershipPhaseKind.SubsystemSiege, 0f), (ship.Phase, ship.CurrentShield));
        Assert.False(ship.ApplyDamageToSubsystem(4, 20f, attacker));
        Assert.True(ship.ApplyDamageToSubsystem(2, 10f, attacker));
        Assert.Equal(MothershipPhaseKind.CoreVulnerable, ship.Phase);

        MothershipHudTelemetry hud = ship.GetHudTelemetry();
        Assert.Equal((3, 4, true, 1f, 0f), (hud.ActiveSubsystemsCount, hud.TotalSubsystemsCount, hud.IsPointDefenseActive, hud.BridgeCoreRatio, hud.ShieldRatio));

        Assert.True(ship.ApplyDamageToSubsystem(4, 20f, attacker));
        hud = ship.GetHudTelemetry();
        Assert.Equal((MothershipPhaseKind.CriticalMeltdown, false, 0f, 0f), (hud.Phase, hud.IsPointDefenseActive, hud.BridgeCoreRatio, hud.HullRatio));
        for (int tick = 0; tick < 180; tick++) ship.StepTick();
        Assert.Equal(MothershipPhaseKind.Destroyed, ship.Phase);

        // Without radiators, the shield falling exposes the core in the same hit.
        var bare = new MothershipSimulator();
        bare.Initialize(config with { SubsystemConfigs = new[] { parts[0], parts[3] } }, Vector3.Zero, Quaternion.Identity);
        bare.ApplyDamageToHull(150f, attacker);
        Assert.Equal((MothershipPhaseKind.CoreVulnerable, 950f), (bare.Phase, bare.CurrentHull));
    }
}
