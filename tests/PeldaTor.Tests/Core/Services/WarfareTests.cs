/*
 * Tests for faction warfare: a strategic point whose shield and hull gate a capture, and a
 * mothership siege with pylons, subsystem phases and a contribution ledger. They also cover a
 * planetary siege with travelling ordnance and a war outcome, and a territory matrix with underdog
 * balancing. Each simulator is initialized and then driven by damage calls and tick steps.
 * Assertions read state after exact tick counts, so the number of StepTick calls is part of each
 * case.
 */
using System.Numerics;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Warfare;
using BeltaZa.PeldaTor.Core.Warfare.Balancing;
using BeltaZa.PeldaTor.Core.Warfare.CapitalShips;
using BeltaZa.PeldaTor.Core.Warfare.Ledger;
using BeltaZa.PeldaTor.Core.Warfare.Siege;
using BeltaZa.PeldaTor.Core.Warfare.Territory;
using BeltaZa.PeldaTor.Core.Zones;

namespace PeldaTor.Tests.Core;

public class WarfareTests
{
    private const ZoneFaction Dir = ZoneFaction.BeltaZaDirectorate;
    private const ZoneFaction Syn = ZoneFaction.SovereignSyndicate;

    [Fact]
    public void Strategic_point_is_captured_by_the_top_damage_dealer_or_defended_when_time_runs_out()
    {
        // The point starts with 100 shield, 100 hull and a 600-tick skirmish.
        var config = new StrategicPointCoreConfig(50, Vector3.Zero, 100f, 100f, 600, 60f, 30f, 50f);
        var point = new StrategicPointSimulator();
        point.Initialize(in config, Dir);
        // Before StartSkirmish a tick changes nothing: the point stays Dormant with all 600 ticks
        // left.
        point.StepTick();
        Assert.Equal((StrategicPointStateKind.Dormant, 600u), (point.State, point.RemainingTicks));

        point.StartSkirmish();
        // The owner's own 500 damage has no effect. Syn's 150 strips the 100 shield and takes 50
        // of the 100 hull.
        point.ApplyDamageToCore(500f, Dir);
        point.ApplyDamageToCore(150f, Syn);
        Assert.Equal((StrategicPointStateKind.ShieldBreached, 0f, 50f), (point.State, point.CurrentShield, point.CurrentHull));
        // The first hit destroys emitter 0, so hitting it again returns false.
        Assert.True(point.ApplyDamageToEmitter(0, 60f, Syn));
        Assert.False(point.ApplyDamageToEmitter(0, 10f, Syn));

        // Three emitters left: (60 + 3 * 30) / 60 shield a tick brings the shield back.
        point.StepTick();
        Assert.Equal(StrategicPointStateKind.ShieldActive, point.State);
        Assert.Equal(2.5f, point.CurrentShield, 4);
        // 52.5 equals the 2.5 regenerated shield plus the 50 remaining hull, so this hit captures
        // the point for Syn.
        point.ApplyDamageToCore(52.5f, Syn);
        Assert.Equal((StrategicPointStateKind.Captured, Syn, Syn), (point.State, point.VictoriousFaction, point.ControllingFaction));
        Assert.Equal(StrategicPointRewardBundle.MajorVictory, point.CalculateRewards(Syn));
        Assert.Equal(StrategicPointRewardBundle.ValiantEffort, point.CalculateRewards(Dir));

        // With a 3-tick skirmish and the hull never emptied, the point is still ShieldActive after
        // two ticks and ends Defended for the owner on the third.
        var held = new StrategicPointSimulator();
        held.Initialize(config with { SkirmishDurationTicks = 3 }, Dir);
        held.StartSkirmish();
        held.ApplyDamageToCore(150f, Syn);
        held.StepTick();
        held.StepTick();
        Assert.Equal(StrategicPointStateKind.ShieldActive, held.State);
        held.StepTick();
        Assert.Equal((StrategicPointStateKind.Defended, Dir), (held.State, held.VictoriousFaction));
        Assert.Equal(StrategicPointRewardBundle.SuccessfulDefense, held.CalculateRewards(Dir));
    }

    [Fact]
    public void Mothership_siege_gates_damage_behind_pylons_and_phases_and_credits_the_ledger()
    {
        var siege = new MothershipSiegeCoordinator();
        siege.Initialize(MothershipCatalog.CreateDirectorateSuperdreadnought(), [Vector3.Zero, new Vector3(100, 0, 0)], 60f, 2000f);
        var ship = siege.Simulator;
        // Each Hit credits the damage to pilot 1 flying a bomber for Syn.
        bool Hit(uint subsystem, float damage) => siege.ApplyDamageToMothershipSubsystem(subsystem, damage, 1, 2, FrameRole.Bomber, Syn);

        // Subsystem 0 ignores damage while the pylons stand. The three pylons take 1000 each, 3000
        // raw damage in all.
        Assert.False(Hit(0, 1000f));
        for (uint pylon = 0; pylon < 3; pylon++) Assert.True(siege.ApplyDamageToPylon(pylon, 1000f, 1, 2, FrameRole.Bomber));
        siege.Ledger.TryGetPilotRecord(1, out var bomber);
        // Bombers count 2.5x: 7500 objective damage at 0.1 points each.
        Assert.Equal((7500f, 750u, (byte)1), (bomber.ObjectiveDamage, bomber.WarPoints, bomber.PrestigeRank));

        // Subsystem 7 still refuses damage. Syn's hull hit lands on the shield, taking it from
        // 120,000 to 119,000 with the hull untouched. The owner's hit is ignored, and pilot 4 gets
        // no ledger record.
        Assert.False(Hit(7, 1000f));
        siege.ApplyDamageToMothershipHull(1000f, 1, 2, FrameRole.Interceptor, Syn);
        siege.ApplyDamageToMothershipHull(1000f, 4, 1, FrameRole.Interceptor, Dir);
        Assert.Equal((119_000f, 180_000f), (ship.CurrentShield, ship.CurrentHull));
        Assert.False(siege.Ledger.TryGetPilotRecord(4, out _));
        // A huge hit on subsystem 0 empties the shield and moves the ship to SubsystemSiege. Sixty
        // ticks later the shield is still 0, and the ship has moved 60 units along X.
        Assert.True(Hit(0, 1e6f));
        Assert.Equal((MothershipPhaseKind.SubsystemSiege, 0f), (ship.Phase, ship.CurrentShield));
        for (int i = 0; i < 60; i++) siege.StepTick();
        Assert.Equal(0f, ship.CurrentShield);
        Assert.Equal(60f, ship.WorldPosition.X, 2);

        // With subsystems 0, 1 and 2 destroyed, subsystem 7 accepts the hit, and the ship enters
        // CriticalMeltdown with its hull at 0. It stays there for 179 ticks and turns Destroyed on
        // the 180th.
        Hit(1, 1e6f);
        Hit(2, 1e6f);
        Assert.True(Hit(7, 1e6f));
        Assert.Equal((MothershipPhaseKind.CriticalMeltdown, 0f), (ship.Phase, ship.CurrentHull));
        for (int i = 0; i < 179; i++) siege.StepTick();
        Assert.Equal(MothershipPhaseKind.CriticalMeltdown, ship.Phase);
        siege.StepTick();
        Assert.Equal(MothershipPhaseKind.Destroyed, ship.Phase);

        // An interceptor's screen kill: 100 points, plus 0.2 x 1000 as its role bonus.
        siege.RecordFighterScreenKill(2, 2, FrameRole.Interceptor);
        siege.RecordAllyHealing(3, 2, FrameRole.SupportVtol, 1000f);
        var top = new WarContributionRecord[2];
        // Only the two highest contributors are copied: pilot 1 with 750, then pilot 2 with 300.
        // Pilot 3's healing ranks below them.
        Assert.Equal(2, siege.Ledger.CopyTopContributors(top));
        Assert.Equal((1ul, 2ul, 300u), (top[0].PilotId, top[1].PilotId, top[1].WarPoints));

        // Without radiators, the shield falling exposes the core in the same hit.
        MothershipConfig dread = MothershipCatalog.CreateDirectorateSuperdreadnought();
        var bare = new MothershipSimulator();
        // This copy of the config has every cooling radiator subsystem removed.
        bare.Initialize(dread with { SubsystemConfigs = dread.SubsystemConfigs.ToArray().Where(p => p.Kind != MothershipSubsystemKind.CoolingRadiator).ToArray() }, Vector3.Zero, Quaternion.Identity);
        bare.ApplyDamageToHull(dread.MaxShieldPoints + 1000f, Syn);
        Assert.Equal(MothershipPhaseKind.CoreVulnerable, bare.Phase);
    }

    [Fact]
    public void Planetary_siege_strikes_land_on_the_enemy_and_a_destroyed_flagship_ends_the_war()
    {
        var siege = new PlanetarySiegeSimulator();
        // The two motherships sit at −5000 and +5000 on X.
        siege.InitializeScenario(new Vector3(-5000, 0, 0), new Vector3(5000, 0, 0));
        // 600 m/s covers 10 m a tick; within half the 10 m blast radius of the target it detonates.
        Assert.True(siege.LaunchSiegeStrike(1, Dir, SiegeOrdnanceKind.OrbitalKineticLance, Vector3.Zero, new Vector3(100, 0, 0), 600f, 10f, 5000f));
        // After nine steps the strike is still in flight, and on the tenth it detonates. Only the
        // Syndicate mothership's shield drops; the Directorate's stays at 120,000.
        for (int i = 0; i < 9; i++) siege.StepTick();
        Assert.Equal(1, siege.GetHudTelemetry().ActiveSiegeProjectilesCount);
        siege.StepTick();
        Assert.Equal(0, siege.GetHudTelemetry().ActiveSiegeProjectilesCount);
        Assert.Equal((105_000f, 120_000f), (siege.SyndicateMothership.CurrentShield, siege.DirectorateMothership.CurrentShield));

        // Destroying subsystems 0, 1, 2 and 7 starts the meltdown, and 180 ticks finish it. The
        // war ends in the Directorate's favour with a 150,000-credit war chest.
        foreach (uint subsystem in new uint[] { 0, 1, 2, 7 }) siege.SyndicateMothership.ApplyDamageToSubsystem(subsystem, 1e6f, Dir);
        for (int i = 0; i < 180; i++) siege.StepTick();
        Assert.Equal(PlanetaryWarOutcome.DirectorateVictory, siege.Outcome);
        Assert.Equal((Dir, 150_000u, true), (siege.WarChest.VictoriousFaction, siege.WarChest.WarChestCredits, siege.GetHudTelemetry().IsVictoryDeclared));
    }

    [Fact]
    public void Territory_shifts_with_pilot_presence_and_the_underdog_gets_compensated()
    {
        var matrix = new TerritoryMatrixSimulator();
        matrix.InitializeDefaultMatrix();
        var map = matrix.BuildTelemetry();
        // Border pressures 0.3 + 0.7 + 0.6 + 1.0 over four.
        Assert.Equal((4, 3, 1, 0.65f), (map.TotalDirectorateZones, map.TotalSyndicateZones, map.TotalContestedZones, map.GlobalFrontlinePressure));
        // Ninety identical presence updates on node 7 flip it to Dir and Secured, which raises the
        // Directorate zone count from 4 to 5.
        for (int i = 0; i < 90; i++) matrix.ApplyPilotPresence(7, 6, 1);
        Assert.Equal((Dir, OutpostControlState.Secured), (matrix.Nodes[7].ControllingFaction, matrix.Nodes[7].ControlState));
        Assert.Equal(5, matrix.BuildTelemetry().TotalDirectorateZones);

        var balance = new UnderdogBalancingSimulator();
        // Even metrics leave the package inactive. As the figures shift, the beneficiary moves
        // from Dir at MinorDeficit with one escort wing to Syn at CriticalCollapse with a doubled
        // salvage multiplier.
        balance.UpdateMetrics(4, 3, 4, 4);
        Assert.False(balance.GetHudTelemetry().IsActive);
        balance.UpdateMetrics(2, 4, 2, 2);
        Assert.Equal((Dir, UnderdogTensionTier.MinorDeficit, 1), (balance.CurrentPackage.BeneficiaryFaction, balance.CurrentPackage.Tier, balance.CurrentPackage.AutomatedDroneEscortWings));
        balance.UpdateMetrics(4, 1, 10, 3);
        Assert.Equal((Syn, UnderdogTensionTier.CriticalCollapse, 2.0f), (balance.CurrentPackage.BeneficiaryFaction, balance.CurrentPackage.Tier, balance.CurrentPackage.ScrapSalvageMultiplier));

        // Against 2 to 8, Dir is the underdog and gets 2 escort wings.
        var lopsided = UnderdogEquilibriumResolver.Evaluate(2, 8);
        Assert.Equal((Dir, 2), (lopsided.UnderdogFaction, lopsided.MercenaryEscortWings));
        Assert.Equal(1.2f + 0.3f * (0.25f / 0.45f), lopsided.WarPointMultiplier, 4);
    }
}
