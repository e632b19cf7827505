/*
 * Creates the pause menu as a child of a given node, seeds its settings from the rig's input
 * adapter, and connects each menu event to a rig action or a callback supplied by the caller. The
 * role and ground-mode actions are each followed by RefreshStatus. RefreshStatus pushes the
 * chassis role, domain, state and ground contact back into the menu, so the menu shows the outcome
 * of the attempt.
 */
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.PeldaTor.Core.Control;
using Godot;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Optional helper for instantiating and wiring the Tactical Pause Menu to a controller rig.
/// </summary>
public static class TacticalPauseMenuBinder
{
    public static TacticalPauseMenuNode CreateAndBind(Node parent, OryxCradleFlightRigController rig, System.Action onResume, System.Action onReset, System.Action? onWarpSandbox = null)
    {
        ArgumentNullException.ThrowIfNull(parent);
        ArgumentNullException.ThrowIfNull(rig);

        var menu = new TacticalPauseMenuNode
        {
            Name = "TacticalPauseMenuRuntime"
        };
        parent.AddChild(menu);

        menu.InitializeSettings(
            isPitchInverted: rig.InputAdapter.IsPitchInverted,
            sensitivity: rig.InputAdapter.SteeringSensitivity,
            deadzoneNormalized: rig.InputAdapter.CursorConfig.InnerDeadzoneRadiusNormalized);

        menu.ResumeRequested += onResume;
        menu.ResetRequested += onReset;
        // Resume and reset handlers are subscribed as given, while the sandbox handler is optional
        // and skipped when null.
        if (onWarpSandbox != null) menu.SandboxRequested += onWarpSandbox;

        // Status is refreshed after each toggle whatever the Try call achieved. These refreshes
        // use the default keyboard-and-mouse device.
        menu.HotSwapRequested += () =>
        {
            rig.HotSwapToggleFrameRole();
            RefreshStatus(menu, rig);
        };

        menu.ToggleGroundModeRequested += () =>
        {
            rig.TryToggleGroundMode();
            RefreshStatus(menu, rig);
        };

        menu.ToggleSiegeRequested += () =>
        {
            rig.TryToggleGroundSiege();
            RefreshStatus(menu, rig);
        };

        // Settings are written straight into the live input adapter, so they take effect at once.
        menu.InvertPitchToggled += (inverted) =>
        {
            rig.InputAdapter.IsPitchInverted = inverted;
        };

        menu.SensitivityChanged += (sens) =>
        {
            rig.InputAdapter.SteeringSensitivity = sens;
        };

        menu.DeadzoneChanged += (deadzone) =>
        {
            // The cursor config is replaced as a whole: a copy with only the deadzone changed goes
            // to UpdateCursorConfig.
            var snapshot = rig.InputAdapter.CursorConfig;
            rig.InputAdapter.UpdateCursorConfig(snapshot with { InnerDeadzoneRadiusNormalized = deadzone });
        };

        menu.QuitRequested += () =>
        {
            parent.GetTree().Quit();
        };

        return menu;
    }

    /// <summary>
    /// The device defaults to keyboard and mouse; callers pass another device to have the menu show
    /// that one.
    /// </summary>
    public static void RefreshStatus(TacticalPauseMenuNode menu, OryxCradleFlightRigController rig, InputDeviceType device = InputDeviceType.KeyboardMouse)
    {
        ArgumentNullException.ThrowIfNull(menu);
        ArgumentNullException.ThrowIfNull(rig);

        menu.RefreshTacticalStatus(
            currentRole: rig.Chassis.CurrentRole,
            domain: rig.Chassis.TacticalContext.ActiveDomain,
            stateKind: rig.Chassis.TacticalContext.ActiveStateKind,
            isGrounded: rig.Chassis.LastGroundContact.IsGrounded,
            isGroundModeActive: rig.IsGroundModeActive,
            device: device);
    }
}
