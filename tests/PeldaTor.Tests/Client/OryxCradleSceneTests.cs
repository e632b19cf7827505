using System.Globalization;
using System.Text.RegularExpressions;
using BeltaZa.PeldaTor.Client.Combat;
using BeltaZa.PeldaTor.Client.LiveOps;
using BeltaZa.PeldaTor.Client.Nodes;
using BeltaZa.PeldaTor.Core.LiveOps;
using Godot;

namespace PeldaTor.Tests.Client;

// The single-sandbox scene root, started by its class name as the host does.
[Collection(SceneTreeCollection.Name)]
public class OryxCradleSceneTests
{
    private const string Hud = "TacticalOsHudRuntime";

    /// <summary>
    /// Two frames run before any test input, and the pointer is moved to the same point each time,
    /// so every test starts from a known pointer position.
    /// </summary>
    private static RunningScene<OryxCradleSceneNode> Start()
    {
        var scene = new RunningScene<OryxCradleSceneNode>(frames: 2);
        scene.Tree.MoveMouse(new Vector2(960, 540));
        return scene;
    }

    /// <summary>
    /// The regex takes the digits and dots after the label, a colon and any spaces, so a drawn
    /// "AIRSPEED: 123.4" gives 123.4. If the label is not drawn, the group is empty and float.Parse
    /// throws, which fails the test. The invariant culture makes "." the decimal point on any
    /// machine.
    /// </summary>
    private static float HudNumber(RunningScene<OryxCradleSceneNode> scene, string label) =>
        float.Parse(Regex.Match(scene.Drawn(Hud), label + @":\s*([\d.]+)").Groups[1].Value, CultureInfo.InvariantCulture);

    [Fact]
    public void Start_builds_the_course_hud_drones_dummy_and_skill_bar()
    {
        using var scene = new RunningScene<OryxCradleSceneNode>(frames: 60);

        Assert.Contains(scene.Root.GetChildren(), n => n.Name.ToString() == "CourseRingGate_12");
        Assert.Contains("BELTAZA OS // I-FRAME", scene.Drawn(Hud));
        // Only direct children of the root that are TargetDroneViewNode and visible are counted.
        Assert.Equal(4, scene.Root.GetChildren().OfType<TargetDroneViewNode>().Count(d => d.Visible));
        Assert.True(scene.Find<TargetDummyDroneNode>("TargetDummy_01").Visible);
        Assert.Contains("Overdrive Thrust", scene.Drawn("TacticalSkillBarRuntime"));
    }

    [Fact]
    public void Throttle_flies_the_frame_forward_and_the_hud_shows_the_speed()
    {
        using var scene = Start();
        scene.Tree.PressKey(Key.W);
        // W is held down for the full 120 frames and let go only after them.
        scene.Tree.RunFrames(120);
        scene.Tree.ReleaseKey(Key.W);

        Assert.True(HudNumber(scene, "AIRSPEED") > 100f);
        // Moving forward shows up as a falling Z, so after 120 frames the hull root must be more
        // than 100 units along -Z.
        Assert.True(scene.Find<Node3D>("PlayerFrameHullRoot").Position.Z < -100f);
    }

    [Fact]
    public void Keys_1_to_3_fire_the_role_skills_into_the_buff_tray_and_cooldowns()
    {
        using var scene = Start();
        foreach (Key key in new[] { Key.Key1, Key.Key2, Key.Key3 }) scene.Tree.TapKey(key);
        // The three taps all land before this single frame runs, and the tray and skill bar are
        // read after it.
        scene.Tree.RunFrames(1);

        string buffs = scene.Drawn("TacticalBuffTrayRuntime");
        Assert.Contains("FRENZY", buffs);
        Assert.Contains("CHAFF", buffs);
        Assert.Contains("OVERDRIVE", buffs);
        // Each skill fired after the taps has to show its own "CD " entry in the skill bar, which
        // makes three.
        Assert.Equal(3, Regex.Matches(scene.Drawn("TacticalSkillBarRuntime"), "CD ").Count);
    }

    [Fact]
    public void H_opens_the_event_hub_with_the_running_event_and_closes_it_again()
    {
        using var scene = Start();
        scene.Tree.TapKey(Key.H);
        scene.Tree.RunFrames(1);

        var hub = scene.Find<TacticalEventHubNode>("TacticalEventHubRuntime");
        Assert.True(hub.Visible);
        Assert.Contains("BELTAZA LIVE-OPS // WINTER FESTIVAL: GLACIAL CONVERGENCE", scene.Drawn("TacticalEventHubRuntime"));
        Assert.Contains("DAILY TOKEN FARM: 0 / 500", scene.Drawn("TacticalEventHubRuntime"));

        // No frame runs between this tap and the check, so the hub must hide as the key is
        // handled.
        scene.Tree.TapKey(Key.H);
        Assert.False(hub.Visible);
    }

    [Fact]
    public void The_seasonal_decorator_starts_on_the_summer_theme_with_the_clean_layout()
    {
        using var scene = Start();

        var decorator = scene.Find<SeasonalThemeDecoratorNode>("SeasonalThemeDecorator");
        Assert.Equal(SeasonalEventKind.SummerSolstice, decorator.ActiveTheme);
        // The summer theme adds no child nodes and no portal, unlike the winter and Halloween
        // branches below.
        Assert.Empty(decorator.GetChildren());
        Assert.Null(decorator.ActivePortal);
    }

    [Fact]
    public void Tuning_workbench_values_reach_the_rig_weapon_and_the_dummy_each_frame()
    {
        using var scene = Start();
        var workbench = scene.Find<CombatTuningWorkbenchNode>("CombatTuningWorkbench");
        // Thirty cannon shots a second instead of ten: 40 frames of held fire overheat the cannon.
        workbench.PrimaryReattackTimeSeconds = 0.02f;
        workbench.DummyDefenseRating = 50f;
        // One frame runs before firing so the new values are in place when the trigger is pulled.
        scene.Tree.RunFrames(1);

        scene.Tree.SetMouseButton(MouseButton.Left, true);
        scene.Tree.RunFrames(40);
        scene.Tree.SetMouseButton(MouseButton.Left, false);

        Assert.Contains("[OVERHEAT]", scene.Drawn(Hud));
        // The dummy's defence must equal the workbench value that was set, not its own starting
        // value.
        Assert.Equal(50f, scene.Find<TargetDummyDroneNode>("TargetDummy_01").DefenseRating);
    }

    // Rules the jobs rest on: the decorator's theme branches, and the scene's key routing.
    [Fact]
    public void Decorator_themes_build_their_own_set_and_a_new_theme_frees_the_old_one()
    {
        using var scene = Start();
        var decorator = scene.Find<SeasonalThemeDecoratorNode>("SeasonalThemeDecorator");

        decorator.SetTheme(SeasonalEventKind.WinterFest);
        scene.Tree.RunFrames(1);
        Assert.Equal("WinterFestPortal", decorator.ActivePortal?.Name.ToString());
        Assert.Equal(16 + 1 + 1, decorator.GetChildren().Count); // lights, tree, portal

        decorator.SetTheme(SeasonalEventKind.Halloween);
        scene.Tree.RunFrames(1);
        Assert.Equal("Phantom Asteroid Belt", decorator.ActivePortal?.DestinationAirspace);
        // The winter set's 18 children are gone, leaving only the Halloween count of 17.
        Assert.Equal(16 + 1, decorator.GetChildren().Count);

        decorator.SetTheme(SeasonalEventKind.None);
        scene.Tree.RunFrames(1);
        // None removes the whole set, so the decorator ends with no children.
        Assert.Empty(decorator.GetChildren());
    }

    [Fact]
    public void Escape_closes_an_rpg_modal_first_and_hotkeys_are_ignored_while_paused()
    {
        using var scene = Start();
        // B opens the workbench modal on the tap itself, with no frame run in between.
        scene.Tree.TapKey(Key.B);
        var workbench = scene.Find<Control>("TacticalWorkbenchRuntime");
        var pause = scene.Find<Control>("TacticalPauseMenuRuntime");
        Assert.True(workbench.Visible);

        // With a modal open, the first Escape only closes it and leaves the pause menu hidden.
        scene.Tree.TapKey(Key.Escape);
        Assert.False(workbench.Visible);
        Assert.False(pause.Visible);

        scene.Tree.TapKey(Key.Escape);
        // The second Escape opens the pause menu, and H tapped while paused must leave the event
        // hub hidden.
        scene.Tree.TapKey(Key.H);
        Assert.True(pause.Visible);
        Assert.False(scene.Find<TacticalEventHubNode>("TacticalEventHubRuntime").Visible);
    }
}
