/*
 * Runs the combat sandbox around the player's flight rig. Initialize adds an audio player and a
 * tracer renderer under the parent, then spawns four drones and a heavy target dummy, and must be
 * called before StepCombat. Each StepCombat call moves the targets and collects their radar
 * candidates. It then projects the locked target to the screen, resolves projectile and missile
 * hits, sweeps loot toward the player with the tractor beam, and advances quests, audio and
 * tracers. Defeated drones come back through a callback that spawns loot containers, plus a
 * seasonal container while an event is active. The random generator and the farm state persist
 * across all these calls.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Guidance;
using BeltaZa.PeldaTor.Core.LiveOps;
using BeltaZa.PeldaTor.Core.PvE.Loot;
using BeltaZa.PeldaTor.Core.PvE;
using BeltaZa.PeldaTor.Core.Quests;
using BeltaZa.PeldaTor.Core.Radar;
using BeltaZa.PeldaTor.Client.Audio;
using BeltaZa.PeldaTor.Client.Simulation;
using Godot;
using Vector2 = System.Numerics.Vector2;
using Vector3 = Godot.Vector3;

namespace BeltaZa.PeldaTor.Client.Combat;

/// <summary>
/// Manages target dummies, weapon fire collisions, radar lock target queries, and tractor loot sweeps.
/// </summary>
public sealed class CombatSandboxManager : IDisposable
{
    private Node3D? _parent;
    private readonly List<TargetDroneViewNode> _drones = new();
    private readonly List<FloatingCargoContainerViewNode> _lootNodes = new();
    /// <summary>
    /// Sized for the four spawned drones at indices 0 to 3 plus the dummy at index 4. StepCombat
    /// hands this same array out each frame, so callers must read it before the next step
    /// overwrites it.
    /// </summary>
    private readonly TargetCandidate[] _candidateBuffer = new TargetCandidate[5];
    /// <summary>
    /// Caps how many loot containers the tractor beam processes per frame; nodes past the first 32
    /// wait until earlier ones are collected.
    /// </summary>
    private readonly FloatingCargoContainer[] _containerBuffer = new FloatingCargoContainer[32];
    private readonly TractorBeamConfig _tractorConfig = TractorBeamConfig.CreateDefault();
    private TargetDummyDroneNode? _dummy;
    private TacticalAudioPlayer? _audioPlayer;
    private CombatTracerRendererNode? _tracerRenderer;
    public SeasonalEventEngine EventEngine { get; } = SeasonalEventEngine.CreateDefault();
    /// <summary>
    /// Passed by ref to the collision resolvers and the seasonal loot decorator, so each draw
    /// advances this one shared generator state.
    /// </summary>
    private Xoroshiro128StarStar _prng = Xoroshiro128StarStar.Create(42);
    /// <summary>
    /// The seasonal decorator updates this through a ref, and the setter lets outside code replace
    /// it between frames.
    /// </summary>
    private PlayerEventFarmState _farmState = PlayerEventFarmState.CreateInitial(201, 1800000000L);

    public QuestCoordinator QuestCoordinator { get; } = new();
    public PlayerEventFarmState FarmState
    {
        get => _farmState;
        set => _farmState = value;
    }
    public TargetDummyDroneNode? Dummy => _dummy;

    /// <summary>
    /// Initializes targets inside the scene tree.
    /// </summary>
    public void Initialize(Node3D parent, BeltaZa.PeldaTor.Core.Events.SimulationEventBus eventBus, Vector3? initialSpawnPos = null)
    {
        ArgumentNullException.ThrowIfNull(parent);
        ArgumentNullException.ThrowIfNull(eventBus);
        _parent = parent;

        _audioPlayer = new TacticalAudioPlayer { Name = "TacticalAudioPlayerRuntime" };
        parent.AddChild(_audioPlayer);
        _audioPlayer.BindEventBus(eventBus);

        _tracerRenderer = new CombatTracerRendererNode { Name = "CombatTracerRendererRuntime" };
        parent.AddChild(_tracerRenderer);

        Vector3 center = initialSpawnPos ?? Vector3.Zero;
        SpawnDroneFleet(parent, center);
        // Accepts quest 101 once, at setup, so its objectives can track the kills and movement
        // recorded later in StepCombat.
        QuestCoordinator.TryAcceptQuest(101);
    }

    /// <summary>
    /// The modifier and archetype arrays line up by index with the four spawn offsets: drone 1
    /// standard, drone 2 shiny gold, drone 3 spectral violet (all Lancers), and drone 4 a standard
    /// StealthSentry.
    /// </summary>
    private void SpawnDroneFleet(Node3D parent, Vector3 center)
    {
        Vector3[] offsets = GetSpawnOffsets(center);
        BeltaZa.PeldaTor.Core.PvE.EliteSpawnModifier[] modifiers = new[]
        {
            BeltaZa.PeldaTor.Core.PvE.EliteSpawnModifier.CreateStandard(),
            BeltaZa.PeldaTor.Core.PvE.EliteSpawnModifier.CreateShinyGold(),
            BeltaZa.PeldaTor.Core.PvE.EliteSpawnModifier.CreateSpectralViolet(),
            BeltaZa.PeldaTor.Core.PvE.EliteSpawnModifier.CreateStandard()
        };

        BeltaZa.PeldaTor.Core.PvE.MobArchetype[] types = new[]
        {
            BeltaZa.PeldaTor.Core.PvE.MobArchetype.Lancer,
            BeltaZa.PeldaTor.Core.PvE.MobArchetype.Lancer,
            BeltaZa.PeldaTor.Core.PvE.MobArchetype.Lancer,
            BeltaZa.PeldaTor.Core.PvE.MobArchetype.StealthSentry
        };

        for (int i = 0; i < offsets.Length; i++)
        {
            var d = new TargetDroneViewNode { Name = $"TargetDrone_{i + 1:D2}" };
            parent.AddChild(d);
            d.Initialize(
                entityId: (uint)(100 + i + 1),
                homePos: offsets[i],
                archetype: types[i],
                eliteModifier: modifiers[i]);
            _drones.Add(d);
        }

        // Id 999 is set apart from the drone range; ResolveLockedTargetScreenPosition checks this
        // id before it searches the drones.
        _dummy = new TargetDummyDroneNode { Name = "TargetDummy_01" };
        parent.AddChild(_dummy);
        _dummy.Initialize(999, center + new Vector3(0f, 25f, -180f), 100000f, 300f, 150f);
    }

    /// <summary>
    /// Re-initializes the existing drone nodes in place and keeps each one's id, archetype and
    /// elite modifier, so only the home positions move. The dummy and loot are untouched. The loop
    /// bound also covers the case where there are fewer drones than offsets.
    /// </summary>
    public void RespawnDrones(Vector3 centerPosition)
    {
        Vector3[] offsets = GetSpawnOffsets(centerPosition);
        for (int i = 0; i < _drones.Count && i < offsets.Length; i++)
        {
            _drones[i].Initialize(
                entityId: _drones[i].EntityId,
                homePos: offsets[i],
                archetype: _drones[i].Archetype,
                eliteModifier: _drones[i].EliteModifier);
        }
    }

    /// <summary>
    /// The offsets climb and run out along -Z in roughly 350-unit steps (350, 700, 1050, 1400),
    /// staggering the drones in depth ahead of the centre.
    /// </summary>
    private static Vector3[] GetSpawnOffsets(Vector3 center) => new[]
    {
        center + new Vector3(0f, 45f, -350f),
        center + new Vector3(-95f, 60f, -700f),
        center + new Vector3(95f, 55f, -1050f),
        center + new Vector3(0f, 10f, -1400f)
    };

    public void StepCombat(
        float dt,
        Camera3D camera,
        OryxCradleFlightRigController rig,
        out TargetCandidate[] candidates,
        out Vector2 lockedScreenPos,
        out bool hasLockedOnScreen,
        out float lockedRangeMeters)
    {
        ArgumentNullException.ThrowIfNull(camera);
        ArgumentNullException.ThrowIfNull(rig);

        // The out values start at defaults, so the caller sees "no lock" whenever the projection
        // step finds nothing.
        lockedScreenPos = default;
        hasLockedOnScreen = false;
        lockedRangeMeters = 0f;

        Vector3 playerPos = new(rig.TickRunner.CurrentState.Position.X, rig.TickRunner.CurrentState.Position.Y, rig.TickRunner.CurrentState.Position.Z);
        Vector3 playerVel = new(rig.TickRunner.CurrentState.LinearVelocity.X, rig.TickRunner.CurrentState.LinearVelocity.Y, rig.TickRunner.CurrentState.LinearVelocity.Z);

        // The drones are stepped before lock projection and collision tests, so both use this
        // frame's positions.
        for (int i = 0; i < _drones.Count; i++)
        {
            _drones[i].StepSimulation(dt, playerPos, playerVel);
            _candidateBuffer[i] = _drones[i].Candidate;
        }

        if (_dummy != null)
        {
            _dummy.StepSimulation(dt);
            _candidateBuffer[_drones.Count] = _dummy.Candidate;
        }

        // This is the shared buffer, not a copy.
        candidates = _candidateBuffer;

        // Project lock target to screen space
        ResolveLockedTargetScreenPosition(camera, rig, out lockedScreenPos, out hasLockedOnScreen, out lockedRangeMeters);

        // Resolve weapon ballistic projectile impacts against target dummies and drones
        CombatCollisionResolver.ResolveProjectileCollisions(rig, _dummy, _drones, _parent, ref _prng, playerPos, HandleDroneDefeated);

        // Resolve guided missile impacts against target dummies and drones
        CombatCollisionResolver.ResolveMissileCollisions(rig, _dummy, _drones, _parent, ref _prng, playerPos, HandleDroneDefeated);

        // Sweep floating cargo containers within the cradle's active tractor beam
        StepLootTractorBeam(rig, dt);

        // Update quest timers and check objectives
        QuestCoordinator.StepTick(dt);
        QuestCoordinator.RecordPositionUpdate(rig.TickRunner.CurrentState.Position);

        // Update tactical audible indicators and visual tracers
        _audioPlayer?.UpdateLockState(rig.RadarState.CurrentState);
        _tracerRenderer?.RenderTracers(rig.ProjectilePool.Projectiles, rig.MissileStepper.Missiles);
    }

    /// <summary>
    /// Returns early with no loot so the resolver is never called on an empty span.
    /// </summary>
    private void StepLootTractorBeam(OryxCradleFlightRigController rig, float dt)
    {
        if (_lootNodes.Count == 0) return;

        int count = Math.Min(_lootNodes.Count, _containerBuffer.Length);
        for (int i = 0; i < count; i++)
        {
            _containerBuffer[i] = _lootNodes[i].Container;
        }

        // The span covers only the filled prefix, and the resolver updates entries through it.
        // SyncState and IsCollected then read those updated entries.
        Span<FloatingCargoContainer> cargoSpan = _containerBuffer.AsSpan(0, count);
        TractorBeamResolver.StepTractorBeam(
            cargoSpan,
            rig.TickRunner.CurrentState.Position,
            playerEntityId: 1u,
            config: in _tractorConfig,
            targetInventory: rig.RpgCoordinator.Inventory,
            dt: dt);

        // Iterating backwards keeps RemoveAt from shifting entries that have not yet been visited.
        for (int i = count - 1; i >= 0; i--)
        {
            _lootNodes[i].SyncState(in cargoSpan[i], dt);
            if (cargoSpan[i].IsCollected)
            {
                _lootNodes.RemoveAt(i);
            }
        }
    }

    private void ResolveLockedTargetScreenPosition(
        Camera3D camera,
        OryxCradleFlightRigController rig,
        out Vector2 screenPos,
        out bool hasLock,
        out float range)
    {
        screenPos = default;
        hasLock = false;
        range = 0f;

        // An id of 0 means no radar lock, and the method leaves the default outputs in place.
        uint lockedId = rig.RadarState.LockedTargetEntityId;
        if (lockedId == 0) return;

        // Look up active target node
        Vector3 worldPos = Vector3.Zero;
        bool found = false;

        // A hidden target counts as not found, so the lock marker disappears even if the radar
        // still holds its id.
        if (_dummy != null && lockedId == _dummy.EntityId && _dummy.Visible)
        {
            worldPos = _dummy.GlobalPosition;
            found = true;
        }
        else
        {
            var drone = FindDrone(lockedId);
            if (drone != null && drone.Visible)
            {
                worldPos = drone.GlobalPosition;
                found = true;
            }
        }

        // UnprojectPosition also returns coordinates for points behind the camera, so those points
        // are rejected first to avoid a mirrored marker.
        if (found && !camera.IsPositionBehind(worldPos))
        {
            Godot.Vector2 sp = camera.UnprojectPosition(worldPos);
            screenPos = new Vector2(sp.X, sp.Y);
            hasLock = true;
            // The range is measured from the camera, not from the rig, so a chase camera adds its
            // own offset.
            range = camera.GlobalPosition.DistanceTo(worldPos);
        }
    }

    /// <summary>
    /// Both collision resolvers call this for each drone they report as defeated, with the drop
    /// they produced. The kill is recorded for quests even when no parent exists to hold loot.
    /// </summary>
    private void HandleDroneDefeated(TargetDroneViewNode drone, in FloatingCargoContainer drop)
    {
        QuestCoordinator.RecordMobKill(drone.Archetype, drone.EliteModifier.Kind);

        // Spawn loot container
        if (_parent != null)
        {
            var node = new FloatingCargoContainerViewNode { Name = $"LootBox_{drop.ContainerId}" };
            _parent.AddChild(node);
            node.Initialize(in drop);
            _lootNodes.Add(node);

            // Decorate loot container with Seasonal Event bonuses if an event is running
            TrySpawnSeasonalHolidayLoot(drone, in drop);
        }
    }

    /// <summary>
    /// Uses wall-clock UTC seconds, not simulation time, to decide whether an event is running and
    /// to stamp the farm state.
    /// </summary>
    private void TrySpawnSeasonalHolidayLoot(TargetDroneViewNode drone, in FloatingCargoContainer drop)
    {
        long nowUnixSeconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        if (EventEngine.TryGetActiveEvent(nowUnixSeconds, out SeasonalEventDefinition activeEvent))
        {
            System.Numerics.Vector3 pos = new(drone.GlobalPosition.X, drone.GlobalPosition.Y, drone.GlobalPosition.Z);
            EliteSpawnModifier modifier = drone.EliteModifier;
            bool seasonalDrop = SeasonalLootModifierDecorator.TryCreateSeasonalDrop(
                containerId: drop.ContainerId + 5000u,
                dropPosition: pos,
                activeEvent: in activeEvent,
                farmState: ref _farmState,
                currentUtcSeconds: nowUnixSeconds,
                recipientEntityId: drop.ClaimedByEntityId,
                archetype: drone.Archetype,
                eliteModifier: in modifier,
                prng: ref _prng,
                seasonalDrop: out FloatingCargoContainer result);

            if (seasonalDrop)
            {
                var holidayNode = new FloatingCargoContainerViewNode { Name = $"HolidayLootBox_{result.ContainerId}" };
                _parent?.AddChild(holidayNode);
                holidayNode.Initialize(in result);
                _lootNodes.Add(holidayNode);
            }
        }
    }

    /// <summary>
    /// Linear scan over the drone list; it returns null when no drone has the id, including the
    /// dummy's id.
    /// </summary>
    private TargetDroneViewNode? FindDrone(uint entityId)
    {
        for (int i = 0; i < _drones.Count; i++)
        {
            if (_drones[i].EntityId == entityId) return _drones[i];
        }
        return null;
    }

    /// <summary>
    /// QueueFree defers each node's deletion to the end of the frame. The lists are cleared so that
    /// no later step touches nodes that are about to be freed.
    /// </summary>
    public void Dispose()
    {
        _audioPlayer?.QueueFree();
        _tracerRenderer?.QueueFree();
        _dummy?.QueueFree();
        for (int i = 0; i < _drones.Count; i++) _drones[i]?.QueueFree();
        for (int i = 0; i < _lootNodes.Count; i++) _lootNodes[i]?.QueueFree();
        _drones.Clear();
        _lootNodes.Clear();
    }
}

/// <summary>
/// Renders weapon projectile tracers and missile trails as unshaded lines.
/// </summary>
public partial class CombatTracerRendererNode : Node3D
{
    /// <summary>
    /// These are assigned only in _Ready, so RenderTracers depends on the node having entered the
    /// scene tree first.
    /// </summary>
    private ImmediateMesh _tracerMesh = null!;
    private ImmediateMesh _missileMesh = null!;
    private StandardMaterial3D _tracerMaterial = null!;
    private StandardMaterial3D _missileTrailMaterial = null!;

    public override void _Ready()
    {
        // Unshaded cyan for gun tracers, so lighting does not dim them.
        _tracerMaterial = new StandardMaterial3D
        {
            ShadingMode = BaseMaterial3D.ShadingModeEnum.Unshaded,
            AlbedoColor = new Color(0f, 0.94f, 1f, 1f)
        };

        // Unshaded orange keeps missile trails distinct from gun tracers.
        _missileTrailMaterial = new StandardMaterial3D
        {
            ShadingMode = BaseMaterial3D.ShadingModeEnum.Unshaded,
            AlbedoColor = new Color(1f, 0.55f, 0.1f, 1f)
        };

        _tracerMesh = new ImmediateMesh();
        // Each mesh gets its own instance so the two materials can be applied separately through
        // MaterialOverride.
        var tracerInstance = new MeshInstance3D { Mesh = _tracerMesh };
        tracerInstance.MaterialOverride = _tracerMaterial;
        AddChild(tracerInstance);

        _missileMesh = new ImmediateMesh();
        var missileInstance = new MeshInstance3D { Mesh = _missileMesh };
        missileInstance.MaterialOverride = _missileTrailMaterial;
        AddChild(missileInstance);
    }

    /// <summary>
    /// Rebuilds projectile tracers and missile trails for the current frame.
    /// </summary>
    public void RenderTracers(ReadOnlySpan<BallisticProjectile> projectiles, ReadOnlySpan<GuidedMissile> missiles)
    {
        RenderProjectiles(projectiles);
        RenderMissiles(missiles);
    }

    /// <summary>
    /// A tracer runs back from the projectile along its velocity over the distance it covers in
    /// this time; 0.02 s at 850 m/s is 17 units.
    /// </summary>
    private const float TracerLengthSeconds = 0.02f;

    /// <summary>
    /// Missile trails use a longer span than tracers; 0.04 s at 320 m/s is about 13 units.
    /// </summary>
    private const float MissileTrailLengthSeconds = 0.04f;

    private void RenderProjectiles(ReadOnlySpan<BallisticProjectile> projectiles)
    {
        // Clearing first means only this frame's projectiles are drawn, with no leftover lines
        // from earlier frames.
        _tracerMesh.ClearSurfaces();
        // Godot rejects an empty surface, so one is opened only once an active projectile is
        // found.
        bool hasSurface = false;
        for (int i = 0; i < projectiles.Length; i++)
        {
            BallisticProjectile p = projectiles[i];
            if (!p.IsActive) continue;

            if (!hasSurface)
            {
                _tracerMesh.SurfaceBegin(Mesh.PrimitiveType.Lines);
                hasSurface = true;
            }

            Vector3 head = new(p.Position.X, p.Position.Y, p.Position.Z);
            Vector3 velocity = new(p.Velocity.X, p.Velocity.Y, p.Velocity.Z);
            // With the Lines primitive each vertex pair is one segment, running from the head back
            // along the velocity.
            _tracerMesh.SurfaceAddVertex(head);
            _tracerMesh.SurfaceAddVertex(head - velocity * TracerLengthSeconds);
        }

        if (hasSurface) _tracerMesh.SurfaceEnd();
    }

    private void RenderMissiles(ReadOnlySpan<GuidedMissile> missiles)
    {
        // Missiles follow the same clear-then-lazily-open pattern as projectiles, for the same
        // empty-surface reason.
        _missileMesh.ClearSurfaces();
        bool hasSurface = false;
        for (int i = 0; i < missiles.Length; i++)
        {
            GuidedMissile m = missiles[i];
            if (!m.IsActive) continue;

            if (!hasSurface)
            {
                _missileMesh.SurfaceBegin(Mesh.PrimitiveType.Lines);
                hasSurface = true;
            }

            Vector3 head = new(m.Position.X, m.Position.Y, m.Position.Z);
            Vector3 velocity = new(m.Velocity.X, m.Velocity.Y, m.Velocity.Z);
            _missileMesh.SurfaceAddVertex(head);
            _missileMesh.SurfaceAddVertex(head - velocity * MissileTrailLengthSeconds);
        }

        // The surface is closed only if it was opened, so a frame with no active missiles leaves
        // the mesh empty.
        if (hasSurface) _missileMesh.SurfaceEnd();
    }
}
