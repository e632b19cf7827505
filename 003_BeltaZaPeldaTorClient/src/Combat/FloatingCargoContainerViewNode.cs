/*
 * Draws a floating cargo container as a metallic box with a glowing sphere beacon, gold for
 * containers dropped by a BossRaid elite and cyan otherwise. Initialize must run before the node
 * enters the tree, because _Ready reads Container's elite kind to choose the colours. After that,
 * each SyncState call stores the latest container snapshot, moves the node to its position, spins
 * it, and frees the node once the container is collected.
 */
using Godot;
using BeltaZa.PeldaTor.Core.PvE.Loot;

namespace BeltaZa.PeldaTor.Client.Combat;

public partial class FloatingCargoContainerViewNode : Node3D
{
    /// <summary>
    /// Holds the most recent snapshot passed to Initialize or SyncState, and the view follows this
    /// value.
    /// </summary>
    public FloatingCargoContainer Container { get; private set; }

    private MeshInstance3D? _boxMesh;
    private MeshInstance3D? _beaconMesh;

    private StandardMaterial3D? _boxMat;
    private StandardMaterial3D? _beaconMat;

    public void Initialize(in FloatingCargoContainer container)
    {
        Container = container;
        Position = new Vector3(container.Position.X, container.Position.Y, container.Position.Z);
    }

    public override void _Ready()
    {
        bool isBoss = Container.SourceEliteKind == BeltaZa.PeldaTor.Core.PvE.EliteModifierKind.BossRaid;

        Color neon = isBoss ? new Color(1f, 0.85f, 0.15f, 1f) : new Color(0f, 0.94f, 1f, 1f);

        _boxMat = new StandardMaterial3D();
        _boxMat.AlbedoColor = isBoss ? new Color(0.9f, 0.75f, 0.2f, 1f) : new Color(0.15f, 0.25f, 0.35f, 1f);
        _boxMat.Metallic = 0.85f;
        _boxMat.Roughness = 0.3f;

        _beaconMat = new StandardMaterial3D();
        _beaconMat.AlbedoColor = neon;
        _beaconMat.EmissionEnabled = true;
        _beaconMat.Emission = neon;
        _beaconMat.EmissionEnergyMultiplier = 2.0f;
        _beaconMat.Transparency = BaseMaterial3D.TransparencyEnum.Alpha;

        _boxMesh = new MeshInstance3D
        {
            Mesh = new BoxMesh
            {
                Size = new Vector3(1.8f, 1.8f, 1.8f)
            },
            MaterialOverride = _boxMat
        };
        AddChild(_boxMesh);

        // The beacon centre sits 1.2 above the box centre, just above the box's top face at 0.9
        // (half of 1.8).
        _beaconMesh = new MeshInstance3D
        {
            Mesh = new SphereMesh
            {
                Radius = 0.5f,
                Height = 1.0f
            },
            Position = new Vector3(0, 1.2f, 0),
            MaterialOverride = _beaconMat
        };
        AddChild(_beaconMesh);
    }

    public void SyncState(in FloatingCargoContainer updatedContainer, float dt)
    {
        Container = updatedContainer;
        Position = new Vector3(updatedContainer.Position.X, updatedContainer.Position.Y, updatedContainer.Position.Z);

        // Graceful rotation animations
        RotateY(1.5f * dt);
        RotateX(0.7f * dt);

        if (updatedContainer.IsCollected)
        {
            // QueueFree removes the node at the end of the frame, so the position and rotation set
            // above still apply for this last frame.
            QueueFree();
        }
    }
}
