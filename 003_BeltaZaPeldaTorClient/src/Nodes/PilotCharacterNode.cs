/*
 * Drives a walking pilot in Godot from a core on-foot simulation. _Ready seeds an OnFootTickRunner
 * at the node's position with a raycast ground sensor, then builds the model, orbit camera and
 * interaction HUD as children. Each frame _Process folds buffered look input into the camera state
 * and samples walk input relative to camera yaw. It then steps the runner and presents the
 * interpolated result as position, facing and animation, and updates NPC proximity and the quest
 * tracker. SetModalOpen is the one switch pairing IsMenuOpen with cursor capture, and it is also
 * handed to the HUD coordinator.
 */
using System;
using BeltaZa.PeldaTor.Client.Adapters;
using BeltaZa.PeldaTor.Client.Hud;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.OnFoot;
using Godot;
using Vector2 = System.Numerics.Vector2;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>Walking pilot character with a third-person orbit camera.</summary>
public partial class PilotCharacterNode : Node3D
{
    /// <summary>Character rig with the humanoid animation library.</summary>
    private const string ModelPath = "res://Animations/UniversalHumanoid/Quaternius/UAL1_Standard.glb";

    /// <summary>
    /// Cross-fade time passed to AnimationPlayer.Play, used only when the selected clip changes.
    /// </summary>
    private const float AnimationBlendSeconds = 0.15f;

    /// <summary>Right-stick orbit rate in radians per second.</summary>
    private const float GamepadLookRadPerSecond = 3.0f;

    private readonly OnFootInputSampler _inputSampler = new();
    /// <summary>
    /// The same config drives the runner's physics and the animation selection in Present.
    /// </summary>
    private readonly OnFootConfig _config = OnFootConfig.Default;

    /// <summary>
    /// Created per pilot and handed to the HUD in BuildInteractHud, so the dialogue, journal and
    /// tracker all see one quest state.
    /// </summary>
    private readonly BeltaZa.PeldaTor.Core.Quests.QuestCoordinator _questCoordinator = new();

    /// <summary>
    /// Null until _Ready, and _Process does nothing while it is null; TeleportTo replaces it.
    /// </summary>
    private OnFootTickRunner? _runner;
    /// <summary>
    /// Value state replaced each frame by OnFootCameraRig.ApplyLook; its yaw also orients walk
    /// input and the fallback look direction.
    /// </summary>
    private OrbitCameraState _camera = OnFootCameraRig.Default;
    private GodotRaycastGroundSensor? _groundSensor;
    private Node3D? _modelRoot;
    private Node3D? _cameraPivot;
    private SpringArm3D? _cameraArm;
    private AnimationPlayer? _animation;
    private Camera3D? _thirdPersonCamera;
    /// <summary>
    /// Starts empty, so the first non-empty cue counts as a change and gets played.
    /// </summary>
    private string _currentClip = string.Empty;
    /// <summary>
    /// Mouse look in radians summed over all motion events between frames, then consumed and zeroed
    /// by UpdateCameraLook.
    /// </summary>
    private Vector2 _pendingMouseLook;
    /// <summary>
    /// Holds a jump press across frames where the runner takes no fixed step, so the press is not
    /// lost; cleared once at least one step runs.
    /// </summary>
    private bool _jumpLatched;

    /// <summary>Mouse look sensitivity in radians per pixel.</summary>
    [Export]
    public float MouseSensitivity { get; set; } = 0.0025f;

    /// <summary>Arm length in meters.</summary>
    [Export]
    public float CameraDistanceMeters { get; set; } = 3.5f;

    /// <summary>Pivot height above the model origin in meters.</summary>
    [Export]
    public float CameraPivotHeightMeters { get; set; } = 1.5f;

    /// <summary>Ground height handed to the ground sensor as its fallback.</summary>
    [Export]
    public float FallbackGroundElevationMeters { get; set; } = 0.0f;

    /// <summary>Commander level display in the nameplate.</summary>
    [Export]
    public int Level { get; set; } = 1;

    /// <summary>Callsign shown above the pilot model in the world.</summary>
    [Export]
    public string PilotName { get; set; } = "Commander";

    /// <summary>When true, walk input is suppressed and the mouse cursor is released.</summary>
    public bool IsMenuOpen { get; set; }

    /// <summary>Immutable on-foot core snapshot for tests and HUD readouts.</summary>
    public OnFootKinematics? CurrentState => _runner?.Current;

    /// <summary>
    /// Assigned in BuildInteractHud during _Ready.
    /// </summary>
    private PilotNpcInteractionCoordinator? _npcInteractionController;

    /// <summary>The interaction HUD: prompt, dialogue, journal, tracker and station screens; null until ready.</summary>
    public PilotNpcInteractionCoordinator? NpcInteraction => _npcInteractionController;

    private TacticalQuestJournalNode? _questJournal;
    private TacticalQuestTrackerNode? _questTracker;

    /// <summary>Quest coordinator shared with the NPC interaction HUD.</summary>
    public BeltaZa.PeldaTor.Core.Quests.QuestCoordinator QuestCoordinator => _questCoordinator;

    /// <summary>
    /// RPG coordinator that pays quest rewards and backs the station screens; set before the pilot
    /// enters the tree.
    /// </summary>
    public BeltaZa.PeldaTor.Core.Progression.PilotRpgCoordinator? RpgCoordinator { get; set; }

    /// <inheritdoc />
    public override void _Ready()
    {
        // Converts to System.Numerics for the core; the initial yaw is 0.
        var foot = new System.Numerics.Vector3(GlobalPosition.X, GlobalPosition.Y, GlobalPosition.Z);
        // Disposed and nulled in _ExitTree.
        _groundSensor = new GodotRaycastGroundSensor(this, FallbackGroundElevationMeters);
        _runner = new OnFootTickRunner(OnFootKinematics.CreateInitial(foot, 0.0f), _config, _groundSensor);
        BuildModel();
        BuildCamera();
        BuildInteractHud();
        // Falls back to the parent when the tree has no current scene.
        _npcInteractionController?.ScanSceneForNpcs(GetTree().CurrentScene ?? GetParent());
        Input.MouseMode = Input.MouseModeEnum.Captured;
    }

    /// <summary>Reposition the pilot (respawn / charter transfer) without toggling walk mode.</summary>
    public void TeleportTo(Vector3 destination)
    {
        // Set at once, but the next Present overwrites GlobalPosition from the runner, which is
        // why the runner is rebuilt too.
        GlobalPosition = destination;
        if (_groundSensor is not null)
        {
            // A fresh runner drops the old velocity and step state and resets yaw to 0; without a
            // sensor (before _Ready or after _ExitTree) the old runner is kept.
            _runner = new OnFootTickRunner(
                OnFootKinematics.CreateInitial(new System.Numerics.Vector3(destination.X, destination.Y, destination.Z), 0.0f),
                _config,
                _groundSensor);
        }

        _npcInteractionController?.ResetInteractionState();
    }

    /// <inheritdoc />
    public override void _ExitTree()
    {
        // Nulling it also stops TeleportTo from building a runner on a disposed sensor.
        _groundSensor?.Dispose();
        _groundSensor = null;
    }

    /// <inheritdoc />
    public override void _Input(InputEvent @event)
    {
        if (@event is InputEventMouseMotion motion && Input.MouseMode == Input.MouseModeEnum.Captured)
        {
            // Example: a motion of (40, -10) px at 0.0025 rad/px adds (0.1, -0.025) rad.
            _pendingMouseLook += new Vector2(motion.Relative.X, motion.Relative.Y) * MouseSensitivity;
            return;
        }

        // Echo events are ignored, so holding Escape acts once.
        if (@event is InputEventKey key && key.Pressed && !key.Echo && key.PhysicalKeycode == Key.Escape)
        {
            // With a modal open, Escape closes the dialogue, journal and station screens and
            // recaptures the mouse instead of toggling the cursor.
            if (IsMenuOpen)
            {
                _npcInteractionController?.DialogueBox.CloseDialogue();
                _questJournal?.CloseJournal();
                _npcInteractionController?.Stations?.CloseAll();
                SetModalOpen(false);
                // Consumes the event so nothing else reacts to this Escape.
                GetViewport().SetInputAsHandled();
                return;
            }

            // With no modal open, Escape only toggles cursor capture; IsMenuOpen stays false, so
            // walking continues.
            Input.MouseMode = Input.MouseMode == Input.MouseModeEnum.Captured
                ? Input.MouseModeEnum.Visible
                : Input.MouseModeEnum.Captured;
            return;
        }

        // E or gamepad A interacts only when no modal is open and the HUD reports a target under
        // the prompt.
        if (!IsMenuOpen && _npcInteractionController?.CurrentPrompt.HasTarget == true)
        {
            var interacted = @event is InputEventKey { Pressed: true, Echo: false, PhysicalKeycode: Key.E } ||
                             @event is InputEventJoypadButton { Pressed: true, ButtonIndex: JoyButton.A };
            // The modal opens only if the coordinator reports a successful interaction; otherwise
            // the event falls through to the journal check.
            if (interacted && _npcInteractionController.TryInteractWithCurrentNpc(GlobalPosition))
            {
                SetModalOpen(true);
                GetViewport().SetInputAsHandled();
                return;
            }
        }

        if (@event is InputEventKey { Pressed: true, Echo: false, PhysicalKeycode: Key.L } && _questJournal is not null)
        {
            _questJournal.ToggleJournal();
            // Opening sets the modal flag; closing leaves it to the journal's JournalClosed, which
            // keeps it set while a dialogue or station screen is still shown.
            if (_questJournal.IsJournalOpen)
            {
                SetModalOpen(true);
            }
            // Consumed whether the toggle opened or closed the journal.
            GetViewport().SetInputAsHandled();
        }
    }

    /// <inheritdoc />
    public override void _Process(double delta)
    {
        if (_runner is null)
        {
            return;
        }

        // Look runs before sampling so walk input uses this frame's yaw.
        UpdateCameraLook((float)delta);

        var input = _inputSampler.Sample(_camera.YawRad, IsMenuOpen);
        _jumpLatched |= input.JumpPressed;
        input = input with { JumpPressed = _jumpLatched };
        // The return value counts the fixed steps taken; a frame shorter than one step returns 0
        // and keeps the jump latched.
        if (_runner.AccumulateAndStep(delta, in input) > 0)
        {
            _jumpLatched = false;
        }

        // Blends between fixed steps so presentation stays smooth at any frame rate.
        var view = _runner.GetInterpolatedState();
        Present(in view);

        var eye = _thirdPersonCamera?.GlobalPosition ?? GlobalPosition + new Vector3(0f, CameraPivotHeightMeters, 0f);
        // Godot cameras look along -Z; the yaw fallback matches, e.g. yaw 0 gives (0, 0, -1) and
        // yaw π/2 gives (-1, 0, 0).
        var forward = _thirdPersonCamera is null
            ? new Vector3(-MathF.Sin(_camera.YawRad), 0f, -MathF.Cos(_camera.YawRad))
            : -_thirdPersonCamera.GlobalTransform.Basis.Z;
        _npcInteractionController?.UpdateProximity(
            in view,
            eye,
            forward,
            IsMenuOpen,
            GetTree().CurrentScene ?? GetParent());
        _questTracker?.Refresh();
    }

    private void UpdateCameraLook(float delta)
    {
        var look = _pendingMouseLook;
        _pendingMouseLook = Vector2.Zero;

        // Reads the right stick of device 0; either axis beyond 0.15 passes the dead zone.
        var stickX = Input.GetJoyAxis(0, JoyAxis.RightX);
        var stickY = Input.GetJoyAxis(0, JoyAxis.RightY);
        if (MathF.Abs(stickX) > 0.15f || MathF.Abs(stickY) > 0.15f)
        {
            // Stick look scales with frame time, unlike mouse look; full X deflection at delta
            // 1/60 adds 3 × 1/60 = 0.05 rad.
            look += new Vector2(stickX, stickY) * (GamepadLookRadPerSecond * delta);
        }

        _camera = OnFootCameraRig.ApplyLook(_camera, look);
        if (_cameraArm is not null)
        {
            // Pitch is negated for the arm's X rotation, and roll stays zero.
            _cameraArm.Rotation = new Vector3(-_camera.PitchRad, _camera.YawRad, 0f);
        }
    }

    private void Present(in OnFootKinematics view)
    {
        // The pivot, arm and camera are children, so they follow this move.
        GlobalPosition = new Vector3(view.Position.X, view.Position.Y, view.Position.Z);

        if (_cameraPivot is not null)
        {
            // Reapplied every frame, so changes to CameraPivotHeightMeters take effect live.
            _cameraPivot.Position = new Vector3(0f, CameraPivotHeightMeters, 0f);
        }

        if (_modelRoot is not null)
        {
            // Turns the model half a turn from the simulation yaw; yaw 0 renders at π.
            _modelRoot.Rotation = new Vector3(0.0f, view.YawRad + MathF.PI, 0.0f);
        }

        PlayAnimation(PilotAnimationCatalog.Select(in view, _config));
    }

    private void PlayAnimation(PilotAnimationCue cue)
    {
        if (_animation is null)
        {
            return;
        }

        // Only a clip change restarts playback, but speed scale is refreshed on every call that
        // reaches it.
        if (cue.ClipName != _currentClip)
        {
            if (!_animation.HasAnimation(cue.ClipName))
            {
                GD.PushWarning($"[PilotCharacter] Animation clip '{cue.ClipName}' not found in {ModelPath}.");
                // Recording the missing name pushes one warning per change rather than one every
                // frame, while the previous clip keeps playing.
                _currentClip = cue.ClipName;
                return;
            }

            _animation.Play(cue.ClipName, AnimationBlendSeconds);
            _currentClip = cue.ClipName;
        }

        _animation.SpeedScale = cue.SpeedScale;
    }

    private void BuildModel()
    {
        // Added before loading, so the root exists even if loading fails; in that case no
        // nameplate is made and _animation stays null, which makes PlayAnimation a no-op.
        _modelRoot = new Node3D { Name = "ModelRoot" };
        AddChild(_modelRoot);

        var scene = ResourceLoader.Load<PackedScene>(ModelPath);
        if (scene is null)
        {
            GD.PushError($"[PilotCharacter] Could not load {ModelPath}.");
            return;
        }

        var instance = scene.Instantiate();
        _modelRoot.AddChild(instance);
        // Takes the first AnimationPlayer found anywhere under the instance, including nodes
        // without an owner.
        var players = instance.FindChildren("*", nameof(AnimationPlayer), recursive: true, owned: false);
        _animation = players.Count > 0 ? players[0] as AnimationPlayer : null;
        // Text is fixed at build time, e.g. "Commander [Lv.1]"; because it sits under ModelRoot,
        // it turns with the model.
        var nameplate = new Label3D
        {
            Name = "PilotNameplate",
            Text = $"{PilotName} [Lv.{Level}]",
            Position = new Vector3(0.0f, 2.2f, 0.0f),
        };
        TacticalNameplateStyle.ApplyStyle(
            nameplate,
            targetLineHeight: 14,
            textColor: new Color(0f, 0.941f, 1f, 1f),
            outlineSize: 3);
        _modelRoot.AddChild(nameplate);
    }

    private void BuildCamera()
    {
        // Not top-level, so it inherits the pilot's position each frame.
        _cameraPivot = new Node3D { Name = "CameraPivot", TopLevel = false };
        AddChild(_cameraPivot);

        // The spring arm shortens on collision, keeping the camera 0.25 m off geometry.
        _cameraArm = new SpringArm3D
        {
            Name = "CameraArm",
            SpringLength = CameraDistanceMeters,
            Margin = 0.25f,
        };
        _cameraPivot.AddChild(_cameraArm);

        _thirdPersonCamera = new Camera3D { Name = "ThirdPersonCamera" };
        _cameraArm.AddChild(_thirdPersonCamera);
        _thirdPersonCamera.MakeCurrent();

        // Applies the default camera state before the first frame's look update.
        _cameraArm.Rotation = new Vector3(-_camera.PitchRad, _camera.YawRad, 0f);
    }

    private void BuildInteractHud()
    {
        // Reads RpgCoordinator here, so it must be set before _Ready; passing SetModalOpen lets
        // the HUD open and close the modal too.
        _npcInteractionController = PilotNpcInteractionCoordinator.CreateAndBind(this, _questCoordinator, SetModalOpen, RpgCoordinator);
        _questJournal = _npcInteractionController.QuestJournal;
        _questTracker = _npcInteractionController.QuestTracker;
    }

    private void SetModalOpen(bool open)
    {
        // Keeps the walk-suppression flag and cursor mode in step.
        IsMenuOpen = open;
        Input.MouseMode = open ? Input.MouseModeEnum.Visible : Input.MouseModeEnum.Captured;
    }
}
