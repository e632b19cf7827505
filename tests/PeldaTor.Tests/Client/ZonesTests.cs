using System.Numerics;
using System.Reflection;
using BeltaZa.PeldaTor.Client.Combat;
using BeltaZa.PeldaTor.Client.Nodes;
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Zones;
using Godot;
using Quaternion = System.Numerics.Quaternion;
using Vector3 = System.Numerics.Vector3;

namespace PeldaTor.Tests.Client;

[Collection(SceneTreeCollection.Name)]
public class ZonesTests
{
    // Zone 0's only gate (radius 40) leads to gate 1001 of zone 10, whose radar label is "Warp Corridor Meridian".
    private static readonly Vector3 SandboxGate = new(0f, 150f, 3500f);

    // Puts the craft at a point through the game's own reset path, as LoadZone and ResetPlayerKinematics do.
    private static void PlaceCraft(RunningScene<UniverseZoneSessionNode> scene, Vector3 position)
    {
        var rig = (OryxCradleFlightRigController)typeof(UniverseZoneSessionNode)
            .GetField("_rigController", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(scene.Root)!;
        rig.TickRunner.Reset(FlightKinematics.CreateInitial(position, Quaternion.Identity, 100f));
    }

    private static Vector3 Craft(RunningScene<UniverseZoneSessionNode> scene)
    {
        Godot.Vector3 p = scene.Find<Node3D>("PlayerFrameHullRoot").Position;
        return new Vector3(p.X, p.Y, p.Z);
    }

    [Fact]
    public void Key_1_loads_zone_10_with_its_bounds_nav_points_spawn_and_drones()
    {
        using var scene = new RunningScene<UniverseZoneSessionNode>(frames: 60);
        Assert.Contains("Warp Corridor Apex 3500M", scene.Drawn("TacticalOsHudUniverse"));

        scene.Run("key Key1");
        scene.Tree.RunFrames(1);

        // No zone scene file exists: the sandbox zone node is gone and no other takes its place.
        Assert.Null(scene.Tree.FindNode("OryxCradleCombatSandboxZone"));
        Assert.True(Vector3.Distance(new Vector3(0f, 150f, 0f), Craft(scene)) < 1f);
        // AeroBase Apex's gate is on the radar and its floor at height 0 is 150 m below the spawn.
        string hud = scene.Drawn("TacticalOsHudUniverse");
        Assert.Contains("Warp Corridor Meridian 4200M", hud);
        Assert.Contains("BOUNDARY WARNING // 150M", hud);
        Assert.DoesNotContain("Warp Corridor Apex", hud);
        TargetDroneViewNode drone = scene.Find<TargetDroneViewNode>("TargetDrone_01");
        Assert.Equal(new Godot.Vector3(0f, 195f, -350f), drone.HomePosition);
    }

    [Fact]
    public void Craft_at_the_gate_of_zone_0_lands_ahead_of_the_linked_gate_in_zone_10()
    {
        using var scene = new RunningScene<UniverseZoneSessionNode>(frames: 61);

        PlaceCraft(scene, SandboxGate);
        scene.Tree.RunFrames(2);

        Assert.Null(scene.Tree.FindNode("OryxCradleCombatSandboxZone"));
        Assert.Contains("Warp Corridor Meridian", scene.Drawn("TacticalOsHudUniverse"));
        // Gate 1001 sits at z 4200 facing -Z; the craft leaves it 120 m out, at its 45 m/s minimum speed.
        Vector3 craft = Craft(scene);
        Assert.InRange(craft.Z, 4080f - 2f, 4080f - 0.5f);
        Assert.Equal(150f, craft.Y, 0.5f);
    }

    [Fact]
    public void Gate_activates_within_its_radius_only()
    {
        using var scene = new RunningScene<UniverseZoneSessionNode>(frames: 61);

        PlaceCraft(scene, SandboxGate + new Vector3(42f, 0f, 0f));
        scene.Tree.RunFrames(2);
        Assert.Contains("Warp Corridor Apex", scene.Drawn("TacticalOsHudUniverse"));

        PlaceCraft(scene, SandboxGate + new Vector3(38f, 0f, 0f));
        scene.Tree.RunFrames(2);
        Assert.Contains("Warp Corridor Meridian", scene.Drawn("TacticalOsHudUniverse"));
    }

    [Fact]
    public void Cooldown_holds_the_craft_for_1_s_after_a_zone_key_and_3_s_after_a_warp()
    {
        using var scene = new RunningScene<UniverseZoneSessionNode>(frames: 61);

        scene.Run("key Key0");
        PlaceCraft(scene, SandboxGate);
        scene.Tree.RunFrames(55);
        Assert.Contains("Warp Corridor Apex", scene.Drawn("TacticalOsHudUniverse"));
        PlaceCraft(scene, SandboxGate);
        scene.Tree.RunFrames(6);
        Assert.Contains("Warp Corridor Meridian", scene.Drawn("TacticalOsHudUniverse"));

        // Zone 10's gate 1001 leads on to zone 11 (gates Apex and Citadel), but not within 3 s of the arrival.
        var meridianGate = new Vector3(0f, 150f, 4200f);
        PlaceCraft(scene, meridianGate);
        scene.Tree.RunFrames(170);
        Assert.DoesNotContain("Citadel", scene.Drawn("TacticalOsHudUniverse"));
        PlaceCraft(scene, meridianGate);
        scene.Tree.RunFrames(12);
        Assert.Contains("Warp Corridor Citadel", scene.Drawn("TacticalOsHudUniverse"));
    }

    [Fact]
    public void Gate_to_a_zone_the_registry_does_not_hold_resolves_no_transit()
    {
        var bounds = new AirspaceBounds(new Vector3(-5000f), new Vector3(5000f), 250f);
        WarpGateDefinition[] gates = { new(7, "To Nowhere", 0, 99, 9901, SandboxGate, Quaternion.Identity) };
        var registry = new ZoneRegistry(new[] { new ZoneDefinition(0, "Cradle", bounds, ZoneFaction.Neutral, ZoneBiome.TemperateRunway, gates) });
        var craft = FlightKinematics.CreateInitial(SandboxGate, Quaternion.Identity, 100f);

        Assert.False(new DeterministicWarpGateResolver().TryResolveTransit(registry, 0, 7, craft, 0f, 0f, 0.5f, out WarpTransitResult result));
        Assert.Equal(WarpTransitResult.Failed, result);
    }
}
