/*
 * Drives the cannon barrels' heat glow. _Ready picks one material: a shader if the resource path
 * exists and loads, otherwise a metallic standard material. It then creates two box barrels that
 * share it. The owner calls UpdateHeat with a target heat ratio and frame time. The smoothed heat
 * is either passed to the shader or turned into colours on the fallback material.
 * BindExternalBarrels lets other meshes share that material, so it relies on _Ready having run
 * first.
 */
using Godot;
using BeltaZa.PeldaTor.Core.Visuals;

namespace BeltaZa.PeldaTor.Client.Combat;

public partial class FrameCannonOverheatVisualNode : Node3D
{
    private const string ShaderPath = "res://Shaders/CannonOverheat.gdshader";

    private MeshInstance3D _leftBarrelMesh  = null!;
    private MeshInstance3D _rightBarrelMesh = null!;

    /// <summary>
    /// A single shared instance means one UpdateHeat call recolours both barrels and any bound
    /// external ones.
    /// </summary>
    private Material _barrelMaterial   = null!;
    private ShaderMaterial? _shaderMaterial;
    private StandardMaterial3D? _fallbackMaterial;

    /// <summary>
    /// Carried between calls, so each step starts from the previous frame's visual heat rather than
    /// the raw target.
    /// </summary>
    private float _currentVisualHeat;

    public float CurrentVisualHeat => _currentVisualHeat;

    public override void _Ready()
    {
        InitializeMaterial();
        CreateDefaultBarrels();
    }

    private void InitializeMaterial()
    {
        // Checking existence first lets a missing shader fall through to the standard material
        // instead of failing the load.
        if (ResourceLoader.Exists(ShaderPath))
        {
            var shader = GD.Load<Shader>(ShaderPath);
            if (shader is not null)
            {
                _shaderMaterial = new ShaderMaterial { Shader = shader };
                _barrelMaterial = _shaderMaterial;
                // Returning here leaves _fallbackMaterial null, so UpdateHeat takes exactly one of
                // its two branches.
                return;
            }
        }

        _fallbackMaterial = new StandardMaterial3D
        {
            Metallic  = 0.85f,
            Roughness = 0.35f,
            AlbedoColor = new Color(0.18f, 0.2f, 0.24f)
        };
        _barrelMaterial = _fallbackMaterial;
    }

    private void CreateDefaultBarrels()
    {
        // One mesh resource is shared by both barrels. The 2.2-unit length runs along Z, and the
        // ±0.85 X offsets place the barrels symmetrically.
        var barrelBox = new BoxMesh { Size = new Vector3(0.14f, 0.14f, 2.2f) };

        _leftBarrelMesh = new MeshInstance3D
        {
            Name             = "LeftCannonBarrel",
            Mesh             = barrelBox,
            MaterialOverride = _barrelMaterial,
            Position         = new Vector3(-0.85f, -0.05f, -1.8f)
        };
        AddChild(_leftBarrelMesh);

        _rightBarrelMesh = new MeshInstance3D
        {
            Name             = "RightCannonBarrel",
            Mesh             = barrelBox,
            MaterialOverride = _barrelMaterial,
            Position         = new Vector3(0.85f, -0.05f, -1.8f)
        };
        AddChild(_rightBarrelMesh);
    }

    /// <summary>Bind external barrel mesh instances into this visual node.</summary>
    public void BindExternalBarrels(MeshInstance3D leftBarrel, MeshInstance3D rightBarrel)
    {
        ArgumentNullException.ThrowIfNull(leftBarrel);
        ArgumentNullException.ThrowIfNull(rightBarrel);
        // The material is assigned in _Ready, so this must be called after the node is ready.
        leftBarrel.MaterialOverride  = _barrelMaterial;
        rightBarrel.MaterialOverride = _barrelMaterial;
    }

    /// <summary>
    /// Advance visual heat using thermal dissipation and push
    /// the result into the active material.
    /// </summary>
    public void UpdateHeat(float targetHeatRatio, float dt)
    {
        // The dissipation step takes the previous heat, the target and dt, so how quickly the
        // visual heat follows the target depends on frame time.
        _currentVisualHeat = CannonOverheatThermalDissipationMath.StepThermalDissipation(
            _currentVisualHeat,
            targetHeatRatio,
            dt);

        if (_shaderMaterial is not null)
        {
            // Only the scalar heat is sent; the shader works out the colour from "heat_ratio".
            _shaderMaterial.SetShaderParameter("heat_ratio", _currentVisualHeat);
            return;
        }

        if (_fallbackMaterial is not null)
        {
            CannonOverheatThermalDissipationMath.EvaluateThermalColor(
                _currentVisualHeat,
                out var albedoVec,
                out var emissionVec,
                out float energy);

            _fallbackMaterial.AlbedoColor               = new Color(albedoVec.X, albedoVec.Y, albedoVec.Z, 1f);
            // Emission is switched off at energy ≤ 0.01, so cool barrels carry no faint residual
            // glow.
            _fallbackMaterial.EmissionEnabled           = energy > 0.01f;
            _fallbackMaterial.Emission                  = new Color(emissionVec.X, emissionVec.Y, emissionVec.Z, 1f);
            _fallbackMaterial.EmissionEnergyMultiplier  = energy;
        }
    }
}
