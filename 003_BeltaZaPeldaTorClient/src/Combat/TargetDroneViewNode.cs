/*
 * Runs one hostile drone in the scene. It builds the hull, shield and crown meshes, then steps
 * vitals, threat decay and behavior AI on each fixed tick. It moves the drone toward its aim or
 * along a patrol orbit, and on lethal damage it hides the drone, drops loot and times a respawn.
 * Initialize sets identity, home, orbit and vitals before StepSimulation is useful. Initialize,
 * each live tick, damage, respawn and pooling rebuild the Candidate snapshot, so it follows
 * position, vitals and visibility.
 */
using Godot;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.PvE;
using BeltaZa.PeldaTor.Core.PvE.Loot;
using BeltaZa.PeldaTor.Core.Radar;
using Godot.Collections;

namespace BeltaZa.PeldaTor.Client.Combat;

/// <summary>
/// Target drone view node with shield geometry, hull meshes, orbital patrol flight,
/// threat-based AI aggression, elite modifiers, and loot dropping.
/// </summary>
public partial class TargetDroneViewNode : Node3D
{
    /// <summary>
    /// These are created in _Ready and stay null until then, which is why UpdateMaterials checks
    /// _hullMat before touching any of them.
    /// </summary>
    private MeshInstance3D? _hullMesh;
    private MeshInstance3D? _shieldMesh;
    private MeshInstance3D? _crownMesh;
    private StandardMaterial3D? _shieldMat;
    private StandardMaterial3D? _hullMat;
    private StandardMaterial3D? _crownMat;

    /// <summary>
    /// Seconds left of the white hit flash set by ApplyDamageResult; when it runs out,
    /// StepSimulation restores the elite or default hull colors.
    /// </summary>
    private float _hitFlashTimer;
    /// <summary>
    /// Every drone starts from the same seed, and the state is passed by ref to MobLootDropper so
    /// successive drops advance it instead of restarting.
    /// </summary>
    private Xoroshiro128StarStar _prng = Xoroshiro128StarStar.Create(1337UL);
    /// <summary>
    /// Counted down only while Vitals reports the drone dead; set to 8 seconds on destruction.
    /// </summary>
    private float _respawnTimer;

    public uint EntityId { get; private set; }
    public MobArchetype Archetype { get; private set; } = MobArchetype.SwarmDrone;
    public Vector3 HomePosition { get; private set; }
    public float OrbitRadius { get; private set; }
    public float OrbitSpeed { get; private set; }
    
    /// <summary>
    /// Elite modifier applied to this drone at spawn.
    /// </summary>
    public EliteSpawnModifier EliteModifier { get; private set; } = EliteSpawnModifier.CreateStandard();

    /// <summary>
    /// Behavior simulation state container.
    /// </summary>
    public MobAiState AiState { get; private set; } = MobAiState.CreateDefault(MobAiBehaviorKind.PatrolOrbit);

    /// <summary>
    /// Aggro table store mapping attackers to active threat values.
    /// </summary>
    public ThreatAggroTable ThreatTable { get; } = new ThreatAggroTable();

    /// <summary>
    /// Replaced as a whole value by Initialize, Respawn, StepTick and ApplyDamageResult.
    /// </summary>
    public FrameVitalsState Vitals { get; private set; }
    public TargetCandidate Candidate { get; private set; }

    /// <summary>
    /// Level shown beside the archetype on target name plates.
    /// </summary>
    public int Level { get; set; } = 1;

    /// <summary>
    /// Initializes the target drone with its baseline configurations.
    /// </summary>
    public void Initialize(uint entityId, Vector3 homePos, MobArchetype archetype = MobArchetype.SwarmDrone, EliteSpawnModifier? eliteModifier = null, float orbitRadius = 60f, float orbitSpeed = 0.45f)
    {
        EntityId = entityId;
        Archetype = archetype;
        // A null modifier falls back to the standard one, so EliteModifier is always set.
        EliteModifier = eliteModifier ?? EliteSpawnModifier.CreateStandard();
        HomePosition = homePos;
        OrbitRadius = orbitRadius;
        OrbitSpeed = orbitSpeed;

        // A property can't be passed by ref, so the modifier is copied into a local first.
        EliteSpawnModifier modifier = EliteModifier;
        Vitals = MobVitalsFactory.CreateVitals(archetype, ref modifier);
        Position = homePos;
        // A drone parked by DeactivateForPool or still hidden after a kill is shown again.
        Visible = true;
        AiState = MobAiState.CreateDefault(MobAiBehaviorKind.PatrolOrbit);
        // Clearing threat keeps a reused drone from chasing attackers remembered from its previous
        // use.
        ThreatTable.Clear();
        // Before _Ready this returns early because the materials don't exist yet; _Ready calls it
        // again once they do.
        UpdateMaterials();
        UpdateCandidateSnapshot();
    }

    public override void _Ready()
    {
        _hullMat = new StandardMaterial3D { Metallic = 0.8f, Roughness = 0.35f };
        _shieldMat = new StandardMaterial3D
        {
            AlbedoColor = new Color(0.0f, 0.94f, 1.0f, 0.22f),
            EmissionEnabled = true,
            Emission = new Color(0.0f, 0.94f, 1.0f, 1.0f),
            EmissionEnergyMultiplier = 1.4f,
            Transparency = BaseMaterial3D.TransparencyEnum.Alpha
        };

        // Crown material marking crowned elite drones
        _crownMat = new StandardMaterial3D
        {
            AlbedoColor = new Color(1.0f, 0.85f, 0.2f, 1.0f),
            EmissionEnabled = true,
            Emission = new Color(1.0f, 0.85f, 0.2f, 1.0f),
            EmissionEnergyMultiplier = 2.5f
        };

        _hullMesh = new MeshInstance3D
        {
            Mesh = new BoxMesh { Size = new Vector3(3.2f, 1.2f, 4.0f) },
            MaterialOverride = _hullMat
        };
        AddChild(_hullMesh);

        // The 3.6-radius shield sphere encloses the 3.2 by 1.2 by 4.0 hull box.
        _shieldMesh = new MeshInstance3D
        {
            Mesh = new SphereMesh { Radius = 3.6f, Height = 7.2f },
            MaterialOverride = _shieldMat
        };
        AddChild(_shieldMesh);

        _crownMesh = new MeshInstance3D
        {
            Mesh = new CylinderMesh { TopRadius = 1.5f, BottomRadius = 0.8f, Height = 0.6f },
            Position = new Vector3(0, 2.4f, 0),
            MaterialOverride = _crownMat,
            Visible = false // Starts hidden; shown only for crowned elites
        };
        AddChild(_crownMesh);

        UpdateMaterials();
    }

    private void UpdateMaterials()
    {
        if (_hullMat == null) return;

        // ShinyGold is the only kind that shows the crown; the other branches hide it so a reused
        // drone doesn't keep one.
        if (EliteModifier.Kind == EliteModifierKind.ShinyGold)
        {
            _hullMat.AlbedoColor = new Color(1.0f, 0.85f, 0.25f, 1.0f);
            _hullMat.EmissionEnabled = true;
            _hullMat.Emission = new Color(0.9f, 0.7f, 0.1f, 1.0f);
            _hullMat.EmissionEnergyMultiplier = 1.5f;
            if (_crownMesh != null) _crownMesh.Visible = true;
        }
        else if (EliteModifier.Kind == EliteModifierKind.SpectralViolet)
        {
            _hullMat.AlbedoColor = new Color(0.65f, 0.2f, 0.9f, 1.0f);
            _hullMat.EmissionEnabled = true;
            _hullMat.Emission = new Color(0.6f, 0.1f, 0.85f, 1.0f);
            _hullMat.EmissionEnergyMultiplier = 1.2f;
            if (_crownMesh != null) _crownMesh.Visible = false;
        }
        else
        {
            _hullMat.AlbedoColor = new Color(0.85f, 0.42f, 0.08f, 1.0f);
            // Emission is switched off here so glow left from an earlier elite kind doesn't remain
            // on the shared hull material.
            _hullMat.EmissionEnabled = false;
            if (_crownMesh != null) _crownMesh.Visible = false;
        }
    }

    /// <summary>
    /// Steps the mob simulation on the fixed-step tick.
    /// </summary>
    public void StepSimulation(float fixedDeltaTimeSeconds, Vector3 playerPosition, Vector3 playerVelocity)
    {
        // A dead drone only counts down to respawn; vitals, threat and movement aren't stepped.
        if (!Vitals.IsAlive)
        {
            _respawnTimer -= fixedDeltaTimeSeconds;
            if (_respawnTimer <= 0f)
            {
                Respawn();
            }
            return;
        }

        Vitals = Vitals.StepTick(fixedDeltaTimeSeconds);
        ThreatTable.StepDecay(fixedDeltaTimeSeconds, 8.0f);

        // The core AI works in System.Numerics vectors, so the Godot vectors are copied component
        // by component.
        System.Numerics.Vector3 pPos = new(playerPosition.X, playerPosition.Y, playerPosition.Z);
        System.Numerics.Vector3 pVel = new(playerVelocity.X, playerVelocity.Y, playerVelocity.Z);
        System.Numerics.Vector3 mobPos = new(Position.X, Position.Y, Position.Z);
        System.Numerics.Vector3 mobHome = new(HomePosition.X, HomePosition.Y, HomePosition.Z);

        // 1. Resolve highest threat target from the aggro table
        uint threatTarget = ThreatTable.ResolveHighestThreatTarget();
        // A target id of 0 is taken to mean no one holds threat.
        bool hasThreat = threatTarget != 0;

        // 2. Step behavior AI
        MobAiState aiState = AiState;
        // The stepper gets a local copy by ref, and its returned state replaces AiState.
        AiState = MobAiStepper.StepTick(
            Archetype,
            ref aiState,
            mobPos,
            mobHome,
            OrbitRadius,
            OrbitSpeed,
            threatTarget,
            hasThreat,
            pPos,
            pVel,
            fixedDeltaTimeSeconds);

        // 3. Apply movement and aim vector if aggressive/aiming
        if (hasThreat && Archetype == MobArchetype.SwarmDrone)
        {
            // Only a SwarmDrone with a threat target follows DesiredVelocity; other archetypes
            // keep orbiting even when threatened. A velocity of (10, 0, 0) over a 0.02 s step
            // moves the drone 0.2 units.
            Position += new Vector3(AiState.DesiredVelocity.X, AiState.DesiredVelocity.Y, AiState.DesiredVelocity.Z) * fixedDeltaTimeSeconds;
            // Near-zero aim vectors are skipped so LookAt isn't given a degenerate direction.
            if (AiState.AimDirection.LengthSquared() > 0.001f)
            {
                LookAt(Position + new Vector3(AiState.AimDirection.X, AiState.AimDirection.Y, AiState.AimDirection.Z), Vector3.Up);
            }
        }
        else
        {
            // Patrol orbit around home position
            float ang = AiState.OrbitAngle;
            // At angle 0 the drone sits at home.Z plus the radius, at home height. At angle π/4
            // the bob term sin(π/2)·6 lifts it 6 units, because the bob runs at twice the orbit
            // frequency.
            float x = HomePosition.X + Mathf.Sin(ang) * OrbitRadius;
            float z = HomePosition.Z + Mathf.Cos(ang) * OrbitRadius;
            float y = HomePosition.Y + Mathf.Sin(ang * 2f) * 6f;

            Position = new Vector3(x, y, z);
            // Yaw is the orbit angle plus a quarter turn; pitch and roll are reset each patrol
            // tick.
            Rotation = new Vector3(0, ang + Mathf.Pi / 2f, 0);
        }

        // The snapshot is taken before the hit flash check, since only colors change after this
        // point.
        UpdateCandidateSnapshot();

        // Hit flash decay
        if (_hitFlashTimer > 0f)
        {
            _hitFlashTimer -= fixedDeltaTimeSeconds;
            // Colors are restored once, on the tick the timer crosses zero.
            if (_hitFlashTimer <= 0f)
            {
                UpdateMaterials();
            }
        }
    }

    /// <summary>
    /// Resolves incoming damage against this mob and records threat in its aggro table.
    /// </summary>
    /// <returns>Any floating cargo container dropped on destruction, or null.</returns>
    public FloatingCargoContainer? ApplyDamageResult(in DamageResolutionResult result, uint attackerId, Vector3 attackerPos)
    {
        // Damage is resolved elsewhere; this method adopts the resulting vitals as given.
        Vitals = result.UpdatedVitals;
        
        float distance = GlobalPosition.DistanceTo(attackerPos);
        // Distance to the attacker is recorded with the damage dealt, measured from this drone's
        // global position.
        ThreatTable.RecordDamage(attackerId, result.TotalDamageDealt, distance);

        if (_hullMat != null)
        {
            _hullMat.AlbedoColor = Colors.White;
            // This white flash lasts 0.08 seconds before StepSimulation restores the material
            // colors.
            _hitFlashTimer = 0.08f;
        }

        if (result.IsDestroyed)
        {
            // Hiding the drone also makes it inactive in the snapshot. StepSimulation's dead
            // branch counts the 8 seconds down; at a 0.02 s step that takes 400 ticks.
            Visible = false;
            _respawnTimer = 8.0f;

            // Generate loot drop
            System.Numerics.Vector3 pos = new(GlobalPosition.X, GlobalPosition.Y, GlobalPosition.Z);
            EliteSpawnModifier modifier = EliteModifier;
            // EntityId * 1000 is unchecked uint arithmetic by default, so it wraps for ids above
            // 4,294,967.
            var drop = MobLootDropper.CreateDrop(
                EntityId * 1000,
                pos,
                Archetype,
                ref modifier,
                attackerId,
                ref _prng);

            UpdateCandidateSnapshot();
            return drop;
        }

        UpdateCandidateSnapshot();
        return null;
    }

    private void Respawn()
    {
        // Unlike Initialize and DeactivateForPool, respawning keeps the threat table and the elite
        // modifier from the previous life.
        EliteSpawnModifier modifier = EliteModifier;
        Vitals = MobVitalsFactory.CreateVitals(Archetype, ref modifier);
        Visible = true;
        Position = HomePosition;
        AiState = MobAiState.CreateDefault(MobAiBehaviorKind.PatrolOrbit);
        UpdateMaterials();
        UpdateCandidateSnapshot();
    }

    /// <summary>
    /// Parks the drone in a pool: hidden, out of radar, with no pending respawn, threat or hit
    /// flash. Initialize brings it back.
    /// </summary>
    public void DeactivateForPool()
    {
        Visible = false;
        // Zeroing both timers leaves nothing pending, whether a respawn countdown or a flash
        // restore.
        _respawnTimer = 0f;
        _hitFlashTimer = 0f;
        ThreatTable.Clear();
        AiState = MobAiState.CreateDefault(MobAiBehaviorKind.PatrolOrbit);
        UpdateMaterials();
        UpdateCandidateSnapshot();
    }

    /// <summary>
    /// IsActive needs both life and visibility, so destroyed or pooled drones drop out of
    /// targeting. Velocity comes from the AI's desired velocity even while the drone moves along
    /// its patrol orbit.
    /// </summary>
    private void UpdateCandidateSnapshot()
    {
        // Drones share the dummy's hostile faction id 2; the stationary flak turret reports as
        // grounded, like the stationary dummy.
        Candidate = new TargetCandidate(
            EntityId: EntityId,
            Position: new System.Numerics.Vector3(GlobalPosition.X, GlobalPosition.Y, GlobalPosition.Z),
            Velocity: new System.Numerics.Vector3(AiState.DesiredVelocity.X, AiState.DesiredVelocity.Y, AiState.DesiredVelocity.Z),
            FactionId: 2,
            IsActive: Vitals.IsAlive && Visible,
            IsGrounded: Archetype == MobArchetype.GroundFlakTurret,
            HasActiveFlares: false,
            IsInInvulnerabilityFrames: false);
    }
}
