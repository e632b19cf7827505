/*
 * Starts UniverseZoneSessionNode, the host's default root, for 60 frames and checks the sandbox
 * zone's ring gates, the universe HUD, the quest tracker at 0/3 drones and four visible drones.
 */
using BeltaZa.PeldaTor.Client.Combat;
using BeltaZa.PeldaTor.Client.Nodes;
using Godot;

namespace PeldaTor.Tests.Client;

[Collection(SceneTreeCollection.Name)]
public class StartTests
{
    [Fact]
    public void Universe_start_loads_the_sandbox_zone_with_hud_quest_tracker_and_drones()
    {
        using var scene = new RunningScene<UniverseZoneSessionNode>(frames: 60);

        Node zone = scene.Find<Node3D>("OryxCradleCombatSandboxZone");
        Assert.Contains(zone.GetChildren(), n => n.Name.ToString().StartsWith("CourseRingGate_"));
        Assert.Contains("BELTAZA OS", scene.Drawn("TacticalOsHudUniverse"));
        Assert.Contains("Eliminate combat simulation drones 0/3", scene.Drawn("QuestTrackerUniverse"));
        Assert.Equal(4, scene.Root.GetChildren().OfType<TargetDroneViewNode>().Count(d => d.Visible));
    }
}
