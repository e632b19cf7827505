/*
 * Builds and drives the RPG overlay layer. A static binder creates five full-rect Control nodes
 * under a parent and builds a workbench coordinator over the rig's RPG coordinator. It then wires
 * each node's callback properties to rig and coordinator mutations. The suite holds the nodes; its
 * toggles keep at most one of the three modal screens open and reload that screen's data as it
 * opens. UpdatePhysicsTick pushes buff and skill state every tick and re-syncs whichever modal is
 * visible. Skill slots map to a fixed three-skill list per frame role, which the skill bar repeats
 * so hotkey and click indices agree.
 */
using Godot;
using System;
using BeltaZa.PeldaTor.Core.Items;
using BeltaZa.PeldaTor.Core.Crafting;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Progression;
using BeltaZa.PeldaTor.Core.Skills;
using BeltaZa.PeldaTor.Client.Simulation;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Authoritative in-game user interface suite controller.
/// Wires input event handlers, modal layers, and real-time state updates for RPG systems.
/// </summary>
public sealed class TacticalRpgUiSuite
{
    /// <summary>
    /// Source of all runtime state read here: the tick runner, the chassis role and the RPG
    /// coordinator.
    /// </summary>
    private readonly OryxCradleFlightRigController _rig;

    public TacticalBuffTrayNode BuffTray { get; }
    public TacticalSkillBarNode SkillBar { get; }
    public TacticalCharacterSheetNode CharacterSheet { get; }
    public TacticalInventoryGridNode InventoryGrid { get; }
    public TacticalWorkbenchNode Workbench { get; }
    public PilotWorkbenchCoordinator WorkbenchCoordinator { get; }

    /// <summary>
    /// Returns true if any modal overlay screen (inventory, sheet, or workbench) is currently visible and focused.
    /// </summary>
    public bool IsAnyModalOpen => CharacterSheet.Visible || InventoryGrid.Visible || Workbench.Visible;

    /// <summary>
    /// Stores references only; parenting the nodes and wiring their callbacks happen in
    /// TacticalRpgUiBinder.CreateAndBind.
    /// </summary>
    public TacticalRpgUiSuite(
        OryxCradleFlightRigController rig,
        TacticalBuffTrayNode buffTray,
        TacticalSkillBarNode skillBar,
        TacticalCharacterSheetNode characterSheet,
        TacticalInventoryGridNode inventoryGrid,
        TacticalWorkbenchNode workbench,
        PilotWorkbenchCoordinator workbenchCoordinator)
    {
        _rig = rig;
        BuffTray = buffTray;
        SkillBar = skillBar;
        CharacterSheet = characterSheet;
        InventoryGrid = inventoryGrid;
        Workbench = workbench;
        WorkbenchCoordinator = workbenchCoordinator;
    }

    /// <summary>
    /// Toggles character sheet statistics overlay visibility.
    /// </summary>
    public void ToggleCharacterSheet()
    {
        // Flip first, then act only if the sheet ended up visible. Opening hides the other two
        // modals and pushes progression at once, so the sheet does not show stale values until the
        // next tick. Closing does nothing more.
        CharacterSheet.Visible = !CharacterSheet.Visible;
        if (CharacterSheet.Visible)
        {
            InventoryGrid.Visible = false;
            Workbench.Visible = false;
            CharacterSheet.UpdateProgression(_rig.RpgCoordinator.Progression);
        }
    }

    /// <summary>
    /// Toggles physical inventory bag overlay visibility.
    /// </summary>
    public void ToggleInventoryGrid()
    {
        // Same pattern as the sheet: opening hides the other modals and refreshes the bag and
        // carry cap immediately.
        InventoryGrid.Visible = !InventoryGrid.Visible;
        if (InventoryGrid.Visible)
        {
            CharacterSheet.Visible = false;
            Workbench.Visible = false;
            RefreshInventory();
        }
    }

    /// <summary>
    /// Toggles crafting and hyper-upgrade workbench overlay visibility.
    /// </summary>
    public void ToggleWorkbench()
    {
        // Opening syncs the workbench from both the RPG coordinator and the workbench coordinator
        // before it is drawn.
        Workbench.Visible = !Workbench.Visible;
        if (Workbench.Visible)
        {
            CharacterSheet.Visible = false;
            InventoryGrid.Visible = false;
            Workbench.Synchronize(_rig.RpgCoordinator, WorkbenchCoordinator);
        }
    }

    /// <summary>
    /// Explicitly closes all UI overlays.
    /// </summary>
    public void CloseAllModals()
    {
        CharacterSheet.Visible = false;
        InventoryGrid.Visible = false;
        Workbench.Visible = false;
    }

    /// <summary>
    /// Invokes frame skill activation at the active slot index (0, 1, or 2).
    /// </summary>
    public bool TriggerSkillSlot(int slotIndex)
    {
        // Slots resolve against the role at call time, so slot 1 on an Interceptor is
        // IFrameDecoyFlare. Indices below 0 or at least 3 return false without touching the rig.
        var skillIds = GetSkillsForRole(_rig.Chassis.CurrentRole);
        if (slotIndex < 0 || slotIndex >= skillIds.Length)
        {
            return false;
        }

        // The result is TryActivateSkill's bool; the out detail is discarded.
        return _rig.TryActivateSkill(skillIds[slotIndex], out _);
    }

    /// <summary>
    /// Synchronizes active visual elements with the runtime engine state on each physics tick.
    /// </summary>
    public void UpdatePhysicsTick()
    {
        // The tick is read once so buff expiry and skill cooldowns are judged against the same
        // value. The buff tray and skill bar update every tick; the modals update only while
        // visible.
        var tick = _rig.TickRunner.CurrentTick;
        BuffTray.UpdateBuffs(_rig.RpgCoordinator.Buffs, tick);
        SkillBar.UpdateState(_rig.Chassis.CurrentRole, _rig.RpgCoordinator.Skills, _rig.TickRunner.CurrentState.SpecificEnergy, tick);

        if (CharacterSheet.Visible)
        {
            CharacterSheet.UpdateProgression(_rig.RpgCoordinator.Progression);
        }

        if (InventoryGrid.Visible)
        {
            RefreshInventory();
        }

        if (Workbench.Visible)
        {
            Workbench.Synchronize(_rig.RpgCoordinator, WorkbenchCoordinator);
        }
    }

    private void RefreshInventory()
    {
        // The carry cap comes from a 1500 base passed with the pilot's Agility to the resolver. It
        // is recomputed on each refresh, so an Agility allocation changes the cap shown on the
        // next tick.
        var maxCarry = PilotAttributeEffectResolver.ComputeMaxCarryWeightKg(
            1500f,
            _rig.RpgCoordinator.Progression.Attributes.Agility);
        InventoryGrid.UpdateState(_rig.RpgCoordinator.Loadout, _rig.RpgCoordinator.Inventory, maxCarry);
    }

    /// <summary>
    /// Every role yields exactly three skills, and unknown roles fall back to the SupportVtol set.
    /// This must match TacticalSkillBarNode.GetSkillsForRole, or hotkey slot i and clicked slot i
    /// would fire different skills.
    /// </summary>
    private static SkillId[] GetSkillsForRole(FrameRole role)
    {
        return role switch
        {
            FrameRole.SupportVtol => [SkillId.MFrameMedicalTether, SkillId.MFrameSquadronBuffAura, SkillId.MFrameEmpJammingWave],
            FrameRole.Interceptor => [SkillId.IFrameFrenzy, SkillId.IFrameDecoyFlare, SkillId.IFrameOverdriveThrust],
            FrameRole.AssaultHybrid => [SkillId.AFrameDefenseDome, SkillId.AFrameCaterpillarOverdrive, SkillId.AFrameArtilleryBarrage],
            FrameRole.Bomber => [SkillId.BFrameCarpetBombing, SkillId.BFrameCarpetSweep, SkillId.BFrameHeavyFlakMine],
            _ => [SkillId.MFrameMedicalTether, SkillId.MFrameSquadronBuffAura, SkillId.MFrameEmpJammingWave],
        };
    }
}

/// <summary>
/// Dynamic suite builder utility to compose and bind interactive UI suite instances to runtime scene tree.
/// </summary>
public static class TacticalRpgUiBinder
{
    /// <summary>
    /// Instantiates, configures, and parents the complete suite of RPG user interface modals and overlays.
    /// </summary>
    public static TacticalRpgUiSuite CreateAndBind(Node parent, OryxCradleFlightRigController rig)
    {
        // Both checks run before any node is created, so a null argument leaves the parent
        // untouched.
        ArgumentNullException.ThrowIfNull(parent);
        ArgumentNullException.ThrowIfNull(rig);

        // Each node fills the parent rect. They are added in order, so under Godot's child
        // ordering the workbench draws above the earlier nodes and gets GUI input before them.
        var buffTray = new TacticalBuffTrayNode { Name = "TacticalBuffTrayRuntime" };
        buffTray.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        parent.AddChild(buffTray);

        var skillBar = new TacticalSkillBarNode { Name = "TacticalSkillBarRuntime" };
        skillBar.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        parent.AddChild(skillBar);

        var characterSheet = new TacticalCharacterSheetNode { Name = "TacticalCharacterSheetRuntime" };
        characterSheet.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        parent.AddChild(characterSheet);

        var inventoryGrid = new TacticalInventoryGridNode { Name = "TacticalInventoryGridRuntime" };
        inventoryGrid.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        parent.AddChild(inventoryGrid);

        var workbench = new TacticalWorkbenchNode { Name = "TacticalWorkbenchRuntime" };
        workbench.SetAnchorsPreset(Control.LayoutPreset.FullRect);
        parent.AddChild(workbench);

        // The workbench coordinator wraps the rig's own RPG coordinator, so crafting and upgrades
        // change the same state the other nodes display.
        var workbenchCoordinator = new PilotWorkbenchCoordinator(rig.RpgCoordinator);

        // The suite is created before the callbacks are wired because the close callbacks capture
        // it.
        var suite = new TacticalRpgUiSuite(
            rig,
            buffTray,
            skillBar,
            characterSheet,
            inventoryGrid,
            workbench,
            workbenchCoordinator);

        // Wire input signals to gameplay mutations
        skillBar.SkillActivationRequested = (skillId) =>
        {
            // Clicks activate by skill id directly rather than through TriggerSkillSlot. The
            // result is ignored; the bar shows the effect on the next UpdateState.
            rig.TryActivateSkill(skillId, out _);
        };

        // Outcomes of these coordinator calls are discarded; the sheet picks up changes through
        // the per-tick refresh while it is open.
        characterSheet.AllocatePointRequested = (attr) =>
        {
            rig.RpgCoordinator.TryAllocateAttribute(attr);
        };

        characterSheet.ResetAllocationsRequested = () =>
        {
            rig.RpgCoordinator.ResetAllocatedAttributes();
        };

        characterSheet.AddExperienceRequested = (exp) =>
        {
            rig.RpgCoordinator.AddExperience(exp, out _);
        };

        characterSheet.CloseRequested = () =>
        {
            // This toggles rather than hides: it closes the sheet while visible, but invoked while
            // hidden it would open it.
            suite.ToggleCharacterSheet();
        };

        // Equip takes an inventory slot index, while unequip takes an equipment slot kind.
        inventoryGrid.EquipSlotRequested = (slotIdx) =>
        {
            rig.RpgCoordinator.TryEquipFromInventory(slotIdx, out _);
        };

        inventoryGrid.UnequipSlotRequested = (slotKind) =>
        {
            rig.RpgCoordinator.TryUnequipToInventory(slotKind, out _);
        };

        inventoryGrid.CloseRequested = () =>
        {
            suite.ToggleInventoryGrid();
        };

        // Wire workbench engine commands
        BindWorkbench(workbench, workbenchCoordinator, suite);

        return suite;
    }

    /// <summary>
    /// Wires the workbench's five commands. Each command runs a coordinator call and reports its
    /// result through the status banner, or leaves the banner as it was on some failures.
    /// </summary>
    private static void BindWorkbench(TacticalWorkbenchNode workbench, PilotWorkbenchCoordinator workbenchCoordinator, TacticalRpgUiSuite suite)
    {
        workbench.CloseRequested = () =>
        {
            suite.ToggleWorkbench();
        };

        workbench.UpgradeRequested = (slot, useProt) =>
        {
            // The random roll in the range 0 to 1 comes from Godot's global generator. It is
            // handed to the coordinator together with the protection flag.
            float roll = (float)GD.Randf();
            UpgradeAttemptResult result = default;
            bool success = workbenchCoordinator.TryUpgradeMountedEquipment(slot, roll, useProt, out result);

            // A true result means an attempt was made, not that it succeeded; Outcome then
            // separates success, degraded and safe failure, and only Success gets the cyan
            // banner.
            if (success)
            {
                // Outcomes other than Success and FailureDegraded fall through to the safe-failure
                // text. For example, Success at level 5 reads "SUCCESS! REINFORCED TO +5".
                string message = result.Outcome == UpgradeOutcomeKind.Success
                    ? $"SUCCESS! REINFORCED TO +{result.ResultingUpgradeLevel}"
                    : result.Outcome == UpgradeOutcomeKind.FailureDegraded
                        ? $"FAILED: DEGRADED TO +{result.ResultingUpgradeLevel}"
                        : $"FAILED: SAFE MAINTAINED (+{result.ResultingUpgradeLevel})";

                workbench.SetStatusBanner(message, result.Outcome == UpgradeOutcomeKind.Success ? new Color(0.00f, 0.94f, 1.00f, 1f) : new Color(1.00f, 0.72f, 0.18f, 1f));
            }
            else
            {
                // One message covers every false return, whether minerals ran short or the tier is
                // already maxed.
                workbench.SetStatusBanner("FAILED: INSUFFICIENT MINERALS OR AT MAX TIER", new Color(1.00f, 0.30f, 0.30f, 1f));
            }
        };

        workbench.EnchantRequested = (slot, cardId) =>
        {
            // An unknown card id or a failed enchant leaves the banner unchanged, so the player
            // gets no feedback in those cases.
            if (EnchantCardCatalog.TryGetCard(cardId, out var card))
            {
                if (workbenchCoordinator.TryEnchantMountedEquipment(slot, card, out var updated))
                {
                    workbench.SetStatusBanner($"SUCCESSFULLY ENCHANTED: {updated.DisplayName}", new Color(0.00f, 0.94f, 1.00f, 1f));
                }
            }
        };

        workbench.CraftRequested = (recipeId) =>
        {
            // Unlike enchant and salvage, a failed craft does post a red banner.
            if (workbenchCoordinator.TryCraftRecipe(recipeId, out var item))
            {
                workbench.SetStatusBanner($"SUCCESSFULLY MANUFACTURED: {item.DisplayName}", new Color(0.00f, 0.94f, 1.00f, 1f));
            }
            else
            {
                workbench.SetStatusBanner($"FAILED TO CRAFT: MISSING MINERALS OR RANK TOO LOW", new Color(1.00f, 0.30f, 0.30f, 1f));
            }
        };

        workbench.SalvageRequested = (slotIdx) =>
        {
            // A successful salvage reports both yield amounts in amber; a failure leaves the
            // banner as it was.
            if (workbenchCoordinator.TrySalvageInventorySlot(slotIdx, out var yield))
            {
                workbench.SetStatusBanner($"DISASSEMBLED! YIELDED: {yield.TitaniumOre} ORE, {yield.HyperAlloyScrap} SCRAP", new Color(1.00f, 0.72f, 0.18f, 1f));
            }
        };
    }
}
