/*
 * Runs a player flight session across universe zones. _Ready builds the flight rig controller,
 * visual rig, HUD, combat sandbox, quest tracker, RPG overlays and pause menu, then loads the
 * starting zone. Each physics tick samples input from mouse motion gathered in _Input. It steps
 * combat so its targeting outputs feed the flight step, corrects airspace violations, checks warp
 * gates, then syncs visuals and HUD. Loading a zone swaps the zone node, bounds and nav points and
 * resets kinematics. Warp gates lead back into LoadZone through the resolver, and a shared
 * cooldown stops repeated transits.
 */
using System;
using System.Numerics;
using Godot;
using BeltaZa.PeldaTor.Core.Control;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Kinematics;
using BeltaZa.PeldaTor.Core.Radar;
using BeltaZa.PeldaTor.Core.Simulation;
using BeltaZa.PeldaTor.Core.Zones;
using GodotVec2 = Godot.Vector2;
using Vector2 = System.Numerics.Vector2;
using Vector3 = System.Numerics.Vector3;
using Quaternion = System.Numerics.Quaternion;
using BeltaZa.PeldaTor.Client.Adapters;
using BeltaZa.PeldaTor.Client.Combat;
using BeltaZa.PeldaTor.Client.Simulation;
using BeltaZa.PeldaTor.Client.Hud;

namespace BeltaZa.PeldaTor.Client.Nodes;

public partial class UniverseZoneSessionNode : Node3D
{
    /// <summary>
    /// Zone loaded at the end of _Ready; 0 selects the procedurally built combat sandbox, any other
    /// id goes through the scene catalog.
    /// </summary>
    [Export] public uint InitialZoneId { get; set; } = 0;

    /// <summary>
    /// Supplies zone definitions (bounds and warp gates) to LoadZone and is handed to the warp
    /// resolver when a gate is entered.
    /// </summary>
    private readonly ZoneRegistry _universeRegistry = UniverseZoneCatalog.CreateUniverseRegistry();
    private readonly IWarpGateResolver _warpResolver = new DeterministicWarpGateResolver();
    private readonly CombatSandboxManager _combatSandbox = new();

    private OryxCradleFlightRigController _rigController = null!;
    private PlayerFrameVisualRig _visualRig;
    private TacticalOsHudNode _hudNode = null!;
    private TacticalPauseMenuNode _pauseMenu = null!;
    private TacticalRpgUiSuite _rpgUi = null!;
    private TacticalQuestTrackerNode _questTracker = null!;
    private Node3D? _activeZoneNode;
    private ZoneDefinition? _currentZoneDef;
    /// <summary>
    /// Passed by ref to the boundary resolver every tick; overwritten only when LoadZone finds the
    /// zone in the registry.
    /// </summary>
    private AirspaceBounds _currentBounds;
    /// <summary>
    /// Summed by _Input between physics ticks and zeroed once each tick after sampling and whenever
    /// the pause menu toggles, so each motion is applied once.
    /// </summary>
    private Vector2 _accumulatedMouseDelta = Vector2.Zero;
    private uint _currentZoneId;
    /// <summary>
    /// Seconds during which gate contact is ignored: 3 after a warp arrival, 1 after a plain load,
    /// counted down each physics tick.
    /// </summary>
    private float _warpTransitionCooldown = 0f;
    private bool _isTacticalMenuOpen = false;
    /// <summary>
    /// Stays empty until a zone with a registry definition loads.
    /// </summary>
    private TacticalRadarNavPoint[] _currentNavPoints = Array.Empty<TacticalRadarNavPoint>();
    private InputDeviceType _currentDevice = InputDeviceType.KeyboardMouse;

    public override void _Ready()
    {
        FlightHullProfile hull = FlightHullProfile.DefaultInterceptor;
        FlightKinematics initialKin = FlightKinematics.CreateInitial(
            new Vector3(0, 40, 0), System.Numerics.Quaternion.Identity, hull.MaxSpecificEnergy);

        var groundSensor = new GodotRaycastGroundSensor(this);
        // The rig controller is created first because the combat sandbox needs its EventBus and
        // the RPG UI and pause menu bind to it.
        _rigController = new OryxCradleFlightRigController(hull, initialKin, groundContactSensor: groundSensor);

        _visualRig = OryxCradleCourseBuilder.BuildPlayerFrameAndCamera(this);

        _hudNode = new TacticalOsHudNode { Name = "TacticalOsHudUniverse" };
        _hudNode.SetAnchorsPreset(Godot.Control.LayoutPreset.FullRect);
        AddChild(_hudNode);

        // Spawn position matches the initial kinematics position above, so drones start around the
        // player.
        _combatSandbox.Initialize(
            parent: this,
            eventBus: _rigController.EventBus,
            initialSpawnPos: new Godot.Vector3(0, 40, 0)
        );

        _questTracker = new TacticalQuestTrackerNode
        {
            Name = "QuestTrackerUniverse",
            Position = new GodotVec2(20f, 180f)
        };
        // The tracker reads the combat sandbox's quest coordinator and is refreshed at the end of
        // every physics tick.
        _questTracker.BindCoordinator(_combatSandbox.QuestCoordinator);
        AddChild(_questTracker);

        _rpgUi = TacticalRpgUiBinder.CreateAndBind(this, _rigController);

        // The pause menu is added after the RPG overlays so it draws over the full-screen skill
        // bar and its buttons take the clicks.
        _pauseMenu = TacticalPauseMenuBinder.CreateAndBind(
            this,
            _rigController,
            onResume: ToggleTacticalMenu,
            onReset: ResetPlayerKinematics,
            onWarpSandbox: () => LoadZone(0));

        // Runs last, with the rig already built, so the no-target-kinematics path resets the
        // player to the zone's spawn point and respawns drones.
        LoadZone(InitialZoneId);
    }

    public override void _Input(InputEvent @event)
    {
        // Mouse motion counts toward flight input only while neither the pause menu nor any RPG
        // modal is open.
        bool isModalOpen = _isTacticalMenuOpen || (_rpgUi?.IsAnyModalOpen ?? false);
        if (!isModalOpen && @event is InputEventMouseMotion motion)
        {
            _accumulatedMouseDelta += new Vector2(motion.Relative.X, motion.Relative.Y);
        }
    }

    public override void _UnhandledInput(InputEvent @event)
    {
        // The current device is updated from every unhandled event and feeds the input sampler,
        // HUD and pause-menu status.
        _currentDevice = InputDeviceDetector.DetectFromEvent(@event, _currentDevice);

        // Echo repeats are dropped so holding a key does not toggle menus or modes repeatedly.
        if (@event is InputEventKey key && key.Pressed && !key.Echo)
        {
            if (key.PhysicalKeycode == Key.Escape)
            {
                // Escape closes open RPG modals first; only a press with none open toggles the
                // pause menu, so two presses go from an open inventory to the pause menu.
                if (_rpgUi?.IsAnyModalOpen == true)
                {
                    _rpgUi.CloseAllModals();
                }
                else
                {
                    ToggleTacticalMenu();
                }
            }
            else if (!_isTacticalMenuOpen)
            {
                HandleKeyNavigation(key.PhysicalKeycode);
            }
        }
        else if (@event is InputEventJoypadButton jp && jp.Pressed)
        {
            // Start toggles the pause menu without checking RPG modals.
            if (jp.ButtonIndex == JoyButton.Start)
            {
                ToggleTacticalMenu();
            }
            else if (!_isTacticalMenuOpen)
            {
                HandleJoypadNavigation(jp.ButtonIndex);
            }
        }
    }

    private void ToggleTacticalMenu()
    {
        // Guards calls made before _Ready has created the menu.
        if (_pauseMenu == null) return;

        _isTacticalMenuOpen = !_isTacticalMenuOpen;
        _pauseMenu.Visible = _isTacticalMenuOpen;
        // Clears motion gathered before the toggle so it is not applied after the menu closes.
        _accumulatedMouseDelta = Vector2.Zero;

        if (_isTacticalMenuOpen && _rigController != null)
        {
            TacticalPauseMenuBinder.RefreshStatus(_pauseMenu, _rigController, _currentDevice);
        }
    }

    private void HandleKeyNavigation(Key key)
    {
        // Key0 to Key7 form a contiguous range in Godot's Key enum; the catalog maps each key to a
        // zone id.
        if (key >= Key.Key0 && key <= Key.Key7)
        {
            uint targetId = UniverseZoneSceneCatalog.KeyToZoneId(key);
            LoadZone(targetId);
        }
        else if (key == Key.B)
        {
            _rpgUi?.ToggleWorkbench();
        }
        else if (key == Key.C)
        {
            _rpgUi?.ToggleCharacterSheet();
        }
        else if (key == Key.I)
        {
            _rpgUi?.ToggleInventoryGrid();
        }
        else if (key == Key.F1)
        {
            _rpgUi?.TriggerSkillSlot(0);
        }
        else if (key == Key.F2)
        {
            _rpgUi?.TriggerSkillSlot(1);
        }
        else if (key == Key.F3)
        {
            _rpgUi?.TriggerSkillSlot(2);
        }
        else if (key == Key.Tab)
        {
            _rigController?.HotSwapToggleFrameRole();
        }
        else if (key == Key.G)
        {
            _rigController?.TryToggleGroundMode();
        }
        else if (key == Key.X)
        {
            _rigController?.TryToggleGroundSiege();
        }
        else if (key == Key.J)
        {
            // Claims the current quest reward into the rig controller's RPG coordinator.
            _combatSandbox.QuestCoordinator.TryClaimReward(_rigController.RpgCoordinator);
        }
        else if (key == Key.R)
        {
            ResetPlayerKinematics();
        }
    }

    private void HandleJoypadNavigation(JoyButton button)
    {
        if (button == JoyButton.Y)
        {
            _rigController?.HotSwapToggleFrameRole();
        }
        else if (button == JoyButton.X)
        {
            _rigController?.TryToggleGroundMode();
        }
        else if (button == JoyButton.LeftShoulder)
        {
            _rigController?.TryToggleGroundSiege();
        }
        else if (button == JoyButton.Back)
        {
            ResetPlayerKinematics();
        }
    }

    private void ResetPlayerKinematics()
    {
        if (_rigController == null) return;

        // Zone 0 spawns at height 40 and every other zone at 150, e.g. resetting in zone 3 places
        // the craft at (0, 150, 0).
        Vector3 spawnPos = _currentZoneId == 0
            ? new Vector3(0, 40, 0)
            : new Vector3(0, 150, 0);

        var hull = FlightHullProfile.DefaultInterceptor;
        FlightKinematics freshKin = FlightKinematics.CreateInitial(
            spawnPos, System.Numerics.Quaternion.Identity, hull.MaxSpecificEnergy);
        // Replacing the tick runner's state makes the next physics step start from the fresh
        // kinematics, and drones are respawned around the new spawn point.
        _rigController.TickRunner.Reset(freshKin);
        _combatSandbox.RespawnDrones(new Godot.Vector3(spawnPos.X, spawnPos.Y, spawnPos.Z));
    }

    public override void _PhysicsProcess(double delta)
    {
        if (_rigController == null) return;

        // The value may drop below zero; only whether it is positive is checked.
        if (_warpTransitionCooldown > 0) _warpTransitionCooldown -= (float)delta;

        var viewport = GetViewport();
        GodotVec2 screenSize = viewport.GetVisibleRect().Size;
        GodotVec2 godotMousePos = viewport.GetMousePosition();

        // RPG modals are folded into the sampler's isTacticalMenuOpen flag, so they suppress
        // flight input just as the pause menu does.
        bool isModalActive = _isTacticalMenuOpen || (_rpgUi?.IsAnyModalOpen ?? false);

        var rawSample = HardwareFlightInputSampler.Sample(
            screenSize,
            godotMousePos,
            _accumulatedMouseDelta,
            _currentDevice,
            isTacticalMenuOpen: isModalActive);

        _accumulatedMouseDelta = Vector2.Zero;

        // Combat is stepped before physics so the candidates, lock point and intercept time it
        // produces feed this tick's flight step.
        _combatSandbox.StepCombat(
            (float)delta,
            _visualRig.ChaseCamera,
            _rigController,
            out TargetCandidate[] candidates,
            out Vector2 lockNdc,
            out bool isLocked,
            out float timeToIntercept
        );

        FlightKinematics currentKin = _rigController.StepPhysicsTick(
            in rawSample,
            candidates,
            lockNdc,
            isLocked,
            timeToIntercept
        );

        AirspaceBoundaryEvaluation eval = AirspaceBoundaryResolver.Evaluate(ref _currentBounds, in currentKin);

        if (eval.State == AirspaceBoundaryState.Violation)
        {
            // The corrected state is computed over one fixed tick and written back into the tick
            // runner, so the next step starts inside the bounds.
            currentKin = AirspaceBoundaryResolver.ApplyAirspaceCorrection(ref _currentBounds, in currentKin, FixedTickRunner.FixedDeltaTimeSeconds);
            _rigController.TickRunner.Reset(currentKin);
        }

        // Runs after the airspace correction, so gate checks, visuals and HUD all use the
        // corrected state.
        CheckWarpGateProximity(in currentKin);

        PlayerFrameVisualRigUpdater.Sync(
            in _visualRig,
            _rigController,
            in currentKin,
            _rigController.CurrentCameraWorldOrientation
        );

        UniverseSessionHudUpdater.RefreshHud(
            _hudNode,
            _rigController,
            in currentKin,
            in _currentBounds,
            in eval,
            _currentNavPoints,
            new Vector2(screenSize.X, screenSize.Y),
            _currentDevice,
            lockNdc,
            isLocked,
            timeToIntercept
        );

        _rpgUi?.UpdatePhysicsTick();
        _questTracker?.Refresh();
    }

    /// <summary>
    /// Swaps the active zone: frees the old node, builds or instantiates the new one, takes bounds
    /// and nav points from the registry, then places the craft at the warp destination or resets it
    /// to spawn, and respawns drones around wherever it ended up.
    /// </summary>
    public void LoadZone(uint zoneId, in FlightKinematics? targetKinematics = null)
    {
        if (_activeZoneNode != null)
        {
            // QueueFree deletes the node at the end of the frame, while the field is cleared now
            // so the new zone can take its place.
            _activeZoneNode.QueueFree();
            _activeZoneNode = null;
        }

        _currentZoneId = zoneId;

        if (zoneId == 0)
        {
            var procedural = new Node3D { Name = "OryxCradleCombatSandboxZone" };
            OryxCradleCourseBuilder.BuildObstacleRingCourse(procedural);
            _activeZoneNode = procedural;
            AddChild(_activeZoneNode);
        }
        else
        {
            string scenePath = UniverseZoneSceneCatalog.GetZoneScenePath(zoneId);
            var scene = GD.Load<PackedScene>(scenePath);
            // If the scene fails to load, no zone node is added, but the registry bounds and nav
            // points below still apply.
            if (scene != null)
            {
                _activeZoneNode = scene.Instantiate<Node3D>();
                AddChild(_activeZoneNode);
            }
        }

        if (_universeRegistry.TryGetZone(zoneId, out _currentZoneDef))
        {
            _currentBounds = _currentZoneDef.Bounds;
            PopulateNavPoints(_currentZoneDef);
        }

        // LoadZone is public and may run before _Ready has created the rig controller, so every
        // kinematics step checks it.
        if (targetKinematics.HasValue && _rigController != null)
        {
            _rigController.TickRunner.Reset(targetKinematics.Value);
            // The longer cooldown covers arriving at or near the target gate, whose activation
            // sphere would otherwise send the craft straight back.
            _warpTransitionCooldown = 3.0f;
        }
        else if (_rigController != null)
        {
            ResetPlayerKinematics();
            _warpTransitionCooldown = 1.0f;
        }

        if (_rigController != null)
        {
            var pos = _rigController.TickRunner.CurrentState.Position;
            _combatSandbox.RespawnDrones(new Godot.Vector3(pos.X, pos.Y, pos.Z));
        }
    }

    /// <summary>
    /// Runs every physics tick: the first gate of the current zone whose activation sphere holds
    /// the craft is handed to OnWarpTransitRequested, whose cooldown check keeps the arrival from
    /// bouncing straight back.
    /// </summary>
    private void CheckWarpGateProximity(in FlightKinematics currentKin)
    {
        // A zone id missing from the registry leaves no definition, and so no gates.
        if (_currentZoneDef == null) return;

        var gates = _currentZoneDef.WarpGates.Span;
        for (int i = 0; i < gates.Length; i++)
        {
            if (gates[i].IsInActivationRadius(currentKin.Position))
            {
                OnWarpTransitRequested(_currentZoneId, gates[i].GateId, gates[i].TargetZoneId, gates[i].TargetGateId);
                // Returning after the first hit means at most one transit is requested per tick,
                // even where activation spheres overlap.
                return;
            }
        }
    }

    /// <summary>
    /// The radar's nav points are the zone's warp gates, labelled with the gate names.
    /// </summary>
    private void PopulateNavPoints(ZoneDefinition zoneDef)
    {
        var gates = zoneDef.WarpGates.Span;
        var navPoints = new TacticalRadarNavPoint[gates.Length];
        for (int i = 0; i < gates.Length; i++)
        {
            // Gate id, name and position are copied so the radar shows each gate where the zone
            // defines it.
            navPoints[i] = new TacticalRadarNavPoint(gates[i].GateId, gates[i].GateName, gates[i].Position, IsWarpGate: true);
        }

        _currentNavPoints = navPoints;
    }

    private void OnWarpTransitRequested(uint sourceZoneId, uint sourceGateId, uint targetZoneId, uint targetGateId)
    {
        // During the cooldown, or before the rig exists, the request is dropped; contact is
        // checked again on the next tick.
        if (_warpTransitionCooldown > 0 || _rigController == null) return;

        FlightKinematics currentKin = _rigController.TickRunner.CurrentState;
        // The resolver works from the registry, source zone and gate, and the current tick-runner
        // state; if it fails, nothing changes and the craft stays in the current zone.
        if (_warpResolver.TryResolveTransit(
            _universeRegistry,
            sourceZoneId,
            sourceGateId,
            in currentKin,
            0f, 0f, 0.5f,
            out WarpTransitResult outcome))
        {
            // Passing the destination kinematics makes LoadZone place the craft at the target gate
            // and set the 3-second cooldown instead of respawning it.
            LoadZone(outcome.TargetZoneId, outcome.DestinationKinematics);
        }
    }

    public override void _ExitTree()
    {
        // The combat sandbox is disposed when the session node leaves the scene tree.
        _combatSandbox.Dispose();
        base._ExitTree();
    }
}
