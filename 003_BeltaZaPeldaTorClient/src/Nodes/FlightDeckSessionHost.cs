/*
 * Gathers the play scene's flight, HUD, menu, modal, touch and combat systems into one object and
 * turns raw mouse and touch input into one flight sample per step. Mouse motion events are summed
 * into AccumulatedMouseDelta by AccumulateMouseMotion, then SampleAndStepTouchCommands consumes
 * that sum. That method reads the viewport, forwards touch commands to the rig controller, passes
 * the summed delta to the hardware sampler and resets it to zero. Whenever ModalCoordinator
 * reports an open modal, both paths drop mouse motion and touch input. Disposing the host disposes
 * only the combat sandbox.
 */
using System;
using System.Numerics;
using BeltaZa.PeldaTor.Client.Adapters;
using BeltaZa.PeldaTor.Client.Camera;
using BeltaZa.PeldaTor.Client.Combat;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.PeldaTor.Core.Control;
using Godot;
using Vector2 = System.Numerics.Vector2;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Groups the play scene's core systems after ECS conversion is complete.
/// </summary>
public sealed class FlightDeckSessionHost : IDisposable
{
    public OryxCradleFlightRigController RigController { get; }

    public PlayerFrameVisualRig VisualRig { get; }

    public FlightCameraGameFeelRig CameraGameFeel => VisualRig.CameraGameFeel;

    public TacticalOsHudNode HudNode { get; }

    public TacticalPauseMenuNode PauseMenu { get; }

    public TacticalRpgUiSuite RpgUi { get; }

    public VirtualTouchFlightRigNode? TouchRig { get; }

    public TacticalModalCoordinator ModalCoordinator { get; }

    public TacticalQuestJournalNode QuestJournal => ModalCoordinator.QuestJournal;

    public TacticalConflictMapModalNode ConflictMap => ModalCoordinator.ConflictMap;

    public CombatSandboxManager CombatSandbox { get; }

    public InputDeviceType CurrentDevice { get; set; }

    /// <summary>
    /// Holds mouse motion summed since the last SampleAndStepTouchCommands call, which resets it to
    /// zero after each sample.
    /// </summary>
    public Vector2 AccumulatedMouseDelta { get; set; }

    public FlightDeckSessionHost(
        OryxCradleFlightRigController rigController,
        PlayerFrameVisualRig visualRig,
        TacticalOsHudNode hudNode,
        TacticalPauseMenuNode pauseMenu,
        TacticalRpgUiSuite rpgUi,
        TacticalModalCoordinator modalCoordinator,
        CombatSandboxManager combatSandbox,
        VirtualTouchFlightRigNode? touchRig = null)
    {
        ArgumentNullException.ThrowIfNull(rigController);
        ArgumentNullException.ThrowIfNull(hudNode);
        ArgumentNullException.ThrowIfNull(pauseMenu);
        ArgumentNullException.ThrowIfNull(rpgUi);
        ArgumentNullException.ThrowIfNull(modalCoordinator);
        ArgumentNullException.ThrowIfNull(combatSandbox);

        RigController = rigController;
        VisualRig = visualRig;
        HudNode = hudNode;
        PauseMenu = pauseMenu;
        RpgUi = rpgUi;
        ModalCoordinator = modalCoordinator;
        CombatSandbox = combatSandbox;
        TouchRig = touchRig;
    }

    public void AccumulateMouseMotion(InputEvent @event)
    {
        ArgumentNullException.ThrowIfNull(@event);

        // While a modal is open, motion is thrown away rather than stored, so it cannot reach the
        // flight sample after the modal closes.
        if (ModalCoordinator.IsAnyModalOpen)
        {
            return;
        }

        if (@event is InputEventMouseMotion motion)
        {
            // Deltas add up across events, so (3, -1) followed by (2, 4) gives (5, 3).
            AccumulatedMouseDelta += new Vector2(motion.Relative.X, motion.Relative.Y);
        }
    }

    public void SampleAndStepTouchCommands(
        Viewport viewport,
        out Godot.Vector2 viewportSize,
        out RawHardwareFlightSample rawSample)
    {
        ArgumentNullException.ThrowIfNull(viewport);

        viewportSize = viewport.GetVisibleRect().Size;
        Godot.Vector2 godotMousePos = viewport.GetMousePosition();

        bool isModalOpen = ModalCoordinator.IsAnyModalOpen;
        // Touch state is Neutral when a modal is open or no touch rig was supplied.
        var currentTouchState = !isModalOpen
            ? TouchRig?.CurrentTouchState ?? VirtualTouchState.Neutral
            : VirtualTouchState.Neutral;

        // Visibility is refreshed on every call, whether or not a modal is open.
        ModalCoordinator.UpdateTouchRigVisibility(this.CurrentDevice);

        if (!isModalOpen && TouchRig is not null)
        {
            TacticalCommandDispatcher.DispatchTouchCommands(
                in currentTouchState,
                this.RigController,
                this.ModalCoordinator,
                this.TouchRig,
                this.CurrentDevice);
        }

        // The sampler is still called with a modal open, using the modal flag, so callers always
        // get a sample back. It reads no touch state; touch taps reach the game only through the
        // dispatcher above.
        rawSample = HardwareFlightInputSampler.Sample(
            viewportSize,
            godotMousePos,
            AccumulatedMouseDelta,
            this.CurrentDevice,
            isModalOpen);

        // Without this reset, each sample would also contain all earlier frames' motion.
        AccumulatedMouseDelta = Vector2.Zero;
    }

    public void Dispose()
    {
        // The other held systems are not disposed here.
        CombatSandbox.Dispose();
    }
}
