/*
 * Routes a TacticalInputAction to the component that handles it: the flight rig controller, the
 * modal coordinator and its RPG UI, the combat sandbox, or a caller-supplied reset delegate. Every
 * target is nullable, and a missing target turns its action into a no-op. Touch input goes through
 * the same switch once the touch state yields a tapped action.
 */
using System;
using BeltaZa.PeldaTor.Client.Combat;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Client.Nodes;
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.PeldaTor.Core.Control;

namespace BeltaZa.PeldaTor.Client.Adapters;

/// <summary>
/// Stateless routing of tactical input actions to the flight rig, the modal coordinator and the combat sandbox.
/// </summary>
public static class TacticalCommandDispatcher
{
    /// <summary>
    /// Actions without a case, None included, do nothing. currentDevice is forwarded only to the
    /// modal coordinator calls.
    /// </summary>
    public static void DispatchAction(
        TacticalInputAction action,
        OryxCradleFlightRigController? rigController,
        TacticalModalCoordinator? modalCoordinator,
        CombatSandboxManager? combatSandbox,
        System.Action? resetAction,
        InputDeviceType currentDevice = InputDeviceType.KeyboardMouse)
    {
        switch (action)
        {
            // Escape on keyboard and Start on joypad both arrive here, and the coordinator
            // receives the device type.
            case TacticalInputAction.TacticalMenu:
                modalCoordinator?.HandleEscapeKey(currentDevice);
                break;
            case TacticalInputAction.ToggleFrameRole:
                rigController?.HotSwapToggleFrameRole();
                break;
            case TacticalInputAction.ToggleGroundMode:
                rigController?.TryToggleGroundMode();
                break;
            case TacticalInputAction.ToggleSiegeMode:
                rigController?.TryToggleGroundSiege();
                break;
            // Reset runs through the caller's delegate, so the dispatcher itself never touches
            // flight state for it.
            case TacticalInputAction.ResetFlight:
                resetAction?.Invoke();
                break;
            case TacticalInputAction.OpenWorkbench:
                modalCoordinator?.ToggleWorkbench(currentDevice);
                break;
            case TacticalInputAction.OpenCharacterSheet:
                modalCoordinator?.ToggleCharacterSheet(currentDevice);
                break;
            case TacticalInputAction.OpenInventoryGrid:
                modalCoordinator?.ToggleInventoryGrid(currentDevice);
                break;
            case TacticalInputAction.OpenEventHub:
                modalCoordinator?.ToggleEventHub(currentDevice);
                break;
            case TacticalInputAction.OpenQuestJournal:
                modalCoordinator?.ToggleQuestJournal(currentDevice);
                break;
            case TacticalInputAction.OpenConflictMap:
                modalCoordinator?.ToggleConflictMap(currentDevice);
                break;
            // Each quick-warp action triggers one RPG UI skill slot, 0 through 9 in case order. No
            // zone is loaded here; zone loading uses the zone id in UniverseZoneInputNavigator.
            case TacticalInputAction.QuickWarpAlphaCluster:
                modalCoordinator?.RpgUi?.TriggerSkillSlot(0);
                break;
            case TacticalInputAction.QuickWarpIndustrialNebula:
                modalCoordinator?.RpgUi?.TriggerSkillSlot(1);
                break;
            case TacticalInputAction.QuickWarpRedShiftHazard:
                modalCoordinator?.RpgUi?.TriggerSkillSlot(2);
                break;
            case TacticalInputAction.QuickWarpOryx:
                modalCoordinator?.RpgUi?.TriggerSkillSlot(3);
                break;
            case TacticalInputAction.QuickWarpClaudiaBurg:
                modalCoordinator?.RpgUi?.TriggerSkillSlot(4);
                break;
            case TacticalInputAction.QuickWarpGarmada:
                modalCoordinator?.RpgUi?.TriggerSkillSlot(5);
                break;
            case TacticalInputAction.QuickWarpFontSystem:
                modalCoordinator?.RpgUi?.TriggerSkillSlot(6);
                break;
            case TacticalInputAction.QuickWarpValencia:
                modalCoordinator?.RpgUi?.TriggerSkillSlot(7);
                break;
            case TacticalInputAction.QuickWarpLofiMine:
                modalCoordinator?.RpgUi?.TriggerSkillSlot(8);
                break;
            case TacticalInputAction.QuickWarpEmitballOlympiad:
                modalCoordinator?.RpgUi?.TriggerSkillSlot(9);
                break;
            case TacticalInputAction.QuickWarpRecruitInstituteCostalRuins:
                rigController?.TryUseRepairConsumable(8002, out _);
                break;
            case TacticalInputAction.UseRepairConsumable:
                // Runs only when both the rig and the sandbox are present, and passes the rig's
                // RpgCoordinator to the quest coordinator.
                if (rigController is not null && combatSandbox is not null)
                {
                    combatSandbox.QuestCoordinator.TryClaimReward(rigController.RpgCoordinator);
                }
                break;
            case TacticalInputAction.UseShieldConsumable:
                if (rigController is not null)
                {
                    rigController.TryUseRepairConsumable(8001, out _);
                }
                break;
        }
    }

    /// <summary>
    /// The sandbox and reset delegate are passed as null, so tapped ResetFlight or
    /// UseRepairConsumable actions do nothing. ConsumeOneShotActions runs whether or not an action
    /// was found, which clears one-shot touch state on every call.
    /// </summary>
    public static void DispatchTouchCommands(
        in VirtualTouchState touchState,
        OryxCradleFlightRigController? rigController,
        TacticalModalCoordinator? modalCoordinator,
        VirtualTouchFlightRigNode? touchRig = null,
        InputDeviceType currentDevice = InputDeviceType.MobileTouch)
    {
        if (touchState.TryGetRequestedAction(out TacticalInputAction tappedAction))
        {
            DispatchAction(tappedAction, rigController, modalCoordinator, null, null, currentDevice);
        }
        touchRig?.ConsumeOneShotActions();
    }
}
