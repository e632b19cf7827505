/*
 * Animates a warp gate's ring and light every frame and turns its exported settings and world
 * placement into a WarpGateDefinition. The [Tool] attribute makes the animation also run inside
 * the Godot editor. _Ready looks up two optional children by name, and _Process skips whichever
 * one is missing.
 */
namespace BeltaZa.PeldaTor.Client.Nodes;

using Godot;
using BeltaZa.PeldaTor.Core.Zones;

/// <summary>
/// Procedural frame for warp gates displaying a holographic pulsing hexagonal gateway ring.
/// </summary>
[Tool]
public partial class WarpGateViewNode : Node3D
{
    [Export] public uint GateId { get; set; } = 1;
    [Export] public string GateName { get; set; } = "Warp Gate Alpha";
    [Export] public uint SourceZoneId { get; set; } = 1;
    [Export] public uint TargetZoneId { get; set; } = 2;
    [Export] public uint TargetGateId { get; set; } = 201;
    [Export] public float ActivationRadiusMeters { get; set; } = 35.0f;
    [Export] public float WarpChargeTimeSeconds { get; set; } = 1.5f;

    private Node3D _hexRing;
    private OmniLight3D _coreLight;
    /// <summary>
    /// Total elapsed seconds, used as the phase of the light's sine pulse.
    /// </summary>
    private double _timeAccumulator = 0.0;

    public override void _Ready()
    {
        _hexRing = GetNodeOrNull<Node3D>("OuterHexRing");
        _coreLight = GetNodeOrNull<OmniLight3D>("CoreLight");
    }

    public override void _Process(double delta)
    {
        _timeAccumulator += delta;

        if (_hexRing != null)
        {
            // At 0.15 radians per second, the ring takes about 42 seconds per full turn.
            _hexRing.RotateZ((float)delta * 0.15f);
        }

        if (_coreLight != null)
        {
            // Energy swings between 1.7 and 3.3, with one full pulse about every 2.1 seconds.
            float energy = 2.5f + Mathf.Sin((float)_timeAccumulator * 3.0f) * 0.8f;
            _coreLight.LightEnergy = energy;
        }
    }

    public WarpGateDefinition ToDefinition()
    {
        // Uses the global transform, so the definition holds world-space placement rather than the
        // position relative to the parent.
        Vector3 pos = GlobalPosition;
        Quaternion rot = GlobalTransform.Basis.GetRotationQuaternion();

        return new WarpGateDefinition(
            GateId,
            GateName,
            SourceZoneId,
            TargetZoneId,
            TargetGateId,
            new System.Numerics.Vector3(pos.X, pos.Y, pos.Z),
            new System.Numerics.Quaternion(rot.X, rot.Y, rot.Z, rot.W),
            ActivationRadiusMeters,
            1.047f,
            40.0f,
            WarpChargeTimeSeconds,
            5.0f,
            120.0f,
            0.35f
        );
    }
}
