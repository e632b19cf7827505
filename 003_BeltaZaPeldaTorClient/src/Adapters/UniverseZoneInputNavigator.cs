/*
 * Turns a raw key or joypad button into game behaviour. The binding adapter maps it, then
 * TacticalCommandDispatcher runs the action or, for keys bound only to a zone, a caller-supplied
 * delegate loads that zone. Two shorter overloads build or omit the modal coordinator and fix the
 * device type.
 */
using System;
using BeltaZa.PeldaTor.Client.Combat;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Client.Nodes;
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.PeldaTor.Core.Control;
using Godot;

namespace BeltaZa.PeldaTor.Client.Adapters;

public static class UniverseZoneInputNavigator
{
    public static void HandleKey(
        Key key,
        OryxCradleFlightRigController? rigController,
        TacticalModalCoordinator? modalCoordinator,
        CombatSandboxManager? combatSandbox,
        Action<uint>? loadZoneAction,
        Action resetAction,
        InputDeviceType device = InputDeviceType.KeyboardMouse)
    {
        // The reset delegate is required even when the key maps to nothing, so a null throws on
        // any key.
        ArgumentNullException.ThrowIfNull(resetAction);

        if (DefaultTacticalInputBindingAdapter.Instance.TryMapKey(key, out TacticalInputAction action, out uint warpId))
        {
            // An action takes priority over a zone id, so Key4 dispatches its consumable action
            // and ignores its zone id.
            if (action != TacticalInputAction.None)
            {
                TacticalCommandDispatcher.DispatchAction(action, rigController, modalCoordinator, combatSandbox, resetAction, device);
            }
            else if (warpId != uint.MaxValue && loadZoneAction is not null)
            {
                // Reached for keys 0, 6, 7 and 8; if no loader is supplied the key does nothing.
                loadZoneAction(warpId);
            }
        }
    }

    public static void HandleJoypad(
        JoyButton button,
        OryxCradleFlightRigController? rigController,
        TacticalModalCoordinator? modalCoordinator,
        Action resetAction,
        InputDeviceType device = InputDeviceType.PlayStation)
    {
        ArgumentNullException.ThrowIfNull(resetAction);

        if (DefaultTacticalInputBindingAdapter.Instance.TryMapJoypadButton(button, out TacticalInputAction action))
        {
            // The joypad path passes no combat sandbox, so sandbox-dependent actions are inert
            // here.
            TacticalCommandDispatcher.DispatchAction(action, rigController, modalCoordinator, null, resetAction, device);
        }
    }

    public static void HandleKey(
        Key key,
        OryxCradleFlightRigController? rigController,
        TacticalRpgUiSuite? rpgUi,
        CombatSandboxManager? combatSandbox,
        Action<uint>? loadZoneAction,
        Action resetAction)
    {
        // Builds a new coordinator on every call that wraps only rpgUi. With a null rpgUi the
        // coordinator is null and every modal action does nothing.
        TacticalModalCoordinator? coord = rpgUi is not null ? new TacticalModalCoordinator(null, rpgUi, null, null, null, null) : null;
        HandleKey(key, rigController, coord, combatSandbox, loadZoneAction, resetAction, InputDeviceType.KeyboardMouse);
    }

    public static void HandleJoypad(
        JoyButton button,
        OryxCradleFlightRigController? rigController,
        Action resetAction)
    {
        // Passes no modal coordinator, so only rig-controller and reset actions take effect, with
        // the device fixed to PlayStation.
        HandleJoypad(button, rigController, null, resetAction, InputDeviceType.PlayStation);
    }
}
