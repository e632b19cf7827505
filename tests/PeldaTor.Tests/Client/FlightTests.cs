using BeltaZa.PeldaTor.Client.Audio;
using BeltaZa.PeldaTor.Client.Combat;
using BeltaZa.PeldaTor.Client.Nodes;
using BeltaZa.PeldaTor.Core.Inventory;
using Godot;

namespace PeldaTor.Tests.Client;

// Flight, combat, loot, quest, HUD, audio and device detection from the universe start.
[Collection(SceneTreeCollection.Name)]
public class FlightTests
{
    /// <summary>
    /// Node name read for its drawn text by Hud, and passed to the tree command by Shapes.
    /// </summary>
    private const string HudPath = "TacticalOsHudUniverse";
    private const string TrackerPath = "QuestTrackerUniverse";

    [Fact]
    public void Held_keys_mouse_and_joypad_axes_fly_the_craft_and_the_hud_shows_speed_and_heading()
    {
        using var scene = Start();
        Node3D hull = scene.Find<Node3D>("PlayerFrameHullRoot");
        Assert.Contains("[HOVER]", Hud(scene));

        scene.Run("hold W");
        scene.Run("frames 120");
        // The regex takes only a three-digit airspeed from 100.0 to 199.9 after 120 frames of
        // thrust, and the Z check shows that forward flight moves the hull toward negative Z.
        Assert.Matches(@"AIRSPEED:\s+1\d\d\.\d m/s", Hud(scene));
        Assert.True(hull.Position.Z < -100f);
        Assert.Contains("HDG 000", Hud(scene));

        // 960,540 is the point the tests use to re-centre the cursor, so 1400 puts the cursor to
        // the right of it and should turn the nose.
        scene.Run("mouse 1400 540");
        scene.Run("frames 30");
        string heading = HeadingOf(scene);
        Assert.NotEqual("000", heading);

        // The cursor goes back to 960,540 first, so the next change in heading can only come from
        // the joypad axes.
        scene.Run("mouse 960 540");
        scene.Run("joy A");
        scene.Run("axis RightX 1");
        scene.Run("axis LeftX -1");
        scene.Run("frames 30");
        Assert.NotEqual(heading, HeadingOf(scene));
    }

    // A and D turn the nose, the arrow keys pitch it.
    [Fact]
    public void A_and_D_yaw_and_the_arrow_keys_pitch()
    {
        using var scene = Start();
        Node3D hull = scene.Find<Node3D>("PlayerFrameHullRoot");
        scene.Run("hold A");
        scene.Run("frames 30");
        scene.Run("release A");
        Assert.NotEqual("000", HeadingOf(scene));

        // Pitch is measured from its value after the yaw, and a change of more than 0.1 rad
        // passes.
        float pitch = hull.Rotation.X;
        scene.Run("hold Up");
        scene.Run("frames 30");
        Assert.True(MathF.Abs(hull.Rotation.X - pitch) > 0.1f);
    }

    // Rolled past 90 degrees the craft still flies along -Z, so the heading stays 000.
    [Fact]
    public void A_roll_past_ninety_degrees_leaves_the_heading_at_000()
    {
        using var scene = Start();
        scene.Run("hold E");
        scene.Run("frames 40");
        // A Z rotation above PI/2 means the roll has gone past 90 degrees.
        Assert.True(MathF.Abs(scene.Find<Node3D>("PlayerFrameHullRoot").Rotation.Z) > MathF.PI / 2f);
        Assert.Contains("HDG 000", Hud(scene));
    }

    // Each missile of a salvo is a secondary shot for the launch sound and the accuracy.
    [Fact]
    public void Missile_salvos_play_the_launch_sound_and_count_as_shots()
    {
        using var scene = Start();
        scene.Run("frames 60");
        scene.Run("mousebutton right down");
        scene.Run("frames 600");
        Assert.True(scene.Find<AudioStreamPlayer>("MissilePlayer").FramesPlayed > 0);
        // The ACC value must be 1 to 100 percent, which needs at least one hit.
        Assert.Matches(@"ACC:\s+([1-9]\d?|100)%", Hud(scene));
    }

    [Fact]
    public void Held_fire_hits_a_drone_until_it_dies_with_combat_text_tracers_and_accuracy()
    {
        using var scene = Start();
        TargetDroneViewNode drone = Drone(scene, "TargetDrone_03");
        // Full vitals are saved before firing so that any later drop can be seen.
        float fullShield = drone.Vitals.ShieldPoints, fullHull = drone.Vitals.HullIntegrity;
        HoverPastTheDummy(scene);
        // The tracer mesh is the ImmediateMesh of the first MeshInstance3D child; any vertices
        // seen during a poll count as a drawn tracer.
        var tracer = (ImmediateMesh)scene.Find<Node3D>("CombatTracerRendererRuntime").GetChildren().OfType<MeshInstance3D>().First().Mesh!;

        bool sawTracer = false, sawText = false, sawShieldDrop = false, sawHullDrop = false;
        // Tracers and combat text may appear only for a short time, so each flag is ORed over
        // every poll; the loop stops when the drone is hidden.
        HoldFire(scene, () =>
        {
            sawTracer |= tracer.Vertices.Count > 0;
            sawText |= scene.Root.GetChildren().OfType<FloatingCombatTextNode>().Any();
            sawShieldDrop |= drone.Vitals.ShieldPoints < fullShield;
            sawHullDrop |= drone.Vitals.HullIntegrity < fullHull;
            return !drone.Visible;
        });

        Assert.True(sawShieldDrop && sawHullDrop && sawText && sawTracer);
        Assert.False(drone.Vitals.IsAlive);
        Assert.Matches(@"BURST DPS:\s+\d+ \| 10s AVG:\s+[1-9]\d* \| ACC:\s+[1-9]\d*%", Hud(scene));

        // 50 damage each second reads 50 on the 10 s average once the kill has left the window.
        var analytics = RpgTests.Rig(scene).CombatAnalytics;
        // Damage is then fed straight into CombatAnalytics, with no weapon involved: 12 rounds of
        // 60 frames run longer than the 10 s window.
        scene.Run("frames 30");
        for (int second = 0; second < 12; second++)
        {
            analytics.RecordDamageDealt(50f, false);
            scene.Run("frames 60");
        }
        Assert.Matches(@"10s AVG:\s+50 \|", Hud(scene));
    }

    [Fact]
    public void The_radar_locks_a_drone_ahead_and_the_hud_draws_the_lock_bracket()
    {
        using var scene = Start();
        // Ten frames after start the radar is still locking and no bracket is drawn; after 60 more
        // frames the lock and its distance show.
        Assert.Contains("RADAR: Locking", Hud(scene));
        Assert.DoesNotContain("LOCK //", Hud(scene));

        scene.Run("frames 60");
        Assert.Contains("RADAR: Locked", Hud(scene));
        Assert.Matches(@"LOCK // \d+M", Hud(scene));
    }

    [Fact]
    public void A_killed_drone_drops_cargo_that_the_tractor_beam_puts_into_the_inventory()
    {
        using var scene = Start();
        HoverPastTheDummy(scene);
        HoldFire(scene, () => !Drone(scene, "TargetDrone_03").Visible);
        FloatingCargoContainerViewNode loot = Assert.Single(scene.Root.GetChildren().OfType<FloatingCargoContainerViewNode>(),
            n => n.Name.ToString() == "LootBox_103000");
        // Only the first eight characters of the name are kept for the search in the inventory
        // drawing.
        string cargo = loot.Container.Item.Name[..8];

        // A hold with room for one unit takes one; the box keeps the rest until a slot frees up.
        InventoryBag bag = RpgTests.Rig(scene).RpgCoordinator.Inventory;
        InventoryItemData item = loot.Container.Item;
        int dropped = loot.Container.Quantity;
        // After the clear the cargo stack takes slot 0 with room for just one more unit, and
        // ballast then fills the empty slots until TryAddItem fails.
        bag.Clear();
        bag.TryAddItem(item, item.MaxStack - 1, out _);
        while (bag.TryAddItem(InventoryItemData.CreateConsumable(7000, "Ballast", 1f, 1), 1, out _)) { }
        // The beam should move exactly one unit. For example, with MaxStack 50 and 3 dropped, the
        // bag holds 50 and the box keeps 2.
        PullIn(scene, loot, () => loot.Container.Quantity == dropped - 1);
        // Slot 1 holds the first ballast unit, so removing it opens one empty slot for the rest of
        // the box. In the example above, 49 + 3 = 52 units end up in the bag.
        bag.TryDeductFromSlot(1, 1);
        PullIn(scene, loot);
        Assert.Equal(item.MaxStack - 1 + dropped, bag.CountItem(item.ItemId));
        scene.Run("key I");
        scene.Run("frames 1");
        Assert.Contains(cargo, scene.Drawn("TacticalInventoryGridRuntime"));
    }

    // Loot materials go under the ids the workbench counts.
    [Fact]
    public void A_shiny_drones_looted_microchips_count_toward_the_workbench_recipe()
    {
        using var scene = Start();
        TargetDroneViewNode shiny = Drone(scene, "TargetDrone_02");
        HoldFire(scene, () =>
        {
            // The cursor is put back on the shiny drone at every poll, so fire follows its current
            // screen position.
            PointAt(scene, shiny);
            return !shiny.Visible;
        });
        PullIn(scene, scene.Find<FloatingCargoContainerViewNode>("LootBox_102000"));

        scene.Run("key B");
        RpgTests.BenchTab(scene, 2);
        // Available must be 1 or more, which shows the looted chips are counted under the recipe's
        // ids.
        Assert.Matches(@"- Advanced Microchip: 2 \(Available: [1-9]", scene.Drawn("TacticalWorkbenchRuntime"));
    }

    [Fact]
    public void Kills_advance_quest_101_and_J_claims_its_reward_only_once_complete()
    {
        using var scene = Start();
        HoverPastTheDummy(scene);
        HoldFire(scene, () => Tracker(scene).Contains("1/3"));
        // A claim made at 1/3 must do nothing: the directive stays open and the rank stays at
        // level 1.
        scene.Run("key J");
        scene.Run("frames 1");
        Assert.Contains("Eliminate combat simulation drones 1/3", Tracker(scene));
        Assert.Contains("RANK: LEVEL 1", CharacterSheet(scene));

        HoldFire(scene, () => Tracker(scene).Contains("3/3"));
        Assert.Contains("DIRECTIVE COMPLETE", Tracker(scene));
        scene.Run("key J");
        scene.Run("frames 1");
        Assert.Contains("No active directive loaded", Tracker(scene));
        string claimed = CharacterSheet(scene);
        Assert.Contains("RANK: LEVEL 2", claimed);
        Assert.Contains("EXP: 100 / ", claimed);

        // A third J after the claim must leave the sheet unchanged, so the reward is given only
        // once.
        scene.Run("key J");
        scene.Run("frames 1");
        Assert.Equal(claimed, CharacterSheet(scene));
    }

    [Fact]
    public void Flying_out_of_the_zone_warns_and_pushes_the_craft_back()
    {
        using var scene = Start();
        Node3D hull = scene.Find<Node3D>("PlayerFrameHullRoot");
        Assert.Contains("BOUNDARY WARNING // 90M", Hud(scene));

        // Pull up, level the cursor and climb through the 2000 m ceiling.
        scene.Run("hold W");
        // With the cursor at y 200 the nose pitches up for 40 frames; the cursor is then levelled,
        // and 900 frames of thrust plus 300 of boost take the craft up through the ceiling.
        scene.Run("mouse 960 200");
        scene.Run("frames 40");
        scene.Run("mouse 960 540");
        scene.Run("frames 900");
        scene.Run("hold Space");
        scene.Run("frames 300");
        Assert.Contains("AIRSPACE VIOLATION // RETURN TO ZONE", Hud(scene));
        // The height at the time of the warning sets the bound for the push-back check below.
        float highest = hull.Position.Y;

        scene.Run("frames 300");
        // The hull must end below both that height and 2000, so it was pushed down and did not
        // just stop climbing.
        Assert.True(hull.Position.Y < Math.Min(highest, 2000f));
        Assert.Contains("AIRSPACE SAFE", Hud(scene));
    }

    [Fact]
    public void The_hud_shows_telemetry_reticle_radar_nav_points_and_device_glyphs()
    {
        using var scene = Start();
        string hud = Hud(scene);

        Assert.Contains("BELTAZA OS // I-FRAME [VX-01 TALON]", hud);
        Assert.Contains("SHD:   100% | HUL:   100% | DOMAIN: Aerial", hud);
        Assert.Contains("STATE: NormalFlight", hud);
        Assert.Contains("Warp Corridor Apex 3500M", hud);
        Assert.Contains("HDG 000 | RNG 5000M", hud);
        Assert.Contains("FIRE: [LMB/RMB] | BOOST [SPACE] | SWAP [TAB]", hud);
        // Shapes reads the "+N shapes" count from the tree output for the HUD node.
        Assert.True(Shapes(scene) > 30);
    }

    [Fact]
    public void Audio_plays_synthesised_frames_for_shots_hits_and_lock_tones()
    {
        using var scene = Start();
        long Played(string name) => scene.Find<AudioStreamPlayer>(name).FramesPlayed;
        Assert.IsType<TacticalAudioPlayer>(scene.Tree.FindNode("TacticalAudioPlayerRuntime"));
        Assert.True(Played("LockBeepPlayer") > 0);
        scene.Run("frames 60");
        Assert.True(Played("SolidLockPlayer") > 0);

        scene.Run("mousebutton left down");
        scene.Run("mousebutton right down");
        scene.Run("frames 600");

        Assert.True(Played("CannonPlayer") > 0);
        Assert.True(Played("HitPlayer") > 0);
    }

    [Fact]
    public void A_joypad_event_switches_the_device_and_glyphs_and_a_key_switches_back()
    {
        using var scene = Start();

        // An axis value of 0.1 leaves the keyboard glyphs, while 0.9 on RightY below switches to
        // the joypad glyphs.
        scene.Run("axis LeftX 0.1");
        scene.Run("frames 1");
        Assert.Contains("BOOST [SPACE] | SWAP [TAB]", Hud(scene));

        scene.Run("joy DpadUp");
        scene.Run("frames 1");
        Assert.Contains("BOOST [A] | SWAP [Y]", Hud(scene));

        scene.Run("key W");
        scene.Run("frames 1");
        Assert.Contains("BOOST [SPACE] | SWAP [TAB]", Hud(scene));

        scene.Run("axis RightY 0.9");
        scene.Run("frames 1");
        Assert.Contains("BOOST [A] | SWAP [Y]", Hud(scene));

        scene.Run("mouse 900 500");
        scene.Run("frames 1");
        Assert.Contains("BOOST [SPACE] | SWAP [TAB]", Hud(scene));
    }

    // The RPG bonuses are applied to base values each tick: they must not grow on idle ticks,
    // and a frame swap there and back must leave the interceptor as it was.
    [Fact]
    public void Rpg_bonuses_do_not_compound_over_idle_ticks_or_frame_swaps()
    {
        using var scene = Start();
        scene.Run("frames 600");
        // After 600 idle frames boost, shield and hull still read 100%, so the bonuses did not
        // grow past the base.
        Assert.Contains("BOOST:   100%", Hud(scene));
        Assert.Contains("SHD:   100% | HUL:   100%", Hud(scene));

        scene.Run("hold W");
        scene.Run("frames 300");
        // The whole AIRSPEED field up to the next bar is kept, so any change in speed text fails
        // the later checks.
        string cruise = Airspeed(scene);
        scene.Run("frames 600");
        Assert.Equal(cruise, Airspeed(scene));

        scene.Run("key Tab");
        scene.Run("frames 300");
        Assert.Contains("A-FRAME", Hud(scene));
        scene.Run("key Tab");
        scene.Run("frames 300");
        Assert.Contains("I-FRAME", Hud(scene));
        Assert.Equal(cruise, Airspeed(scene));
    }

    /// <summary>
    /// Ten frames run before any test command.
    /// </summary>
    private static RunningScene<UniverseZoneSessionNode> Start() => new(frames: 10);

    // W to fly past the practice dummy, Shift to stop among the drones.
    private static void HoverPastTheDummy(RunningScene<UniverseZoneSessionNode> scene)
    {
        scene.Run("hold W");
        scene.Run("frames 240");
        scene.Run("release W");
        scene.Run("hold Shift");
        scene.Run("frames 90");
        scene.Run("release Shift");
    }

    // Flies at the box with the cursor on it, then brakes so the tractor beam reaches it.
    private static void PullIn(RunningScene<UniverseZoneSessionNode> scene, FloatingCargoContainerViewNode loot, Func<bool>? done = null)
    {
        // By default the helper waits until the box is collected; it also stops if the box is
        // freed or leaves the tree, and after 120 rounds of 10 frames.
        done ??= () => loot.Container.IsCollected;
        scene.Run("hold W");
        for (int i = 0; i < 120 && !done() && GodotObject.IsInstanceValid(loot) && loot.IsInsideTree(); i++)
        {
            PointAt(scene, loot);
            // Within 95 units thrust stops and Shift brakes; Shift is still held when the helper
            // returns.
            if (loot.GlobalPosition.DistanceTo(scene.Find<Node3D>("PlayerFrameHullRoot").GlobalPosition) < 95f)
            {
                scene.Run("release W");
                scene.Run("hold Shift");
            }
            scene.Run("frames 10");
        }

        Assert.True(done());
    }

    // Puts the cursor on the target's place on screen.
    private static void PointAt(RunningScene<UniverseZoneSessionNode> scene, Node3D target)
    {
        // The chase camera maps the world position to screen pixels, and the values are rounded to
        // whole numbers for the mouse command.
        Vector2 onScreen = scene.Find<Camera3D>("OryxChaseCamera3D").UnprojectPosition(target.GlobalPosition);
        scene.Run($"mouse {onScreen.X:F0} {onScreen.Y:F0}");
    }

    private static void HoldFire(RunningScene<UniverseZoneSessionNode> scene, Func<bool> done)
    {
        scene.Run("mousebutton left down");
        scene.Run("mousebutton right down");
        // Polling ends after at most 9000 frames; both buttons are released before the assert, so
        // a failure does not leave them held.
        for (int frame = 0; frame < 9000 && !done(); frame += 10)
        {
            scene.Run("frames 10");
        }
        scene.Run("mousebutton left up");
        scene.Run("mousebutton right up");
        Assert.True(done());
    }

    private static string CharacterSheet(RunningScene<UniverseZoneSessionNode> scene)
    {
        // C opens the sheet, one frame draws it, and the second C closes it again, so reading the
        // sheet leaves the UI as it was.
        scene.Run("key C");
        scene.Run("frames 1");
        string text = scene.Drawn("TacticalCharacterSheetRuntime");
        scene.Run("key C");
        scene.Run("frames 1");
        return text;
    }

    private static TargetDroneViewNode Drone(RunningScene<UniverseZoneSessionNode> scene, string name) =>
        scene.Find<TargetDroneViewNode>(name);

    private static string Hud(RunningScene<UniverseZoneSessionNode> scene) => scene.Drawn(HudPath);

    private static string Tracker(RunningScene<UniverseZoneSessionNode> scene) => scene.Drawn(TrackerPath);

    private static int Shapes(RunningScene<UniverseZoneSessionNode> scene) =>
        int.Parse(System.Text.RegularExpressions.Regex.Match(scene.Run($"tree {HudPath}"), @"\+(\d+) shapes").Groups[1].Value);

    private static string Airspeed(RunningScene<UniverseZoneSessionNode> scene) =>
        System.Text.RegularExpressions.Regex.Match(Hud(scene), @"AIRSPEED:[^|]*").Value;

    /// <summary>
    /// If no heading is drawn the match fails and the result is an empty string.
    /// </summary>
    private static string HeadingOf(RunningScene<UniverseZoneSessionNode> scene) =>
        System.Text.RegularExpressions.Regex.Match(Hud(scene), @"HDG (\d{3})").Groups[1].Value;
}
