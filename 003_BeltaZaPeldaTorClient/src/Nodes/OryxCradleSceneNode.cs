/*
 * Builds the scene at startup and then runs one input-to-render loop per physics tick. _Ready
 * creates the flight rig controller with a raycast ground sensor and adds the environment and
 * course only when the scene lacks them. It then always adds the player visuals, HUD, combat
 * sandbox, RPG UI, tuning workbench, event hub, seasonal decorator and pause menu. Mouse motion is
 * summed in _Input and used once per tick in _PhysicsProcess, where input is sampled, combat steps
 * to produce radar and lock data, the rig steps physics with that data, and the result goes to
 * nodes and the HUD. An open pause menu or RPG modal stops mouse motion from being summed.
 */
using Godot;
using System;
using BeltaZa.PeldaTor.Client.Adapters;
using BeltaZa.PeldaTor.Client.Combat;
using BeltaZa.PeldaTor.Client.LiveOps;
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.PeldaTor.Core.Control;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Radar;
using Vector2 = System.Numerics.Vector2;
using Vector3 = System.Numerics.Vector3;
using Quaternion = System.Numerics.Quaternion;

namespace BeltaZa.PeldaTor.Client.Nodes;

/// <summary>
/// Godot bootstrap node wiring live hardware input, the shared flight engine, the combat sandbox and tactical HUD telemetry.
/// </summary>
public partial class OryxCradleSceneNode : Node3D
{
	/// <summary>
	/// Null until _Ready runs; the input, physics, reset and menu methods check it before use.
	/// </summary>
	private OryxCradleFlightRigController? _rigController;
	private PlayerFrameVisualRig _visualRig;

	private TacticalOsHudNode? _hudNode;
	private TacticalPauseMenuNode? _pauseMenu;
	private TacticalRpgUiSuite? _rpgUi;
	private TacticalEventHubNode? _eventHub;
	private SeasonalThemeDecoratorNode? _seasonalDecorator;

	/// <summary>
	/// Sum of relative mouse motion since the last physics tick; it is zeroed after each sample and
	/// on every menu toggle, so motion from before a pause never reaches the rig.
	/// </summary>
	private Vector2 _accumulatedMouseDelta = Vector2.Zero;
	private bool _isTacticalMenuOpen = false;

	private readonly CombatSandboxManager _combatSandbox = new();

	public override void _Ready()
	{
		var flightHull = FlightHullProfile.DefaultInterceptor;
		// Starts 40 m up with identity orientation and full specific energy; ResetPlayerPosition
		// rebuilds the same state, so change both together.
		var initialKinematics = FlightKinematics.CreateInitial(new Vector3(0f, 40f, 0f), System.Numerics.Quaternion.Identity, flightHull.MaxSpecificEnergy);
		// The -19 is the same value the camera clamp in PlayerFrameVisualRigUpdater uses as the
		// surface height when not grounded; keep them in step.
		GodotRaycastGroundSensor groundSensor = new GodotRaycastGroundSensor(this, -19f, 2f, 30f);

		_rigController = new OryxCradleFlightRigController(
			flightHull,
			initialKinematics,
			groundContactSensor: groundSensor);

		// The builders run only when no node with that name already exists, so nodes placed in the
		// scene file take priority over generated ones.
		var existingEnv = GetNodeOrNull<WorldEnvironment>("WorldEnvironment");
		if (existingEnv == null) {
			OryxCradleCourseBuilder.BuildEnvironment(this);
		}

		var runwayDeck = GetNodeOrNull<StaticBody3D>("RunwayGroundDeck");
		if (runwayDeck == null) {
			OryxCradleCourseBuilder.BuildObstacleRingCourse(this);
		}
		
		_visualRig = OryxCradleCourseBuilder.BuildPlayerFrameAndCamera(this);

		_hudNode = new TacticalOsHudNode
		{
			Name = "TacticalOsHudRuntime"
		};
		// FullRect anchors stretch the HUD over the whole viewport.
		_hudNode.SetAnchorsPreset(Control.LayoutPreset.FullRect);
		AddChild(_hudNode);


		// Initialize runs before the workbench reads _combatSandbox.Dummy and is given the rig's
		// event bus.
		_combatSandbox.Initialize(this, _rigController.EventBus);

		_rpgUi = TacticalRpgUiBinder.CreateAndBind(this, _rigController);

		var tuningWorkbench = new CombatTuningWorkbenchNode {
			Name = "CombatTuningWorkbench"
		};
		AddChild(tuningWorkbench);
		tuningWorkbench.Bind(_rigController, _combatSandbox.Dummy);

		_eventHub = new TacticalEventHubNode {
			Name = "TacticalEventHubRuntime"
		};
		AddChild(_eventHub);

		_seasonalDecorator = new SeasonalThemeDecoratorNode {
			Name = "SeasonalThemeDecorator"
		};
		AddChild(_seasonalDecorator);
		_seasonalDecorator.SetTheme(BeltaZa.PeldaTor.Core.LiveOps.SeasonalEventKind.SummerSolstice);

		// Runs last and needs _rigController set, since the menu is seeded from its input adapter.
		SetupPauseMenu();
	}
public override void _Input(InputEvent @event)
	{
		// Motion is dropped, not buffered, while a menu is open, so closing the menu never causes
		// a sudden camera jump.
		bool isMenuBlocking = _isTacticalMenuOpen || (_rpgUi?.IsAnyModalOpen ?? false);
		if (!isMenuBlocking && @event is InputEventMouseMotion motion)
		{
			// Accumulate relative mouse motion every rendered frame
			_accumulatedMouseDelta += new Vector2(motion.Relative.X, motion.Relative.Y);
		}
	}

	public override void _UnhandledInput(InputEvent @event)
	{
		// Only fresh presses count; echo events are skipped, so holding a key does not flip a
		// toggle over and over.
		if (@event is not InputEventKey keyEvent || !keyEvent.Pressed || keyEvent.Echo) return;

		// Escape first closes every open RPG modal at once; the pause menu toggles only when no
		// modal is open.
		if (keyEvent.PhysicalKeycode == Key.Escape)
		{
			if (_rpgUi?.IsAnyModalOpen ?? false)
			{
				_rpgUi.CloseAllModals();
			}
			else
			{
				ToggleTacticalMenu();
			}
			return;
		}

		// While the pause menu is open only Escape is handled; an open RPG modal does not block
		// these shortcuts.
		if (_isTacticalMenuOpen || _rigController == null) return;

		switch (keyEvent.PhysicalKeycode)
		{
			case Key.B:
				_rpgUi?.ToggleWorkbench();
				break;
			case Key.C:
				_rpgUi?.ToggleCharacterSheet();
				break;
			case Key.I:
				_rpgUi?.ToggleInventoryGrid();
				break;
			case Key.H:
				_eventHub?.ToggleVisibility();
				break;
			case Key.Key1:
				_rpgUi?.TriggerSkillSlot(0);
				break;
			case Key.Key2:
				_rpgUi?.TriggerSkillSlot(1);
				break;
			case Key.Key3:
				_rpgUi?.TriggerSkillSlot(2);
				break;
			case Key.Tab:
				_rigController.HotSwapToggleFrameRole();
				break;
			case Key.G:
				_rigController.TryToggleGroundMode();
				break;
			case Key.X:
				_rigController.TryToggleGroundSiege();
				break;
		}
	}

public override void _PhysicsProcess(double delta)
	{
		if (_rigController == null) return;

		// Polled rather than event-driven, so holding R resets the player again on every tick.
		if (Input.IsPhysicalKeyPressed(Key.R))
		{
			ResetPlayerPosition();
		}

		Viewport viewport = GetViewport();
		Godot.Vector2 viewportSize = viewport.GetVisibleRect().Size;
		Godot.Vector2 mousePosInWindow = viewport.GetMousePosition();

		bool isMenuOpen = _isTacticalMenuOpen || (_rpgUi?.IsAnyModalOpen ?? false);
		RawHardwareFlightSample rawSample = HardwareFlightInputSampler.Sample(
			viewportSize,
			mousePosInWindow,
			_accumulatedMouseDelta,
			InputDeviceType.KeyboardMouse,
			isTacticalMenuOpen: isMenuOpen);

		// Cleared right after sampling so each bit of motion is used exactly once.
		_accumulatedMouseDelta = Vector2.Zero;

		// Combat runs before physics, so this tick's radar candidates, lock position and target
		// angle feed the rig's step.
		_combatSandbox.StepCombat((float)delta, _visualRig.ChaseCamera, _rigController, out TargetCandidate[] radarCandidates, out Vector2 lockedTargetPosLocal, out bool isTargetLocked, out float targetAngleDegrees);

		FlightKinematics currentKinematics = _rigController.StepPhysicsTick(
			rawSample,
			radarCandidates,
			lockedTargetPosLocal,
			isTargetLocked,
			targetAngleDegrees);

		// Nodes follow the kinematics the rig just returned, so the visuals never lag the
		// simulation by a tick.
		ApplyKinematicsToNodes(in currentKinematics, _rigController.CurrentCameraWorldOrientation);

		_hudNode?.UpdateTelemetry(_rigController.LatestHudTelemetry);

		_rpgUi?.UpdatePhysicsTick();

		// ── Periodic event hub refresh ────────────────────────────────────────
		if (_eventHub?.Visible == true) {
			long nowUnix = System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			BeltaZa.PeldaTor.Core.LiveOps.SeasonalEventDefinition activeEvent = default;
			_combatSandbox.EventEngine.TryGetActiveEvent(nowUnix, out activeEvent);
			_eventHub.UpdateEventState(in activeEvent, _combatSandbox.FarmState, nowUnix);
		}

	}

	/// <summary>
	/// Seeds the menu with the adapter's current settings and wires its events; the mode-change
	/// handlers refresh the menu afterwards so it shows the new role and state.
	/// </summary>
	private void SetupPauseMenu()
	{
		if (_rigController == null) return;

		_pauseMenu = new TacticalPauseMenuNode {
			Name = "TacticalPauseMenuRuntime"
		};
		AddChild(_pauseMenu);

		_pauseMenu.InitializeSettings(
			_rigController.InputAdapter.IsPitchInverted,
			_rigController.InputAdapter.SteeringSensitivity,
			_rigController.InputAdapter.CursorConfig.InnerDeadzoneRadiusNormalized
		);

		_pauseMenu.ResumeRequested += ToggleTacticalMenu;
		_pauseMenu.ResetRequested += ResetPlayerPosition;
		_pauseMenu.HotSwapRequested += () =>
		{
			_rigController.HotSwapToggleFrameRole();
			UpdatePauseMenuState();
		};
		_pauseMenu.ToggleGroundModeRequested += () =>
		{
			_rigController.TryToggleGroundMode();
			UpdatePauseMenuState();
		};
		_pauseMenu.ToggleSiegeRequested += () =>
		{
			_rigController.TryToggleGroundSiege();
			UpdatePauseMenuState();
		};
		_pauseMenu.InvertPitchToggled += inverted => _rigController.InputAdapter.IsPitchInverted = inverted;
		_pauseMenu.SensitivityChanged += sens => _rigController.InputAdapter.SteeringSensitivity = sens;
		_pauseMenu.DeadzoneChanged += deadzone =>
		{
			// The record copy changes only the deadzone and keeps every other cursor setting
			// before passing it back to the adapter.
			DualCursorConfig cursorConfig = _rigController.InputAdapter.CursorConfig with { InnerDeadzoneRadiusNormalized = deadzone };
			_rigController.InputAdapter.UpdateCursorConfig(in cursorConfig);
		};

		_pauseMenu.QuitRequested += () =>
		{
			GetTree().Quit();
		};
	}

	/// <summary>
	/// Does nothing before the pause menu exists; clearing the mouse sum keeps motion gathered
	/// before the toggle from being applied.
	/// </summary>
	private void ToggleTacticalMenu()
	{
		if (_pauseMenu == null) return;

		_isTacticalMenuOpen = !_isTacticalMenuOpen;
		_pauseMenu.Visible = _isTacticalMenuOpen;
		_accumulatedMouseDelta = Vector2.Zero;

		if (_isTacticalMenuOpen)
		{
			UpdatePauseMenuState();
		}
	}

	/// <summary>
	/// Pushes role, domain, state kind, grounded flag and ground mode into the menu; it runs on
	/// open and after each mode change from the menu.
	/// </summary>
	private void UpdatePauseMenuState()
	{
		if (_pauseMenu == null || _rigController == null) return;

		_pauseMenu.RefreshTacticalStatus(
			_rigController.Chassis.CurrentRole,
			_rigController.Chassis.TacticalContext.ActiveDomain,
			_rigController.Chassis.TacticalContext.ActiveStateKind,
			_rigController.Chassis.LastGroundContact.IsGrounded,
			_rigController.IsGroundModeActive,
			InputDeviceType.KeyboardMouse);
	}

	private void ApplyKinematicsToNodes(in FlightKinematics state, Quaternion cameraWorldOrientation)
	{
		PlayerFrameVisualRigUpdater.Sync(in _visualRig, _rigController, in state, cameraWorldOrientation);
	}

	private void ResetPlayerPosition() {
		if (_rigController == null) return;

		FlightKinematics resetKinematics = FlightKinematics.CreateInitial(new Vector3(0f, 40f, 0f), System.Numerics.Quaternion.Identity, FlightHullProfile.DefaultInterceptor.MaxSpecificEnergy);
		// The reset goes through TickRunner rather than replacing the controller, so
		// controller-held state other than kinematics is kept.
		_rigController.TickRunner.Reset(ref resetKinematics);
	}

	public override void _ExitTree()
	{
		// Releases the combat sandbox when the node leaves the tree.
		_combatSandbox.Dispose();
		base._ExitTree();
	}
}
