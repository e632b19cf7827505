/*
 * Builds the fixed stat sheets for two besiegeable capital ships. Each factory packs eight
 * subsystem states (a shield dome, two cooling radiators, two flak batteries, two beam turrets and
 * one bridge core) with pool, recharge and point-defense numbers into an immutable config.
 * MothershipPhaseResolver reads the subsystems by kind: the core opens once both radiators fall,
 * and point defense holds while either flak battery stands.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Core.Zones;

namespace BeltaZa.PeldaTor.Core.Warfare.CapitalShips;

public static class MothershipCatalog
{
    /// <summary>
    /// Compared with the Syndicate ship, this one has more shield and faster recharge, but less
    /// hull and shorter, weaker point defense.
    /// </summary>
    public static MothershipConfig CreateDirectorateSuperdreadnought()
    {
        // Indices run 0 to 7 in array order, and each paired radiator, battery and turret differs
        // only in the sign of its vector's x component.
        var subsystems = new MothershipSubsystemState[]
        {
            new MothershipSubsystemState(0, MothershipSubsystemKind.ShieldGeneratorDome, new Vector3(0, 40, -180), 25000, 25000, 150f, false),
            new MothershipSubsystemState(1, MothershipSubsystemKind.CoolingRadiator, new Vector3(-70, 20, 50), 15000, 15000, 120f, false),
            new MothershipSubsystemState(2, MothershipSubsystemKind.CoolingRadiator, new Vector3(70, 20, 50), 15000, 15000, 120f, false),
            new MothershipSubsystemState(3, MothershipSubsystemKind.PointDefenseFlakBattery, new Vector3(-40, 30, -80), 12000, 12000, 100f, false),
            new MothershipSubsystemState(4, MothershipSubsystemKind.PointDefenseFlakBattery, new Vector3(40, 30, -80), 12000, 12000, 100f, false),
            new MothershipSubsystemState(5, MothershipSubsystemKind.HeavyBeamTurret, new Vector3(-50, -20, -120), 18000, 18000, 140f, false),
            new MothershipSubsystemState(6, MothershipSubsystemKind.HeavyBeamTurret, new Vector3(50, -20, -120), 18000, 18000, 140f, false),
            new MothershipSubsystemState(7, MothershipSubsystemKind.CommandBridgeCore, new Vector3(0, 60, 100), 45000, 45000, 200f, false)
        };

        // Until this 120000 shield drops to 0.001 or below, every module except the dome is
        // invulnerable.
        return new MothershipConfig(
            ClassName: "NX-9000 Sovereign Superdreadnought",
            Faction: ZoneFaction.BeltaZaDirectorate,
            MaxShieldPoints: 120000f,
            MaxHullPoints: 180000f,
            ShieldRechargeRatePerSec: 450f,
            SubsystemConfigs: subsystems,
            PointDefenseRangeMeters: 750f,
            PointDefenseDamagePerSec: 320f
        );
    }

    public static MothershipConfig CreateSyndicateGoliathFlagship()
    {
        // These are the same kinds in the same index order as the Directorate layout, with a
        // lighter dome and heavier other modules.
        var subsystems = new MothershipSubsystemState[]
        {
            new MothershipSubsystemState(0, MothershipSubsystemKind.ShieldGeneratorDome, new Vector3(0, 30, -160), 22000, 22000, 140f, false),
            new MothershipSubsystemState(1, MothershipSubsystemKind.CoolingRadiator, new Vector3(-80, 10, 40), 16000, 16000, 130f, false),
            new MothershipSubsystemState(2, MothershipSubsystemKind.CoolingRadiator, new Vector3(80, 10, 40), 16000, 16000, 130f, false),
            new MothershipSubsystemState(3, MothershipSubsystemKind.PointDefenseFlakBattery, new Vector3(-50, 25, -60), 14000, 14000, 110f, false),
            new MothershipSubsystemState(4, MothershipSubsystemKind.PointDefenseFlakBattery, new Vector3(50, 25, -60), 14000, 14000, 110f, false),
            new MothershipSubsystemState(5, MothershipSubsystemKind.HeavyBeamTurret, new Vector3(-60, -15, -100), 20000, 20000, 150f, false),
            new MothershipSubsystemState(6, MothershipSubsystemKind.HeavyBeamTurret, new Vector3(60, -15, -100), 20000, 20000, 150f, false),
            new MothershipSubsystemState(7, MothershipSubsystemKind.CommandBridgeCore, new Vector3(0, 50, 90), 48000, 48000, 220f, false)
        };

        return new MothershipConfig(
            ClassName: "KR-88 Goliath Flagship",
            Faction: ZoneFaction.SovereignSyndicate,
            MaxShieldPoints: 110000f,
            MaxHullPoints: 200000f,
            ShieldRechargeRatePerSec: 400f,
            SubsystemConfigs: subsystems,
            PointDefenseRangeMeters: 800f,
            PointDefenseDamagePerSec: 360f
        );
    }
}

/// <summary>
/// BuildTelemetry divides the live pools by these maximums and shows 0 when a maximum is not
/// positive.
/// </summary>
public readonly record struct MothershipConfig(
    String ClassName,
    ZoneFaction Faction,
    Single MaxShieldPoints,
    Single MaxHullPoints,
    Single ShieldRechargeRatePerSec,
    ReadOnlyMemory<MothershipSubsystemState> SubsystemConfigs,
    Single PointDefenseRangeMeters,
    Single PointDefenseDamagePerSec
);
