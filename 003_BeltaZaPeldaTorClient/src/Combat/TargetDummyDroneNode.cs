/*
 * Provides a stationary practice target in the 3D scene, a yellow emissive disc that carries
 * combat vitals and republishes a TargetCandidate snapshot for radar and combat code. Initialize
 * sets the ratings, builds vitals and the mesh, then takes the first snapshot. StepSimulation is
 * meant to run each frame to end the hit flash and top vitals back up. ApplyDamageResult adopts
 * the vitals computed by damage resolution and starts the red flash.
 */
using Godot;
using BeltaZa.Framework.Math;
using BeltaZa.PeldaTor.Core.Combat;
using BeltaZa.PeldaTor.Core.Radar;

namespace BeltaZa.PeldaTor.Client.Combat;

public partial class TargetDummyDroneNode : Node3D
{
    public uint EntityId { get; private set; } = 999u;
    public float MaxHealthPool { get; set; } = 100000f;
    public float DefenseRating { get; set; } = 300f;
    public float EvasionRating { get; set; } = 150f;
    public FrameVitalsState Vitals { get; private set; }
    public TargetCandidate Candidate { get; private set; }

    private MeshInstance3D? _targetMesh;
    private StandardMaterial3D? _targetMat;
    private float _hitFlashTimer;
    private const float HitFlashDurationSeconds = 0.12f;

    private readonly Color _baseColor = new Color(1f, 0.75f, 0.1f, 1f); // Yellow/gold
    private readonly Color _hitColor = new Color(1f, 0.2f, 0.2f, 1f); // Flashes red when struck

    public override void _Ready()
    {
        // Fixed literals are passed here, so any MaxHealthPool, DefenseRating or EvasionRating set
        // before the node enters the tree is replaced by 100000, 300 and 150.
        Initialize(EntityId, GlobalPosition, 100000f, 300f, 150f);
    }

    public void Initialize(uint entityId, Vector3 spawnPosition, float maxHealth = 100000f, float defense = 300f, float evasion = 150f)
    {
        EntityId = entityId;
        MaxHealthPool = maxHealth;
        DefenseRating = defense;
        EvasionRating = evasion;
        GlobalPosition = spawnPosition;

        // Reset vitals
        Vitals = FrameVitalsState.CreateDefault(
            MaxHealthPool * 0.7f,
            MaxHealthPool * 0.3f,
            DefenseRating,
            EvasionRating,
            500f,
            180u
        );

        // The pool is split 70/30 across the first two vitals arguments; 100000 gives 70000 and
        // 30000.
        BuildVisualGeometry();
        UpdateCandidateSnapshot();
    }

    private void BuildVisualGeometry()
    {
        // Repeated Initialize calls reuse the existing mesh and material instead of adding a
        // second child.
        if (_targetMesh != null) return;

        var m = new CylinderMesh
        {
            TopRadius = 2.4f,
            BottomRadius = 2.4f,
            Height = 1.0f,
            RadialSegments = 16
        };

        _targetMat = new StandardMaterial3D { AlbedoColor = _baseColor, EmissionEnabled = true, Emission = _baseColor * 0.4f, Roughness = 0.35f };

        _targetMesh = new MeshInstance3D { Mesh = m, MaterialOverride = _targetMat };
        // Turning 90 degrees about X lays the cylinder's height along Z, so a flat face points
        // along Z.
        _targetMesh.RotationDegrees = new Vector3(90, 0, 0);
        AddChild(_targetMesh);
    }

    public void StepSimulation(float dt)
    {
        if (_hitFlashTimer > 0f)
        {
            _hitFlashTimer -= dt;
            // A step whose dt is larger than the time left still ends the flash, because the check
            // is for zero or below.
            if (_hitFlashTimer <= 0f && _targetMat != null)
            {
                _targetMat.AlbedoColor = _baseColor;
                _targetMat.Emission = _baseColor * 0.4f;
            }
        }

        // Reset vitals when shields run low to keep the dummy alive for tests
        if (Vitals.ShieldRatio < 0.2f)
        {
            Vitals = FrameVitalsState.CreateDefault(
                MaxHealthPool * 0.7f,
                MaxHealthPool * 0.3f,
                DefenseRating,
                EvasionRating,
                500f,
                180u
            );
        }

        UpdateCandidateSnapshot();
    }

    public void ApplyDamageResult(in DamageResolutionResult res)
    {
        Vitals = res.UpdatedVitals;
        // Each hit restarts the full 0.12 s, so rapid hits keep the disc red until 0.12 s after
        // the last one.
        _hitFlashTimer = HitFlashDurationSeconds;
        if (_targetMat != null)
        {
            _targetMat.AlbedoColor = _hitColor;
            _targetMat.Emission = _hitColor;
        }
        UpdateCandidateSnapshot();
    }

    private void UpdateCandidateSnapshot()
    {
        // The fifth argument is true only while the vitals report alive and the node is visible.
        Candidate = new TargetCandidate(
            EntityId,
            new System.Numerics.Vector3(GlobalPosition.X, GlobalPosition.Y, GlobalPosition.Z),
            System.Numerics.Vector3.Zero,
            2,
            Vitals.IsAlive && Visible,
            true,
            false,
            false
        );
    }
}
