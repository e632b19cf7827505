/*
 * Plays a one-shot death explosion at a world position. Initialize picks a duration and maximum
 * radius for the effect kind and builds two unshaded, emissive, alpha-blended materials. It
 * attaches two child meshes: a unit sphere for the fireball and a thin torus for the shockwave.
 * Each frame, _Process turns elapsed time into a 0–1 progress value, grows both meshes along an
 * ease-out sine curve and fades them linearly. When progress reaches 1 the node queues itself for
 * freeing. If Initialize is never called, the null meshes are skipped and the node simply frees
 * itself after the 1 s default.
 */
using Godot;
using BeltaZa.PeldaTor.Core.Combat.Death;

namespace BeltaZa.PeldaTor.Client.Combat;

/// <summary>
/// Short-lived visual Node3D that renders a death explosion effect.
/// Auto-frees when complete.
/// </summary>
public partial class DeathExplosionEffectNode : Node3D
{
    private MeshInstance3D? _fireballMesh;
    private MeshInstance3D? _shockwaveMesh;
    private StandardMaterial3D? _fireballMat;
    private StandardMaterial3D? _shockwaveMat;
    /// <summary>
    /// The 1 s duration and 8 radius only matter if Initialize is skipped, because every path
    /// through its switch overwrites both.
    /// </summary>
    private float _durationSeconds = 1f;
    private float _elapsedSeconds;
    private float _maxRadius = 8f;
    private DeathEffectKind _effectKind;

    /// <summary>Configure and start the effect. Called immediately after instantiation.</summary>
    public void Initialize(DeathEffectKind effectKind, Vector3 worldPosition)
    {
        _effectKind = effectKind;
        GlobalPosition = worldPosition;
        // Resetting elapsed time means calling Initialize again restarts the animation from the
        // beginning.
        _elapsedSeconds = 0f;

        // Set parameters per effect kind
        switch (effectKind)
        {
            case DeathEffectKind.GoldenNovaExplosion:
                _durationSeconds = 1.3f;
                _maxRadius = 14f;
                break;
            case DeathEffectKind.SpectralVioletImplosion:
                _durationSeconds = 1.1f;
                _maxRadius = 11f;
                break;
            case DeathEffectKind.CapitalMultiStageDetonation:
                _durationSeconds = 2.0f;
                _maxRadius = 24f;
                break;
            case DeathEffectKind.GroundTurretCraterCollapse:
                _durationSeconds = 1.2f;
                _maxRadius = 6.5f;
                break;
            case DeathEffectKind.PlayerFrameCriticalEjection:
                _durationSeconds = 1.6f;
                _maxRadius = 12.0f;
                break;
            // The default branch catches any kind not listed, so duration and radius are always
            // assigned.
            default: // AIScavenger or unknown
                _durationSeconds = 0.9f;
                _maxRadius = 8f;
                break;
        }

        // Configure materials
        Color fireballColor;
        Color shockwaveColor;

        // The second switch uses the same kind. Each fireball colour also becomes its Emission, so
        // the glow matches the body colour.
        switch (effectKind)
        {
            case DeathEffectKind.GoldenNovaExplosion:
                fireballColor    = new Color(1.0f, 0.85f, 0.2f, 1.0f); // brighter, blindingly hot amber-gold
                shockwaveColor   = new Color(1.0f, 0.95f, 0.5f, 0.85f); // bright gold
                break;
            case DeathEffectKind.SpectralVioletImplosion:
                fireballColor    = new Color(0.7f, 0.2f, 0.95f, 1.0f); // electric purple
                shockwaveColor   = new Color(0.4f, 0.05f, 0.8f, 0.85f); // deep purple shockwave
                break;
            case DeathEffectKind.CapitalMultiStageDetonation:
                fireballColor    = new Color(1.0f, 0.55f, 0.1f, 1.0f);
                shockwaveColor   = new Color(1.0f, 0.3f, 0.05f, 0.9f);
                break;
            case DeathEffectKind.GroundTurretCraterCollapse:
                fireballColor    = new Color(0.85f, 0.35f, 0.08f, 1.0f);
                shockwaveColor   = new Color(0.3f, 0.3f, 0.3f, 0.8f);
                break;
            case DeathEffectKind.PlayerFrameCriticalEjection:
                fireballColor    = new Color(0.0f, 0.941f, 1.0f, 1.0f); // player scavenger core color (0x00F0FF)
                shockwaveColor   = new Color(1.0f, 0.72f, 0.18f, 0.9f); // gold / amber shockwave for player
                break;
            default: // AIScavenger
                fireballColor    = new Color(1.0f, 0.5f, 0.08f, 1.0f);
                shockwaveColor   = new Color(0.0f, 0.941f, 1.0f, 0.75f);
                break;
        }

        // Alpha transparency lets the per-frame alpha writes in _Process show up. Unshaded keeps
        // scene lighting from darkening the effect.
        _fireballMat = new StandardMaterial3D
        {
            AlbedoColor            = fireballColor,
            EmissionEnabled        = true,
            Emission               = fireballColor,
            EmissionEnergyMultiplier = 3.5f,
            ShadingMode            = BaseMaterial3D.ShadingModeEnum.Unshaded,
            Transparency           = BaseMaterial3D.TransparencyEnum.Alpha
        };

        _shockwaveMat = new StandardMaterial3D
        {
            AlbedoColor            = shockwaveColor,
            EmissionEnabled        = true,
            Emission               = shockwaveColor,
            EmissionEnergyMultiplier = 2.5f,
            ShadingMode            = BaseMaterial3D.ShadingModeEnum.Unshaded,
            Transparency           = BaseMaterial3D.TransparencyEnum.Alpha
        };

        // Create fireball mesh (sphere)
        _fireballMesh = new MeshInstance3D
        {
            Mesh = new SphereMesh
            {
                Radius = 1f,   // base radius; scale drives actual size
                Height = 2f
            },
            MaterialOverride = _fireballMat
        };
        // As a child, the mesh follows this node's position and is freed with it.
        AddChild(_fireballMesh);

        // Create shockwave mesh (torus)
        _shockwaveMesh = new MeshInstance3D
        {
            Mesh = new TorusMesh
            {
                InnerRadius = 0.8f,
                OuterRadius = 1.0f
            },
            MaterialOverride = _shockwaveMat,
            // Rotate so the torus ring faces mostly upward, giving a ground-hugging shockwave feel
            Rotation = new Vector3(Mathf.Pi * 0.25f, 0f, Mathf.Pi * 0.15f)
        };
        // The Rotation set above tilts the ring. Scale is applied along the ring's own local axes.
        AddChild(_shockwaveMesh);
    }

    /// <summary>Advance the animation each frame.</summary>
    public override void _Process(double delta)
    {
        _elapsedSeconds += (float)delta;
        // Example: GoldenNovaExplosion (1.3 s) at 0.65 s elapsed gives t = 0.5. The clamp keeps t
        // at 1 once a long frame overshoots the duration.
        float t = Mathf.Clamp(_elapsedSeconds / _durationSeconds, 0f, 1f);

        // Freeing happens on the first frame at or past the duration, and that frame is not drawn.
        if (t >= 1f)
        {
            QueueFree();
            return;
        }

        // Fireball expands outward and fades out
        float fireballScale = Mathf.Lerp(0.5f, _maxRadius, Mathf.Sin(t * Mathf.Pi * 0.5f));
        // The scale above follows sin(t·π/2), so it grows fast early and then slows. At t = 0.5
        // with radius 14, the factor ≈ 0.707 gives scale ≈ 0.5 + 13.5·0.707 ≈ 10.05, while alpha
        // falls linearly to 0.5.
        float fireballAlpha = 1f - t;

        if (_fireballMesh != null && _fireballMat != null)
        {
            _fireballMesh.Scale = new Vector3(fireballScale, fireballScale, fireballScale);
            var c = _fireballMat.AlbedoColor;
            // Each frame replaces the colour's alpha, peaking at 0.9, so the 1.0 alpha set in
            // Initialize is never seen once processing starts.
            c.A = fireballAlpha * 0.9f;
            _fireballMat.AlbedoColor = c;
        }

        // Shockwave expands wider than the fireball and fades out
        if (_shockwaveMesh != null && _shockwaveMat != null)
        {
            // The shockwave stays 35% wider than the fireball at every step, for example ≈ 13.6
            // when the fireball is at 10.05.
            float shockwaveScale = fireballScale * 1.35f;
            // Y stays at 1 so the ring widens in its plane without getting thicker.
            _shockwaveMesh.Scale = new Vector3(shockwaveScale, 1f, shockwaveScale);
            var c = _shockwaveMat.AlbedoColor;
            // The shockwave shares the fireball's linear fade but peaks at 0.85, overriding the
            // alpha set per kind.
            c.A = fireballAlpha * 0.85f;
            _shockwaveMat.AlbedoColor = c;
        }
    }
}
