/*
 * Drives the universe zone session's pause menu, frame keys, workbench, character sheet, inventory
 * grid and skill bar through host commands, then checks drawn text and game state. The session's
 * private rig controller is read by reflection, and through it the pilot coordinator, the tick
 * runner and the input adapter. Panel clicks are given relative to centred modal panels and turned
 * into viewport points. The expected numbers follow from the starter pilot: level 1, ore 9001 in
 * stock, four hold slots filled and a set loadout.
 */
using System.Reflection;
using BeltaZa.PeldaTor.Client.Nodes;
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.PeldaTor.Core.Inventory;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.Skills;
using Godot;

namespace PeldaTor.Tests.Client;

// The pause menu, the frame keys and the RPG screens of the universe session.
[Collection(SceneTreeCollection.Name)]
public class RpgTests
{
    /// <summary>
    /// Item ids used in inventory counts.
    /// </summary>
    private const uint VulcanId = 1001, OreId = 9001, ViperId = 1101;

    /// <summary>
    /// Ten frames let the session finish loading before a test starts.
    /// </summary>
    private static RunningScene<UniverseZoneSessionNode> Start() => new(frames: 10);

    /// <summary>
    /// Run returns the host's reply, and every command must answer with a reply that starts with
    /// "ok".
    /// </summary>
    private static void Ok(RunningScene<UniverseZoneSessionNode> s, string command) =>
        Assert.StartsWith("ok", s.Run(command));

    // The session keeps its rig private; the tests read the game state it holds.
    internal static OryxCradleFlightRigController Rig(RunningScene<UniverseZoneSessionNode> s) =>
        (OryxCradleFlightRigController)typeof(UniverseZoneSessionNode)
            .GetField("_rigController", BindingFlags.NonPublic | BindingFlags.Instance)!.GetValue(s.Root)!;

    private static PilotRpgCoordinator Pilot(RunningScene<UniverseZoneSessionNode> s) => Rig(s).RpgCoordinator;

    private static IEnumerable<Node> Descendants(Node node) =>
        node.GetChildren().SelectMany(c => Descendants(c).Prepend(c));

    private static T Control<T>(Node under, string textPrefix) where T : Control =>
        Descendants(under).OfType<T>().First(c => (c is Button b ? b.Text : ((Label)(object)c).Text).StartsWith(textPrefix));

    // Presses a menu button the way the host's `press` does: a disabled button refuses.
    private static void Press(Node menu, string textPrefix)
    {
        Button button = Control<Button>(menu, textPrefix);
        // The prefix doubles as the failure message, so a failing assert names the disabled
        // button.
        Assert.False(button.Disabled, textPrefix);
        button.EmitPressed();
    }

    // Clicks a point of a centred modal panel (the viewport is 1920x1080).
    private static void ClickPanel(RunningScene<UniverseZoneSessionNode> s, string node, Vector2 panelSize, float x, float y)
    {
        // For BenchSize 680x520 the origin is (620, 280).
        Vector2 origin = (new Vector2(1920, 1080) - panelSize) * 0.5f;
        Ok(s, $"click {node} {origin.X + x} {origin.Y + y}");
        s.Tree.RunFrames(1);
    }

    private const string Bench = "TacticalWorkbenchRuntime", Sheet = "TacticalCharacterSheetRuntime", Grid = "TacticalInventoryGridRuntime";
    private static readonly Vector2 BenchSize = new(680, 520), SheetSize = new(480, 520), GridSize = new(660, 480);
    /// <summary>
    /// Tabs sit 155 px apart: tab 0 at x 90, 1 at 245, 2 at 400 and 3 at 555, all at y 60.
    /// </summary>
    internal static void BenchTab(RunningScene<UniverseZoneSessionNode> s, int tab) => ClickPanel(s, Bench, BenchSize, 90 + tab * 155, 60);
    /// <summary>
    /// The action button is at panel (400, 398), which is viewport (1020, 678) for the bench.
    /// </summary>
    private static void BenchAction(RunningScene<UniverseZoneSessionNode> s) => ClickPanel(s, Bench, BenchSize, 400, 398);
    private static Vector3 Position(RunningScene<UniverseZoneSessionNode> s) => s.Find<Node3D>("PlayerFrameHullRoot").Position;

    [Fact]
    public void Pause_menu_opens_on_escape_and_each_control_reaches_its_callback()
    {
        using var s = Start();
        var menu = s.Find<TacticalPauseMenuNode>("TacticalPauseMenuRuntime");
        var rig = Rig(s);
        // Escape opens the pause menu when no RPG modal is open.
        Ok(s, "key Escape");
        Assert.True(menu.Visible);

        Press(menu, "HOT-SWAP FRAME ROLE");
        Assert.Contains("A-FRAME [VX-04 BASTION]", Control<Label>(menu, "ACTIVE UNIT").Text);
        Press(menu, "ENGAGE GROUND MODE");
        Assert.True(rig.IsGroundModeActive);
        // Three hundred frames let the switch to ground mode finish before the siege button is
        // used.
        s.Tree.RunFrames(300);
        Ok(s, "key Escape");
        Ok(s, "key Escape");
        Press(menu, "ENGAGE GROUND SIEGE");
        Assert.Contains("SIEGE MODE: [ENGAGED]", Control<Label>(menu, "ACTIVE UNIT").Text);

        Ok(s, $"toggle {Control<CheckBox>(menu, "Invert").Name} on");
        // The first slider sets steering sensitivity and the last sets the inner deadzone, as the
        // asserts below show.
        Ok(s, $"slide {Descendants(menu).OfType<HSlider>().First().Name} 2");
        Ok(s, $"slide {Descendants(menu).OfType<HSlider>().Last().Name} 0.3");
        Assert.True(rig.InputAdapter.IsPitchInverted);
        Assert.Equal(2f, rig.InputAdapter.SteeringSensitivity);
        Assert.Equal(0.3f, rig.InputAdapter.CursorConfig.InnerDeadzoneRadiusNormalized);
        Press(menu, "DISPLAY MODE");
        // The display button toggles, so a second press returns the window to windowed mode.
        Assert.Equal(DisplayServer.WindowMode.ExclusiveFullscreen, DisplayServer.WindowGetMode());
        Press(menu, "DISPLAY MODE");
        Assert.Equal(DisplayServer.WindowMode.Windowed, DisplayServer.WindowGetMode());

        Press(menu, "RESET POSITION");
        // One frame lets the hull node follow the reset to (0, 40, 0).
        s.Tree.RunFrames(1);
        Assert.Equal(new Vector3(0, 40, 0), Position(s));
        // A mouse click on the button, routed as the engine routes it, reaches the menu over the skill bar.
        Rect2 resume = Control<Button>(menu, "RETURN TO COCKPIT").GetGlobalRect();
        // The click goes to the centre of the resume button's global rectangle.
        Vector2 centre = resume.Position + resume.Size * 0.5f;
        Ok(s, $"mouse {centre.X} {centre.Y}");
        Ok(s, "mousebutton left down");
        Ok(s, "mousebutton left up");
        Assert.False(menu.Visible);

        Ok(s, "key Key2");
        Ok(s, "key Escape");
        // After Key2 and Escape, the warp resets the position and the combat sandbox zone node is
        // present again.
        Press(menu, "WARP TO COMBAT SANDBOX");
        s.Tree.RunFrames(1);
        Assert.Equal(new Vector3(0, 40, 0), Position(s));
        Assert.NotNull(s.Tree.FindNode("OryxCradleCombatSandboxZone"));

        Press(menu, "ABORT & QUIT");
        // Quitting is checked as a flag on the tree.
        Assert.True(s.Tree.IsQuitting);
    }

    [Fact]
    public void Escape_closes_an_open_rpg_modal_before_it_opens_the_pause_menu_and_Start_toggles_it()
    {
        using var s = Start();
        var menu = s.Find<TacticalPauseMenuNode>("TacticalPauseMenuRuntime");
        Ok(s, "key C");
        Assert.True(s.Find<Control>(Sheet).Visible);

        // The first Escape closes only the character sheet, and the pause menu stays shut.
        Ok(s, "key Escape");
        Assert.False(s.Find<Control>(Sheet).Visible);
        Assert.False(menu.Visible);
        Ok(s, "key Escape");
        Assert.True(menu.Visible);
        // With the menu open, the RPG keys do nothing; the joypad's Start closes it as well.
        Ok(s, "key I");
        Assert.False(s.Find<Control>(Grid).Visible);
        // The joypad's Start closes the pause menu just as Escape opens it.
        Ok(s, "joy Start");
        Assert.False(menu.Visible);
    }

    [Fact]
    public void Frame_swap_ground_mode_siege_and_reset_keys_drive_the_chassis()
    {
        using var s = Start();
        Ok(s, "key Tab");
        Assert.Contains("A-FRAME", s.Drawn("TacticalOsHudUniverse"));
        Ok(s, "key G");
        // Three hundred frames let the ground transition finish before the HUD shows the
        // GroundTread domain.
        s.Tree.RunFrames(300);
        Assert.Contains("DOMAIN: GroundTread", s.Drawn("TacticalOsHudUniverse"));
        Ok(s, "key X");
        Assert.Contains("STATE: GroundSiege", s.Drawn("TacticalOsHudUniverse"));
        Ok(s, "key R");
        Assert.Equal(new Vector3(0, 40, 0), Position(s));
        // The joypad's Y swaps the frame back to the I-frame.
        Ok(s, "joy Y");
        Assert.Contains("I-FRAME", s.Drawn("TacticalOsHudUniverse"));
    }

    [Fact]
    public void Workbench_upgrades_enchants_crafts_and_salvages_through_the_coordinator()
    {
        using var s = Start();
        var pilot = Pilot(s);
        Ok(s, "key B");
        Assert.Contains("[UPGRADE HARDWARE]", s.Drawn(Bench));

        BenchAction(s);
        Assert.Equal(1, pilot.Loadout.GetSlot(EquipmentSlotKind.StandardPrimaryWeapon)!.Value.UpgradeLevel);
        // One upgrade leaves 18 ore.
        Assert.Equal(18, pilot.Inventory.CountItem(OreId));
        Assert.Contains("SUCCESS! REINFORCED TO +1", s.Drawn(Bench));

        BenchTab(s, 1);
        BenchAction(s);
        // The enchant result names the weapon with its new prefix and its +1 level.
        Assert.Contains("SUCCESSFULLY ENCHANTED: [Hyper] Standard Vulcan Mk I +1", s.Drawn(Bench));

        // The first blueprint wants level 5, 15 ore, 6 scrap and 2 microchips.
        pilot.AddExperience(5000, out _);
        pilot.Inventory.TryAddItem(InventoryItemData.CreateMineral(9002, "Hyper-Alloy Scrap", 0.8f, 999), 6, out _);
        pilot.Inventory.TryAddItem(InventoryItemData.CreateMineral(9003, "Advanced Microchip", 0.2f, 999), 2, out _);
        BenchTab(s, 2);
        BenchAction(s);
        Assert.Contains("SUCCESSFULLY MANUFACTURED: SR-05 Viper Beam Cannon", s.Drawn(Bench));
        // Crafting uses 15 of the 18 ore, leaving 3, and adds one Viper.
        Assert.Equal((1, 3), (pilot.Inventory.CountItem(ViperId), pilot.Inventory.CountItem(OreId)));

        // A second thruster of the same id in a later slot is not the one taken apart.
        var thruster = pilot.Inventory.Slots.ToArray().First(slot => slot.Item.ItemId == 3002);
        // The copy lands in a later slot, whose index is saved to check which slot gets salvaged.
        pilot.Inventory.TryAddItem(thruster.Item, 1, out _);
        int copySlot = pilot.Inventory.Slots.ToArray().Last(slot => slot.Item.ItemId == 3002).SlotIndex;
        BenchTab(s, 3);
        Assert.Contains("SELECTED SCRAP: Hyper Overdrive Thruster", s.Drawn(Bench));
        // Panel (130, 338) is the salvage button, which is viewport (750, 618).
        ClickPanel(s, Bench, BenchSize, 130, 338);
        Assert.Contains("DISASSEMBLED! YIELDED: 22 ORE, 8 SCRAP", s.Drawn(Bench));
        // Ore goes 3 + 22 = 25, and the thruster count drops from 2 to 1.
        Assert.Equal((1, 25), (pilot.Inventory.CountItem(3002), pilot.Inventory.CountItem(OreId)));
        // The saved later slot still holds 3002, so the earlier thruster was the one taken apart.
        Assert.Equal(3002u, pilot.Inventory.GetSlot(copySlot).Item.ItemId);
    }

    [Fact]
    public void Workbench_refuses_with_its_message_and_spends_nothing_when_minerals_or_rank_are_short()
    {
        using var s = Start();
        var pilot = Pilot(s);
        Ok(s, "key B");
        // +0 to +3 succeed for sure and cost ore only; +3 to +4 also needs scrap, which the starter lacks.
        for (int i = 0; i < 4; i++) BenchAction(s);
        Assert.Contains("FAILED: INSUFFICIENT MINERALS OR AT MAX TIER", s.Drawn(Bench));
        Assert.Equal(3, pilot.Loadout.GetSlot(EquipmentSlotKind.StandardPrimaryWeapon)!.Value.UpgradeLevel);
        Assert.Equal(14, pilot.Inventory.CountItem(OreId));

        BenchTab(s, 2);
        BenchAction(s);
        Assert.Contains("FAILED TO CRAFT: MISSING MINERALS OR RANK TOO LOW", s.Drawn(Bench));
        // At level 1 the blueprint is refused and the ore stays at 14.
        Assert.Equal((0, 14), (pilot.Inventory.CountItem(ViperId), pilot.Inventory.CountItem(OreId)));

        // A full hold refuses the blueprint and spends nothing, unless a material stack it uses up frees a slot.
        pilot.AddExperience(5000, out _);
        // This adds 2 ore to the 14, making 16, together with enough scrap and microchips for one
        // craft.
        pilot.Inventory.TryAddItem(InventoryItemData.CreateMineral(OreId, "Refined Titanium Ore", 0.5f, 999), 2, out _);
        pilot.Inventory.TryAddItem(InventoryItemData.CreateMineral(9002, "Hyper-Alloy Scrap", 0.8f, 999), 7, out _);
        pilot.Inventory.TryAddItem(InventoryItemData.CreateMineral(9003, "Advanced Microchip", 0.2f, 999), 3, out _);
        // Single-unit ballast is added until TryAddItem returns false, which leaves the hold full.
        while (pilot.Inventory.TryAddItem(InventoryItemData.CreateConsumable(7000, "Ballast", 1f, 1), 1, out _)) { }
        BenchAction(s);
        Assert.Contains("FAILED TO CRAFT", s.Drawn(Bench));
        // The refused craft spends nothing: 16 ore and 3 microchips remain.
        Assert.Equal((0, 16, 3), (pilot.Inventory.CountItem(ViperId), pilot.Inventory.CountItem(OreId), pilot.Inventory.CountItem(9003)));
        // Two microchips are left, exactly the blueprint's need, so crafting uses up that stack
        // and frees its slot for the Viper.
        pilot.Inventory.TryRemoveItem(9003, 1);
        BenchAction(s);
        // The craft now succeeds: 16 - 15 = 1 ore and 0 microchips.
        Assert.Equal((1, 1, 0), (pilot.Inventory.CountItem(ViperId), pilot.Inventory.CountItem(OreId), pilot.Inventory.CountItem(9003)));
    }

    [Fact]
    public void Character_sheet_adds_experience_allocates_a_point_and_resets()
    {
        using var s = Start();
        Ok(s, "key C");
        Assert.Contains("RANK: LEVEL 1", s.Drawn(Sheet));

        // Panel (240, 486) on the sheet is viewport (960, 766); one press takes the pilot to level
        // 2 with 350/384 experience and 3 stat points.
        ClickPanel(s, Sheet, SheetSize, 240, 486);
        Assert.Contains("RANK: LEVEL 2 — Recruit Pilot | EXP: 350 / 384", s.Drawn(Sheet));
        Assert.Contains("STAT POINTS AVAILABLE: 3 | ATTACK: 10", s.Drawn(Sheet));

        // Allocating one point into attack moves it 10 → 11 and the points 3 → 2.
        ClickPanel(s, Sheet, SheetSize, 212, 156);
        Assert.Contains("STAT POINTS AVAILABLE: 2 | ATTACK: 11", s.Drawn(Sheet));
        Assert.Equal(11, Pilot(s).Progression.Attributes.Attack);

        // The reset at panel (90, 486) returns the allocated point.
        ClickPanel(s, Sheet, SheetSize, 90, 486);
        Assert.Contains("STAT POINTS AVAILABLE: 3 | ATTACK: 10", s.Drawn(Sheet));
    }

    [Fact]
    public void Inventory_unequips_a_mount_into_the_hold_and_equips_it_back()
    {
        using var s = Start();
        var pilot = Pilot(s);
        Ok(s, "key I");
        Assert.Contains("3. ENGINE THRUSTER | Ion Thruster Mk I", s.Drawn(Grid));

        // Panel (100, 180) is the engine-thruster row; unequipping moves the Ion Thruster into
        // hold slot 4, the first free slot after the four filled at start.
        ClickPanel(s, Grid, GridSize, 100, 180);
        Assert.Contains("3. ENGINE THRUSTER | <EMPTY>", s.Drawn(Grid));
        Assert.Equal(3001u, pilot.Inventory.GetSlot(4).Item.ItemId);
        // A copy in cell 5 stays in the hold when cell 4 is equipped.
        pilot.Inventory.TryAddItem(pilot.Inventory.GetSlot(4).Item, 1, out _);

        // Cargo cell 4 is row 0, column 4.
        ClickPanel(s, Grid, GridSize, 240 + 4 * 66 + 30, 85);
        Assert.Contains("3. ENGINE THRUSTER | Ion Thruster Mk I", s.Drawn(Grid));
        Assert.True(pilot.Inventory.GetSlot(4).IsEmpty);
        // Equipping takes slot 4's item and leaves the copy in slot 5.
        Assert.Equal(3001u, pilot.Inventory.GetSlot(5).Item.ItemId);
    }

    [Fact]
    public void Inventory_refuses_an_unequip_into_a_full_hold_and_an_equip_above_the_pilot_level()
    {
        using var s = Start();
        var pilot = Pilot(s);
        Ok(s, "key I");

        // Cargo cell 3 holds the level-5 Hyper Overdrive Thruster; the pilot is level 1.
        ClickPanel(s, Grid, GridSize, 240 + 3 * 66 + 30, 85);
        Assert.Equal(3001u, pilot.Loadout.GetSlot(EquipmentSlotKind.EngineThruster)!.Value.ItemId);

        // Four slots are taken at the start; 32 single-stack items fill the other 32.
        var spare = InventoryItemData.FromEquipment(pilot.Inventory.GetSlot(3).Item.EquipmentData!.Value);
        // The 32 spare thrusters fill every remaining slot.
        Assert.True(pilot.Inventory.TryAddItem(spare, 32, out _));
        ClickPanel(s, Grid, GridSize, 100, 180);
        Assert.Contains("3. ENGINE THRUSTER | Ion Thruster Mk I", s.Drawn(Grid));
        // The unequip is refused: the 33 thrusters are the starter one plus the 32 spares.
        Assert.Equal(33, pilot.Inventory.CountItem(3002));
    }

    [Fact]
    public void Skill_keys_and_bar_clicks_spend_energy_start_cooldowns_and_fill_the_buff_tray()
    {
        using var s = Start();
        var rig = Rig(s);
        float energy = rig.TickRunner.CurrentState.SpecificEnergy;

        Ok(s, "key F1");
        Assert.Contains("Frenzy | CD 10.0s", s.Drawn("TacticalSkillBarRuntime"));
        // The skill bar is 335 px wide, centred, 56 px above the bottom; slot 2 starts 115 px in.
        Ok(s, $"click TacticalSkillBarRuntime {(1920 - 335) / 2f + 115 + 50} {1080 - 56 + 20}");
        s.Tree.RunFrames(1);
        Assert.Contains("Decoy Flare Burst | CD 12.0s", s.Drawn("TacticalSkillBarRuntime"));
        Assert.Equal("FRENZY | 8.0s | CHAFF | 4.0s", s.Drawn("TacticalBuffTrayRuntime"));
        // The total drop is 45, with a tolerance of 2 for changes between frames.
        Assert.Equal(energy - 45f, rig.TickRunner.CurrentState.SpecificEnergy, 2f);
    }

    [Fact]
    public void Skills_on_cooldown_or_short_of_energy_are_refused_and_spend_nothing()
    {
        using var s = Start();
        var rig = Rig(s);
        var skills = rig.RpgCoordinator.Skills;
        Ok(s, "key F1");
        float energy = rig.TickRunner.CurrentState.SpecificEnergy;
        float cooldown = skills.GetCooldownRemainingSeconds(SkillId.IFrameFrenzy, rig.TickRunner.CurrentTick);

        Ok(s, "key F1");
        // The second F1 is refused during the cooldown, so energy stays within 1 of its earlier
        // value.
        Assert.Equal(energy, rig.TickRunner.CurrentState.SpecificEnergy, 1f);
        // The remaining cooldown has gone down, so the refused press did not restart it.
        Assert.True(skills.GetCooldownRemainingSeconds(SkillId.IFrameFrenzy, rig.TickRunner.CurrentTick) < cooldown);

        // Overdrive Thrust costs 35.
        rig.TickRunner.OverrideCurrentState(rig.TickRunner.CurrentState with { SpecificEnergy = 30f });
        Ok(s, "key F3");
        Assert.False(skills.IsOnCooldown(SkillId.IFrameOverdriveThrust, rig.TickRunner.CurrentTick));
        Assert.Contains("Overdrive Thrust | 35 SP", s.Drawn("TacticalSkillBarRuntime"));
        // The buff tray still starts with Frenzy and gains no Overdrive entry.
        Assert.Equal("FRENZY", s.Drawn("TacticalBuffTrayRuntime").Split(" | ")[0]);
        Assert.DoesNotContain("OVERDRIVE", s.Drawn("TacticalBuffTrayRuntime"));
    }
}
