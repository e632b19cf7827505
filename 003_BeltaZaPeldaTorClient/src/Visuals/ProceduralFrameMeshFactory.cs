using System;
using BeltaZa.PeldaTor.Core.Frames;
using BeltaZa.PeldaTor.Core.Visuals;
using Godot;

namespace BeltaZa.PeldaTor.Client.Visuals;

/// <summary>
/// Constructs role-distinct tactical frame visuals using primitive mesh geometry,
/// Godot 4 PBR materials (albedo, metallic/roughness and emission),
/// and exposes standardized Marker3D hardpoint sockets (HullBodySocket, PrimaryMuzzleLeftSocket,
/// ArticulatedTurretSocket, SecondaryWingLeftSocket, ThrusterExhaustSocket, et al.).
/// </summary>
public static class ProceduralFrameMeshFactory
{
    // Standardized hull body socket constants
    public const string HullBodySocketName = "HullBodySocket";
    /// <summary>
    /// Socket names are matched exactly by FindChild, so renaming one breaks any lookup that uses
    /// the old string.
    /// </summary>
    public const string ArticulatedTurretSocketName = "ArticulatedTurretSocket";
    public const string PrimaryMuzzleLeftSocketName = "PrimaryMuzzleLeftSocket";
    public const string PrimaryMuzzleRightSocketName = "PrimaryMuzzleRightSocket";
    public const string SecondaryWingLeftSocketName = "SecondaryWingLeftSocket";
    public const string SecondaryWingRightSocketName = "SecondaryWingRightSocket";
    public const string ThrusterExhaustSocketName = "ThrusterExhaustSocket";

    /// <summary>
    /// Constructs the role-distinct procedural frame hull body with its hardpoint sockets.
    /// </summary>
    public static Node3D BuildRoleHull(FrameRole role, in FrameVisualAppearance appearance)
    {
        // The root name includes the role, for example "BomberVisualRoot".
        var root = new Node3D { Name = $"{role}VisualRoot" };
        
        // 1. Attach standard hardpoint sockets
        AttachDefaultSockets(root, role);

        // 2. Build role-specific hull geometry
        switch (role)
        {
            // Sockets must already exist here, because BuildAssaultGeometry looks up the turret
            // socket.
            case FrameRole.Interceptor:
                BuildInterceptorGeometry(root);
                break;
            case FrameRole.AssaultHybrid:
                BuildAssaultGeometry(root);
                break;
            case FrameRole.Bomber:
                BuildBomberGeometry(root);
                break;
            // Any role value not listed above, including unknown ones, gets the support geometry.
            case FrameRole.SupportVtol:
            default:
                BuildSupportGeometry(root);
                break;
        }

        return root;
    }

    /// <summary>
    /// Appends standard hardpoint marker sockets directly under the root node if missing.
    /// Resolves Sections 5.1, 5.2, 5.3, 5.4 (VFX Socket Checklist).
    /// </summary>
    public static void AttachDefaultSockets(Node3D root, FrameRole role)
    {
        // Positions are local to root: -Z is forward, where the muzzles sit at z = -2.5, and +Z is
        // aft, where the exhaust sits at z = 3.2.
        ArgumentNullException.ThrowIfNull(root);

        // Root socket (at center)
        CreateSocketIfMissing(root, HullBodySocketName, Vector3.Zero);

        // Turret socket (top-dorsal)
        var turretPos = role == FrameRole.AssaultHybrid ? new Vector3(0f, 0.95f, -0.4f) : new Vector3(0f, 0.6f, 0f);
        // The assault hybrid gets a higher turret socket, moved forward (y 0.95, z -0.4), to sit
        // on its taller chassis; every other role uses y 0.6.
        CreateSocketIfMissing(root, ArticulatedTurretSocketName, turretPos);

        // Armor/Weapon hardpoints
        float wingOffset = role == FrameRole.Bomber ? 4.5f : 3.5f;
        // Muzzle sockets are mirrored at x = ±1.0; wing sockets are mirrored at ±wingOffset, so
        // bombers get x = ±4.5 and other roles ±3.5.
        CreateSocketIfMissing(root, PrimaryMuzzleLeftSocketName, new Vector3(-1.0f, 0f, -2.5f));
        CreateSocketIfMissing(root, PrimaryMuzzleRightSocketName, new Vector3(1.0f, 0f, -2.5f));
        CreateSocketIfMissing(root, SecondaryWingLeftSocketName, new Vector3(-wingOffset, 0f, 0.4f));
        CreateSocketIfMissing(root, SecondaryWingRightSocketName, new Vector3(wingOffset, 0f, 0.4f));
        CreateSocketIfMissing(root, ThrusterExhaustSocketName, new Vector3(0f, 0f, 3.2f));
    }

    private static void CreateSocketIfMissing(Node3D parent, string socketName, Vector3 localPosition)
    {
        // Only direct children count. owned: false is needed because nodes created in code have no
        // Owner and would otherwise not be found. A same-named child that is not a Marker3D does
        // not count as a socket.
        if (parent.FindChild(socketName, recursive: false, owned: false) is Marker3D) 
        {
            return;
        }

        // Position is relative to the parent, so the socket moves with the hull.
        var marker = new Marker3D { Name = socketName, Position = localPosition };
        parent.AddChild(marker);
    }

    /// <summary>
    /// The prism is rotated -90° about X, which turns its 6.5-unit height and its apex from +Y to
    /// -Z, so the spear points forward toward the muzzle sockets.
    /// </summary>
    private static void BuildInterceptorGeometry(Node3D root)
    {
        // Sleek sharp prism spear hull using standardized tactical material catalog
        root.AddChild(CreateMesh(new PrismMesh { Size = new Vector3(2.2f, 6.5f, 1.1f) }, TacticalMaterialCatalog.TitaniumHullMaterial, Vector3.Zero, new Vector3(-90, 0, 0)));
        // A thin 7.6-wide box forms the wings, pushed aft by 0.8.
        root.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(7.6f, 0.18f, 2.6f) }, TacticalMaterialCatalog.NavyArmorMaterial, new Vector3(0f, 0f, 0.8f)));
        
        // Emissive windshield
        root.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(1.6f, 0.35f, 0.4f) }, TacticalMaterialCatalog.EmissiveCyanMaterial, new Vector3(0f, 0f, 3.25f)));
        
        // Wing lights
        root.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(0.3f, 0.2f, 0.4f) }, TacticalMaterialCatalog.EmissiveAmberMaterial, new Vector3(-3.8f, 0f, 0.8f)));
        // The wing lights sit at x = ±3.8, half the 7.6 wing width, so they mark the wing tips at
        // the same z offset as the wing.
        root.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(0.3f, 0.2f, 0.4f) }, TacticalMaterialCatalog.EmissiveAmberMaterial, new Vector3(3.8f, 0f, 0.8f)));
    }

    /// <summary>
    /// Two tread boxes at x = ±1.9 flank the 3.2-wide chassis, so they stick out past its 1.6
    /// half-width.
    /// </summary>
    private static void BuildAssaultGeometry(Node3D root)
    {
        // Armored tracked platform using standardized tactical material catalog
        root.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(3.2f, 1.1f, 5.0f) }, TacticalMaterialCatalog.ArmorChassisMaterial, new Vector3(0f, 0.4f, 0f)));
        root.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(0.85f, 0.95f, 5.4f) }, TacticalMaterialCatalog.TreadMaterial, new Vector3(-1.9f, 0.15f, 0f)));
        root.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(0.85f, 0.95f, 5.4f) }, TacticalMaterialCatalog.TreadMaterial, new Vector3(1.9f, 0.15f, 0f)));
        
        // Armored turret dome and twin barrels mounted on top socket if present
        var turretSocket = root.FindChild(ArticulatedTurretSocketName, recursive: true, owned: false) as Node3D;
        // With the socket present, the dome and barrels below are positioned relative to it and
        // follow it if the socket moves or rotates. Without the socket, they fall back to root
        // coordinates.
        Node gunParent = turretSocket as Node ?? root;
        
        // The barrels are 4.4 long and centred at z = -2.2, so they run from the socket to z =
        // -4.4 in front of it.
        gunParent.AddChild(CreateMesh(new CylinderMesh { TopRadius = 1.1f, BottomRadius = 1.3f, Height = 0.5f }, TacticalMaterialCatalog.ArmorChassisMaterial, new Vector3(0f, 0.25f, 0f)));
        gunParent.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(0.24f, 0.24f, 4.4f) }, TacticalMaterialCatalog.ArmorChassisMaterial, new Vector3(-0.45f, 0.35f, -2.2f)));
        gunParent.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(0.24f, 0.24f, 4.4f) }, TacticalMaterialCatalog.ArmorChassisMaterial, new Vector3(0.45f, 0.35f, -2.2f)));
        gunParent.AddChild(CreateMesh(new BoxMesh { Size = new Vector3(1.2f, 0.16f, 0.8f) }, TacticalMaterialCatalog.EmissiveAmberMaterial, new Vector3(0f, 0.55f, 0.2f)));
    }

    /// <summary>
    /// The bomber shape comes entirely from BomberChassisVisualNode; only the sockets come from
    /// this class.
    /// </summary>
    private static void BuildBomberGeometry(Node3D root)
    {
        // Bomber gunship gameplay visual chassis block
        var visual = new Nodes.BomberChassisVisualNode();
        root.AddChild(visual);
    }

    private static void BuildSupportGeometry(Node3D root)
    {
        var visual = new Nodes.SupportVtolChassisVisualNode();
        root.AddChild(visual);
    }

    /// <summary>
    /// MaterialOverride applies one material to the whole mesh. The catalog materials are shared
    /// instances, so changing one recolours every mesh that uses it. Rotation is applied only when
    /// one is given.
    /// </summary>
    private static MeshInstance3D CreateMesh(Mesh mesh, Material material, Vector3 pos, Vector3? rotDeg = null)
    {
        var node = new MeshInstance3D { Mesh = mesh, MaterialOverride = material, Position = pos };
        if (rotDeg.HasValue)
        {
            node.RotationDegrees = rotDeg.Value;
        }
        return node;
    }
}
