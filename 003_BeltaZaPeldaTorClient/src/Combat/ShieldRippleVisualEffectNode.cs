/*
 * Shows a translucent sphere around the node that flashes when hit. _Ready builds the sphere and
 * hides the node, TriggerImpact starts a ripple and shows the node, and StepSimulation must be
 * called by the owner each frame with the frame time to advance the ripple and hide the node when
 * it ends. The sphere uses the ripple shader when that resource exists and loads, and otherwise an
 * unshaded alpha-blended material, so only one of the two material fields gets set.
 */
using Godot;
using BeltaZa.PeldaTor.Core.Visuals;

namespace BeltaZa.PeldaTor.Client.Combat;

public partial class ShieldRippleVisualEffectNode : Node3D
{
    /// <summary>
    /// The path is checked with ResourceLoader.Exists before loading, so a missing shader falls
    /// back to the standard material instead of failing.
    /// </summary>
    private const string ShaderPath = "res://Shaders/ShieldRipple.gdshader";
    
    private MeshInstance3D? _bubbleMeshInstance;
    private SphereMesh? _sphereMesh;
    private ShaderMaterial? _shaderMaterial;
    private StandardMaterial3D? _fallbackMaterial;
    
    private float _elapsedSeconds;
    /// <summary>
    /// Ripple length in seconds, passed to StepProgress with the elapsed time; nothing in this
    /// class changes it.
    /// </summary>
    private float _durationSeconds = 0.45f;
    private float _currentIntensity = 1.0f;
    private bool _isActive;

    public bool IsActive => _isActive;
    public float RippleProgress { get; private set; }

    public override void _Ready()
    {
        // Initialize the underlying transparent bubble geometry
        InitializeBubbleMesh(4.2f);
        // Hidden until the first TriggerImpact, so the bubble is seen only while a ripple plays.
        Visible = false;
    }

    /// <summary>
    /// Adapts the size of the geometric bubble mesh based on vessel dimensions.
    /// </summary>
    public void SetShieldRadius(float radius)
    {
        // The radius is floored at 0.5, so 0.2 becomes radius 0.5 with height 1.0; the height is
        // kept at twice the radius so the SphereMesh stays round, and the call does nothing before
        // _Ready has built the mesh.
        float clampedRadius = System.Math.Max(0.5f, radius);
        if (_sphereMesh is not null)
        {
            _sphereMesh.Radius = clampedRadius;
            _sphereMesh.Height = clampedRadius * 2.0f;
        }
    }

    /// <summary>
    /// Modulates the shield holographic emission color.
    /// </summary>
    public void SetShieldColor(Godot.Color color)
    {
        if (_shaderMaterial is not null)
        {
            _shaderMaterial.SetShaderParameter("shield_color", color);
        }
        else if (_fallbackMaterial is not null)
        {
            // The fallback keeps the chosen hue at alpha 0.35, but StepSimulation rewrites that
            // alpha on every active frame from the ripple progress.
            _fallbackMaterial.AlbedoColor = new Godot.Color(color.R, color.G, color.B, 0.35f);
            _fallbackMaterial.Emission = color;
        }
    }

    /// <summary>
    /// Triggers a directional surface ripple vector from a world-space impact point.
    /// </summary>
    /// <param name="worldImpactPoint">Collision point in 3D world space.</param>
    /// <param name="intensity">Damage intensity factor, clamped to 0.2 - 2.5.</param>
    public void TriggerImpact(Godot.Vector3 worldImpactPoint, float intensity = 1.0f)
    {
        // Calculate normalized direction from vessel center to world collision point
        Godot.Vector3 direction = (worldImpactPoint - GlobalPosition).Normalized();
        // An impact at the node's own position gives a zero-length direction, which is replaced by
        // (0, 0, -1) so the shader still receives a unit vector.
        if (direction.LengthSquared() < 0.01f)
        {
            direction = -Godot.Vector3.Back;
        }

        // Resetting the elapsed time restarts the ripple even if one is still playing, so a new
        // hit replaces the old one; intensity is clamped, so 3.0 becomes 2.5.
        _elapsedSeconds = 0.0f;
        RippleProgress = 0.0f;
        _currentIntensity = System.Math.Clamp(intensity, 0.2f, 2.5f);
        _isActive = true;
        Visible = true;

        // Only the shader path uses the impact direction; the fallback material just fades its
        // alpha and ignores where the hit landed.
        if (_shaderMaterial is not null)
        {
            _shaderMaterial.SetShaderParameter("impact_normal", direction);
            _shaderMaterial.SetShaderParameter("ripple_progress", 0.0f);
            _shaderMaterial.SetShaderParameter("ripple_intensity", _currentIntensity);
        }
    }

    /// <summary>
    /// Steps the ripple animation interpolation in frame ticks.
    /// </summary>
    public void StepSimulation(float dt)
    {
        if (!_isActive)
        {
            return;
        }

        _elapsedSeconds += dt;
        // The node stays active only while StepProgress returns true, and its progress output
        // drives both the public RippleProgress and the shader uniform.
        _isActive = ShieldRippleImpactMath.StepProgress(_elapsedSeconds, _durationSeconds, out float progress);
        RippleProgress = progress;

        if (!_isActive)
        {
            // Hiding on the frame the ripple ends keeps the bubble invisible until the next
            // TriggerImpact.
            Visible = false;
            return;
        }

        if (_shaderMaterial is not null)
        {
            _shaderMaterial.SetShaderParameter("ripple_progress", RippleProgress);
            _shaderMaterial.SetShaderParameter("ripple_intensity", _currentIntensity);
        }
        else if (_fallbackMaterial is not null)
        {
            // Simple fallback alpha scaling when the shader is unavailable
            float scale = (1.0f - RippleProgress) * 0.45f * _currentIntensity;
            // Alpha falls linearly as progress rises; for example, progress 0.5 at intensity 2.0
            // gives 0.5 * 0.45 * 2.0 = 0.45.
            _fallbackMaterial.AlbedoColor = new Godot.Color(
                _fallbackMaterial.AlbedoColor.R,
                _fallbackMaterial.AlbedoColor.G,
                _fallbackMaterial.AlbedoColor.B,
                scale
            );
        }
    }

    private void InitializeBubbleMesh(float initialRadius)
    {
        _sphereMesh = new SphereMesh
        {
            Radius = initialRadius,
            Height = initialRadius * 2.0f,
            RadialSegments = 32,
            Rings = 16
        };

        // Both branches wrap the same SphereMesh, so SetShieldRadius resizes the bubble whichever
        // material path was chosen.
        if (ResourceLoader.Exists(ShaderPath))
        {
            var loadedShader = GD.Load<Shader>(ShaderPath);
            if (loadedShader is not null)
            {
                _shaderMaterial = new ShaderMaterial { Shader = loadedShader };
                _bubbleMeshInstance = new MeshInstance3D
                {
                    Mesh = _sphereMesh,
                    MaterialOverride = _shaderMaterial
                };
                AddChild(_bubbleMeshInstance);
                return;
            }
        }

        // Fallback transparent standard material
        _fallbackMaterial = new StandardMaterial3D
        {
            ShadingMode = StandardMaterial3D.ShadingModeEnum.Unshaded,
            Transparency = StandardMaterial3D.TransparencyEnum.Alpha,
            AlbedoColor = new Godot.Color(0.0f, 0.941f, 1.0f, 0.25f),
            EmissionEnabled = true,
            Emission = new Godot.Color(0.0f, 0.941f, 1.0f, 1.0f),
            EmissionEnergyMultiplier = 2.0f
        };

        _bubbleMeshInstance = new MeshInstance3D
        {
            Mesh = _sphereMesh,
            MaterialOverride = _fallbackMaterial
        };
        AddChild(_bubbleMeshInstance);
    }
}
