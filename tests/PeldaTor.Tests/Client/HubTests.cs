/*
 * Drives the spaceport hub concourse scene with the host's text commands and frame steps, then
 * checks nodes, drawn strings and the hub pilot's RPG state. Each test builds its own RunningScene
 * and disposes it, so no state carries between tests. The private helpers wrap repeated input
 * sequences: OpenDialogue teleports the pilot and waits before pressing E, ClickPanel offsets
 * trade-terminal points into the viewport, and MouseClick sends absolute viewport clicks. The
 * asserted numbers depend on the hub's starting data: 0 credits, 10 Nanite Repair Kits in cargo
 * and one unspent skill point.
 */
using BeltaZa.PeldaTor.Client.Nodes;
using BeltaZa.PeldaTor.Client.Nodes.Hubs;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Npc.Dialogue;
using BeltaZa.PeldaTor.Core.PvE;
using BeltaZa.PeldaTor.Core.Skills;
using Godot;

namespace PeldaTor.Tests.Client;

/// <summary>
/// The collection definition disables parallel runs, so this class never overlaps another scene
/// test that shares the tree's static input and clock.
/// </summary>
[Collection(SceneTreeCollection.Name)]
public class HubTests
{
    // Three metres in front of each broker's booth, on the concourse side.
    private static readonly Vector3 AtVance = new(12.7f, 0f, -12f);
    /// <summary>
    /// Ramos mirrors Vance across z = 0; the theory below negates x for Kaelen and Thorne.
    /// </summary>
    private static readonly Vector3 AtRamos = new(12.7f, 0f, 12f);

    [Fact]
    public void Hub_start_builds_concourse_stations_and_brokers_with_the_pilot_at_spawn()
    {
        // The constructor runs ten frames after adding the root, so the concourse has finished
        // building before the asserts.
        using var scene = new RunningScene<SpaceportHubConcourseNode>(frames: 10);

        // Only direct children of the root are counted, and five brokers are expected even though
        // the theory below visits four.
        Assert.Equal(5, scene.Root.GetChildren().OfType<NpcBrokerNode>().Count());
        Assert.Contains("AIRSPACE ZONE 10", scene.Find<Label3D>("CatapultLaunchLabel").Text);
        Assert.NotNull(scene.Root.FiringRangeBay);
        Assert.NotNull(scene.Root.WarRoomHolotable);
        Assert.NotNull(scene.Root.DrydockTurntable.FindChild("LeftPrimaryGunPod", true, false));
        Vector3 pilot = scene.Root.PilotNode.Position;
        // Only X and Z are compared, so the pilot's settled height does not affect the spawn
        // check.
        Assert.Equal((6f, 0f), (pilot.X, pilot.Z));
    }

    [Fact]
    public void Walking_W_moves_the_pilot_forward_Shift_sprints_further_and_Space_jumps()
    {
        using var scene = new RunningScene<SpaceportHubConcourseNode>(frames: 10);
        scene.Run("key Space");
        scene.Tree.RunFrames(8);
        // Eight frames after Space the pilot must be more than 0.2 above the floor.
        Assert.True(scene.Root.PilotNode.Position.Y > 0.2f);

        // Sixty frames let the jump land before the walk measurements start.
        scene.Tree.RunFrames(60);
        float walked = Walk(scene, sprint: false);
        float sprinted = Walk(scene, sprint: true);
        // Walking must cover more than 2 units in 60 frames, and sprinting must beat walking by
        // more than 1 unit.
        Assert.True(walked > 2f && sprinted > walked + 1f, $"walk {walked}, sprint {sprinted}");
    }

    [Theory]
    [InlineData(12.7f, -12f, "VANCE", "TradeTerminal")]
    [InlineData(12.7f, 12f, "RAMOS", "Warehouse")]
    [InlineData(-12.7f, -12f, "KAELEN", "SkillTree")]
    [InlineData(-12.7f, 12f, "THORNE", "QuestJournal")]
    public void E_at_a_broker_opens_the_dialogue_and_its_first_option_opens_the_station_screen(float x, float z, string broker, string screen)
    {
        using var scene = new RunningScene<SpaceportHubConcourseNode>(frames: 2);
        OpenDialogue(scene, new Vector3(x, 0f, z));
        // NameLabel holds the broker's name in capitals, as given in the inline data.
        Assert.Equal(broker, scene.Find<Label>("NameLabel").Text);

        // Key1 picks the first dialogue option, which must hide the dialogue, show the station
        // screen and set the pilot's menu flag.
        scene.Run("key Key1");
        Assert.False(scene.Find<Control>("DialogueBox").Visible);
        Assert.True(scene.Find<Control>(screen).Visible);
        Assert.True(scene.Root.PilotNode.IsMenuOpen);

        // A single Escape closes the station screen and clears the flag.
        scene.Run("key Escape");
        Assert.False(scene.Find<Control>(screen).Visible);
        Assert.False(scene.Root.PilotNode.IsMenuOpen);
    }

    [Fact]
    public void Closing_the_journal_over_a_dialogue_keeps_the_dialogue_modal()
    {
        using var scene = new RunningScene<SpaceportHubConcourseNode>(frames: 2);
        OpenDialogue(scene, AtVance);
        scene.Run("key L");
        // The second L closes the journal opened over the dialogue, and the dialogue and the menu
        // flag must both survive it.
        scene.Run("key L");
        Assert.True(scene.Find<Control>("DialogueBox").Visible);
        Assert.True(scene.Root.PilotNode.IsMenuOpen);

        // One more Escape closes the dialogue and releases the pilot.
        scene.Run("key Escape");
        Assert.False(scene.Root.PilotNode.IsMenuOpen);
    }

    [Fact]
    public void A_broker_out_of_reach_gives_no_prompt_and_E_opens_nothing()
    {
        using var scene = new RunningScene<SpaceportHubConcourseNode>(frames: 2);
        // This point is 4.7 units short of Vance's stand point; OpenDialogue still presses E
        // there, yet neither the prompt nor the dialogue appears.
        OpenDialogue(scene, new Vector3(8f, 0f, -12f));

        Assert.False(scene.Find<Control>("InteractPrompt").Visible);
        Assert.False(scene.Find<Control>("DialogueBox").Visible);
    }

    [Fact]
    public void Journal_accepts_a_contract_the_tracker_shows_it_and_claiming_pays_the_hub_pilot()
    {
        using var scene = new RunningScene<SpaceportHubConcourseNode>(frames: 2);
        scene.Run("key L");
        Press(scene, "ACCEPT CONTRACT");
        scene.Run("key L");
        // One frame lets the quest tracker redraw after the journal closes.
        scene.Tree.RunFrames(1);
        Assert.Contains("TRIAL OF THE TALON", scene.Drawn("QuestTracker"));

        for (int i = 0; i < 3; i++)
        {
            // Kills are recorded straight on the quest coordinator; three swarm drones are taken
            // to complete the accepted contract.
            scene.Root.PilotNode.QuestCoordinator.RecordMobKill(MobArchetype.SwarmDrone, EliteModifierKind.None);
        }

        scene.Run("key L");
        Press(scene, "CLAIM REWARDS");
        // Starting from 0 credits, the claim leaves exactly 500, and quest 101 must be marked
        // completed.
        Assert.Equal(500, scene.Root.RpgCoordinator.Credits);
        Assert.True(scene.Root.PilotNode.QuestCoordinator.IsQuestCompleted(101));
    }

    [Fact]
    public void Trade_terminal_refuses_a_purchase_short_of_credits_then_sells_and_buys()
    {
        using var scene = new RunningScene<SpaceportHubConcourseNode>(frames: 2);
        var rpg = scene.Root.RpgCoordinator;
        OpenDialogue(scene, AtVance);
        scene.Run("key Key1");

        // Panel point (480, 410) becomes viewport (1080, 680) through ClickPanel.
        ClickPanel(scene, 480, 410); // purchase x1 of the first row (100 CR) with 0 CR
        Assert.Contains("INSUFFICIENT CREDITS: 100 CR REQUIRED.", scene.Drawn("TradeTerminal"));
        Assert.Equal(0, rpg.Inventory.CountItem(8006));

        ClickPanel(scene, 200, 60); // sell tab
        ClickPanel(scene, 50, 110); // first cargo row: 10 Nanite Repair Kits, bid 52 CR
        // Two action clicks sell two kits at 52 CR each, so credits go 0 → 104 and kits 10 → 8.
        ClickPanel(scene, 480, 410);
        ClickPanel(scene, 480, 410);
        Assert.Equal(104, rpg.Credits);
        Assert.Equal(8, rpg.Inventory.CountItem(8001));

        ClickPanel(scene, 40, 60); // buy tab, first row selected
        // Buying the 100 CR first row takes credits from 104 to 4.
        ClickPanel(scene, 480, 410);
        Assert.Equal(4, rpg.Credits);
        Assert.Equal(1, rpg.Inventory.CountItem(8006));
        Assert.Contains("CREDITS: 4 CR", scene.Drawn("TradeTerminal"));
    }

    [Fact]
    public void Warehouse_deposits_a_cargo_stack_and_withdraws_it_and_a_full_tab_keeps_the_cargo()
    {
        using var scene = new RunningScene<SpaceportHubConcourseNode>(frames: 2);
        var rpg = scene.Root.RpgCoordinator;
        OpenDialogue(scene, AtRamos);
        scene.Run("key Key1");

        // MouseClick uses absolute viewport coordinates, not panel offsets; clicking a cargo slot
        // moves the whole stack of 10 into the vault.
        MouseClick(scene, 1350, 330); // first cargo slot: 10 Nanite Repair Kits
        Assert.Equal(0, rpg.Inventory.CountItem(8001));
        // The vault draws the item name cut short, so only its prefix is matched.
        Assert.Contains("Nanite Re", scene.Drawn("Warehouse"));

        // Clicking the vault slot brings all 10 kits back into cargo.
        MouseClick(scene, 640, 400); // first vault slot
        Assert.Equal(10, rpg.Inventory.CountItem(8001));

        // The minerals tab draws the ore and leaves the repair kits out.
        Stations(scene).WarehouseCargo.SetFilter(InventoryFilterTab.Minerals);
        // One frame lets the cargo grid redraw after the filter is changed in code.
        scene.Run("frames 1");
        Assert.Contains("Refi", scene.Drawn("WarehouseCargo"));
        Assert.DoesNotContain("Nani", scene.Drawn("WarehouseCargo"));

        var generalTab = Stations(scene).Vault.GetTab(0).Bag;
        // Ids 60001 to 60048 are 48 distinct single-item minerals, enough to fill the vault's
        // general tab.
        for (uint id = 1; id <= 48; id++)
        {
            generalTab.TryAddItem(InventoryItemData.CreateMineral(60000 + id, "Filler"), 1, out _);
        }

        MouseClick(scene, 1350, 330);
        // With the tab full, clicking the cargo stack leaves all 10 kits in cargo.
        Assert.Equal(10, rpg.Inventory.CountItem(8001));
    }

    [Fact]
    public void Skill_tree_click_spends_the_one_point_on_a_rank_and_a_second_click_is_refused()
    {
        using var scene = new RunningScene<SpaceportHubConcourseNode>(frames: 2);
        // This is Kaelen's stand point from the theory above.
        OpenDialogue(scene, new Vector3(-12.7f, 0f, -12f));
        scene.Run("key Key1");

        MouseClick(scene, 700, 370); // Frenzy, first card of the Interceptor tree
        // The second click on the same card is refused, so the rank stays 1 and the one point is
        // spent only once.
        MouseClick(scene, 700, 370);
        var progression = Stations(scene).SkillProgression;
        Assert.Equal(1, progression.GetSkillRank(SkillId.IFrameFrenzy));
        Assert.Equal(0, progression.UnallocatedSkillPoints);
        Assert.Contains("UNSPENT SP: 0", scene.Drawn("SkillTree"));
    }

    [Fact]
    public void Workbench_action_opens_the_enhancement_workbench_and_Space_upgrades_the_primary_weapon()
    {
        using var scene = new RunningScene<SpaceportHubConcourseNode>(frames: 2);
        var rpg = scene.Root.RpgCoordinator;
        // TryOpen opens the workbench directly, without going through a broker dialogue.
        Assert.True(Stations(scene).TryOpen(DialogueActionKind.OpenWorkbench));

        scene.Run("key Space");
        // Space performs one upgrade: the primary weapon reaches level 1 and 18 units of item 9001
        // remain.
        Assert.Equal(1, rpg.Loadout.GetSlot(EquipmentSlotKind.StandardPrimaryWeapon)!.Value.UpgradeLevel);
        Assert.Equal(18, rpg.Inventory.CountItem(9001));
        Assert.Contains("UPGRADE SUCCESS! Reinforcement level increased to +1.", scene.Drawn("EnhancementWorkbench"));
        // TryOpen for the consignment action returns false in this state.
        Assert.False(Stations(scene).TryOpen(DialogueActionKind.OpenConsignment));
    }

    [Fact]
    public void Stations_answer_F_G_and_T_and_the_drydock_and_holotable_turn()
    {
        using var scene = new RunningScene<SpaceportHubConcourseNode>(frames: 2);
        var range = scene.Find<Label3D>("FiringRangeTelemetryHoloscreen");
        string firstSalvo = range.Text;
        scene.Run("key F");
        // Pressing F fires a salvo that changes the range telemetry text.
        Assert.NotEqual(firstSalvo, range.Text);

        scene.Run("key G");
        scene.Run("key G");
        Assert.Contains("TARGET RANK +14 STABILITY CONTAINED", scene.Find<Label3D>("EnchantSurgeBroadcastBanner").Text);

        scene.Run("key T");
        // After T the pilot must be within 0.05 units of (13, 0.5, -4), measured with the distance
        // comparer at the end of the class.
        Assert.Equal(new Vector3(13f, 0.5f, -4f), scene.Root.PilotNode.Position, new Vector3Tolerance(0.05f));

        float turntable = scene.Find<Node3D>("TurntablePlatform").Rotation.Y;
        float globe = scene.Find<Node3D>("HolographicGlobePivot").Rotation.Y;
        // Thirty frames must turn both the drydock turntable and the holotable globe.
        scene.Tree.RunFrames(30);
        Assert.NotEqual(turntable, scene.Find<Node3D>("TurntablePlatform").Rotation.Y);
        Assert.NotEqual(globe, scene.Find<Node3D>("HolographicGlobePivot").Rotation.Y);
    }

    [Fact]
    public void E_at_the_landing_pad_raises_LaunchAirspaceRequested_with_the_flight_zone_and_kinematics()
    {
        using var scene = new RunningScene<SpaceportHubConcourseNode>(frames: 2);
        LaunchAirspaceEventArgs? launch = null;
        scene.Root.LaunchAirspaceRequested += (_, args) => launch = args;

        // The pilot is still at spawn (6, 0) here, and pressing E there raises the launch event
        // without any teleport.
        scene.Run("key E");
        Assert.NotNull(launch);
        Assert.Equal(10u, launch.FlightZoneId);
        // These are System.Numerics vectors, taken from the event's kinematics and not from Godot
        // nodes.
        Assert.Equal(new System.Numerics.Vector3(0f, 80f, 0f), launch.LaunchKinematics.Position);
        Assert.Equal(new System.Numerics.Vector3(0f, 0f, -160f), launch.LaunchKinematics.LinearVelocity);
    }

    // Walking onto the pad replaces the hub with the flight session in the hub's zone.
    [Fact]
    public void Walking_onto_the_landing_pad_replaces_the_hub_with_the_flight_session_at_the_launch_point()
    {
        using var scene = new RunningScene<SpaceportHubConcourseNode>(frames: 2);
        scene.Run("hold A");
        // The loop stops as soon as the tree's current scene changes, or after 300 frames.
        for (int frame = 0; frame < 300 && scene.Tree.CurrentScene == scene.Root; frame++) scene.Tree.RunFrames(1);
        scene.Run("release A");
        scene.Tree.RunFrames(1);

        Assert.IsType<UniverseZoneSessionNode>(scene.Tree.CurrentScene);
        // The old hub root must have been freed, not just detached from the tree.
        Assert.False(GodotObject.IsInstanceValid(scene.Root));
        Vector3 hull = scene.Find<Node3D>("PlayerFrameHullRoot").Position;
        Assert.Equal((0f, 80f), (hull.X, hull.Y));
        // The lower bound -160/60 - 0.1 ≈ -2.77 allows at most about one 1/60 s step at the launch
        // velocity of -160 along Z.
        Assert.InRange(hull.Z, -160f / 60f - 0.1f, 0f);
        Assert.Contains("Warp Corridor Meridian 42", scene.Drawn("TacticalOsHudUniverse"));
    }

    private static float Walk(RunningScene<SpaceportHubConcourseNode> scene, bool sprint)
    {
        // Forward is -Z, so the distance is the start Z minus the end Z.
        float startZ = scene.Root.PilotNode.Position.Z;
        // Shift is held before W and released after it, so the whole 60 frames are sprinted.
        if (sprint) scene.Run("hold Shift");
        scene.Run("hold W");
        scene.Tree.RunFrames(60);
        scene.Run("release W");
        if (sprint) scene.Run("release Shift");
        float distance = startZ - scene.Root.PilotNode.Position.Z;
        // Sixty idle frames let the pilot stop before the caller takes its next measurement.
        scene.Tree.RunFrames(60);
        return distance;
    }

    private static void OpenDialogue(RunningScene<SpaceportHubConcourseNode> scene, Vector3 standAt)
    {
        scene.Root.PilotNode.TeleportTo(standAt);
        // Three frames let the broker's reach register the teleported pilot before E is pressed.
        scene.Tree.RunFrames(3);
        scene.Run("key E");
    }

    private static HubStationScreens Stations(RunningScene<SpaceportHubConcourseNode> scene) =>
        scene.Root.PilotNode.NpcInteraction!.Stations!;

    private static void Press(RunningScene<SpaceportHubConcourseNode> scene, string text) =>
        scene.Root.FindChildren("*", "Button", true, false).OfType<Button>().First(b => b.Text == text).EmitPressed();

    // The trade terminal's 720x540 panel sits centred in the 1920x1080 viewport, at (600, 270).
    private static void ClickPanel(RunningScene<SpaceportHubConcourseNode> scene, float x, float y)
    {
        // The 600 and 270 offsets follow from (1920-720)/2 and (1080-540)/2.
        scene.Run($"click TradeTerminal {600 + x} {270 + y}");
        scene.Tree.RunFrames(1);
    }

    private static void MouseClick(RunningScene<SpaceportHubConcourseNode> scene, float x, float y)
    {
        scene.Run($"mouse {x} {y}");
        scene.Run("mousebutton left down");
        scene.Run("mousebutton left up");
        // One frame after the press and release lets the target screen redraw.
        scene.Tree.RunFrames(1);
    }

    private sealed class Vector3Tolerance(float tolerance) : IEqualityComparer<Vector3>
    {
        /// <summary>
        /// Two vectors count as equal when they are no more than the tolerance apart.
        /// </summary>
        public bool Equals(Vector3 a, Vector3 b) => a.DistanceTo(b) <= tolerance;
        /// <summary>
        /// A constant hash keeps every pair that Equals accepts in the same hash bucket, which
        /// tolerant equality needs.
        /// </summary>
        public int GetHashCode(Vector3 v) => 0;
    }
}
