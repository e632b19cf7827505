// Stand-in for the Godot engine (not the engine's code): 3D nodes with local and global transforms
// kept consistent through the parent chain, the camera's projection, and the visual 3D nodes, which
// hold their settings as plain data (nothing is rendered).
namespace Godot;

public class Node3D : Node
{
    private Vector3 _position;
    private Basis _basis = Basis.Identity;
    private Vector3 _scale = Vector3.One;
    private Vector3 _rotation;
    private bool _rotationStale;
    private bool _topLevel;

    public Node3D() { }

    public bool Visible { get; set; } = true;

    public Vector3 Position
    {
        get => _position;
        set => _position = value;
    }

    public Vector3 Rotation
    {
        get
        {
            if (_rotationStale) { _rotation = _basis.GetEuler(); _rotationStale = false; }
            return _rotation;
        }
        set
        {
            _rotation = value;
            _rotationStale = false;
            _basis = Basis.FromEuler(value).ScaledLocal(_scale);
        }
    }

    public Vector3 RotationDegrees
    {
        get { Vector3 r = Rotation; return r * (180f / MathF.PI); }
        set => Rotation = value * (MathF.PI / 180f);
    }

    public Vector3 Scale
    {
        get => _scale;
        set
        {
            Basis rotation = _rotationStale ? _basis.Orthonormalized() : Basis.FromEuler(_rotation);
            _scale = value;
            _basis = rotation.ScaledLocal(value);
        }
    }

    public Basis Basis
    {
        get => _basis;
        set
        {
            _basis = value;
            _scale = value.GetScale();
            _rotationStale = true;
        }
    }

    public Quaternion Quaternion
    {
        get => _basis.GetRotationQuaternion();
        set
        {
            _basis = new Basis(value.Normalized()).ScaledLocal(_scale);
            _rotationStale = true;
        }
    }

    public bool TopLevel
    {
        get => _topLevel;
        set
        {
            if (_topLevel == value) return;
            Transform3D global = GlobalTransform;
            _topLevel = value;
            GlobalTransform = global;
        }
    }

    internal Transform3D LocalTransform
    {
        get => new(_basis, _position);
        set
        {
            _basis = value.Basis;
            _position = value.Origin;
            _scale = _basis.GetScale();
            _rotationStale = true;
        }
    }

    private Node3D? ParentSpatial => _topLevel ? null : GetParent() as Node3D;

    public Transform3D GlobalTransform
    {
        get => ParentSpatial is { } p ? p.GlobalTransform.Mul(LocalTransform) : LocalTransform;
        set => LocalTransform = ParentSpatial is { } p ? p.GlobalTransform.AffineInverse().Mul(value) : value;
    }

    public Vector3 GlobalPosition
    {
        get => GlobalTransform.Origin;
        set => _position = ParentSpatial is { } p ? p.GlobalTransform.AffineInverse().Xform(value) : value;
    }

    public Basis GlobalBasis
    {
        get => GlobalTransform.Basis;
        set => GlobalTransform = new Transform3D(value, GlobalTransform.Origin);
    }

    public void RotateX(float angle) => RotateAxis(new Vector3(1, 0, 0), angle);
    public void RotateY(float angle) => RotateAxis(new Vector3(0, 1, 0), angle);
    public void RotateZ(float angle) => RotateAxis(new Vector3(0, 0, 1), angle);

    private void RotateAxis(Vector3 axis, float angle)
    {
        _basis = Basis.FromAxisAngle(axis, angle).Mul(_basis);
        _rotationStale = true;
    }

    public void LookAt(Vector3 target, Vector3? up)
    {
        Vector3 origin = GlobalPosition;
        Vector3 direction = target - origin;
        if (direction.LengthSquared() < 1e-10f) { GD.PushError("The target vector and the node position can't be equal."); return; }
        Vector3 scale = _scale;
        GlobalTransform = new Transform3D(Basis.LookingAt(direction, up ?? Vector3.Up), origin);
        Scale = scale;
    }

    public World3D? GetWorld3D() => Tree?.Root.World;

    internal bool IsVisibleInTree()
    {
        for (Node3D? n = this; n != null; n = n.GetParent() as Node3D)
        {
            if (!n.Visible) return false;
        }
        return true;
    }
}

public class Marker3D : Node3D
{
    public Marker3D() { }
}

public class Camera3D : Node3D
{
    /// <summary>
    /// Near is a fixed 0.05 in this stub, while Godot's Camera3D has a settable Near property with
    /// that default, so IsPositionBehind here always measures against 0.05.
    /// </summary>
    private const float Near = 0.05f;
    private bool _current;

    public Camera3D() { }

    public float Fov { get; set; } = 75f;
    public float Far { get; set; } = 4000f;

    public bool Current
    {
        get => Tree != null ? Tree.Root.CurrentCamera == this : _current;
        set
        {
            _current = value;
            if (Tree == null) return;
            if (value) Tree.Root.CurrentCamera = this;
            else if (Tree.Root.CurrentCamera == this) Tree.Root.CurrentCamera = null;
        }
    }

    public void MakeCurrent() => Current = true;

    public bool IsPositionBehind(Vector3 worldPoint)
    {
        Transform3D t = GlobalTransform;
        Vector3 eye = -t.Basis.Column(2).Normalized();
        return eye.Dot(worldPoint - t.Origin) < Near;
    }

    // Perspective projection with a vertical field of view onto the root viewport.
    public Vector2 UnprojectPosition(Vector3 worldPoint)
    {
        Vector3 local = GlobalTransform.AffineInverse().Xform(worldPoint);
        Vector2 size = Viewport.WindowSize;
        float f = 1f / MathF.Tan(Fov * MathF.PI / 360f);
        float depth = -local.Z == 0f ? 1e-6f : -local.Z;
        float ndcX = local.X * f / (size.X / size.Y) / depth;
        float ndcY = local.Y * f / depth;
        return new Vector2((ndcX + 1f) * 0.5f * size.X, (1f - ndcY) * 0.5f * size.Y);
    }

    internal override void EnteredTree()
    {
        if (_current || Tree!.Root.CurrentCamera == null) Tree!.Root.CurrentCamera = this;
    }

    internal override void ExitingTree()
    {
        if (Tree!.Root.CurrentCamera == this) Tree.Root.CurrentCamera = null;
    }
}

// Casts along its +Z axis and keeps its Node3D children at the end of the arm, short of what it hits.
public class SpringArm3D : Node3D
{
    public SpringArm3D() { }

    public float SpringLength { get; set; } = 1f;
    public float Margin { get; set; } = 0.01f;

    internal override void InternalPhysicsProcess(double delta)
    {
        Transform3D t = GlobalTransform;
        Vector3 dir = t.Basis.Column(2).Normalized();
        float length = SpringLength;
        if (GetWorld3D()?.DirectSpaceState is { } space)
        {
            // This stub always casts a ray on collision mask 1, while Godot's SpringArm3D has a
            // settable CollisionMask (default 1), can sweep a Shape instead of a ray, and can
            // exclude objects from the cast.
            var query = new PhysicsRayQueryParameters3D { From = t.Origin, To = t.Origin + dir * SpringLength, CollisionMask = 1 };
            if (space.IntersectRay(query).TryGetValue("position", out Variant hit))
            {
                length = MathF.Max(0f, t.Origin.DistanceTo(hit.AsVector3()) - Margin);
            }
        }
        foreach (Node child in ChildList)
        {
            if (child is Node3D n) n.GlobalTransform = new Transform3D(n.GlobalBasis, t.Origin + dir * length);
        }
    }
}

public class VisualInstance3D : Node3D { }

public class GeometryInstance3D : VisualInstance3D
{
    public Material? MaterialOverride { get; set; }
}

public class MeshInstance3D : GeometryInstance3D
{
    public MeshInstance3D() { }

    public Mesh? Mesh { get; set; }
}

public class Label3D : GeometryInstance3D
{
    public Label3D() { }

    public string Text { get; set; } = "";
    public int FontSize { get; set; } = 32;
    public int OutlineSize { get; set; } = 12;
    public float PixelSize { get; set; } = 0.005f;
    public float LineSpacing { get; set; }
    public bool FixedSize { get; set; }
    public bool NoDepthTest { get; set; }
    public bool DoubleSided { get; set; } = true;
    public Color Modulate { get; set; } = new(1f, 1f, 1f, 1f);
    public Color OutlineModulate { get; set; } = new(0f, 0f, 0f, 1f);
    public BaseMaterial3D.BillboardModeEnum Billboard { get; set; }
}

public class GpuParticles3D : GeometryInstance3D
{
    public GpuParticles3D() { }

    public bool Emitting { get; set; } = true;
    public int Amount { get; set; } = 8;
    public double Lifetime { get; set; } = 1.0;
    public double Preprocess { get; set; }
    public Material? ProcessMaterial { get; set; }
    public Mesh? DrawPass1 { get; set; }
}

public class Decal : VisualInstance3D
{
    public Decal() { }

    public Vector3 Size { get; set; } = new(2f, 2f, 2f);
    public Texture2D? TextureAlbedo { get; set; }
    public float UpperFade { get; set; } = 0.3f;
    public float LowerFade { get; set; } = 0.3f;
}

public class Light3D : VisualInstance3D
{
    public Color LightColor { get; set; } = new(1f, 1f, 1f, 1f);
    public float LightEnergy { get; set; } = 1f;
    public bool DistanceFadeEnabled { get; set; }
    public float DistanceFadeBegin { get; set; } = 40f;
    public float DistanceFadeLength { get; set; } = 10f;
}

public class OmniLight3D : Light3D
{
    public OmniLight3D() { }

    public float OmniRange { get; set; } = 5f;
}

public class SpotLight3D : Light3D
{
    public SpotLight3D() { }

    public float SpotRange { get; set; } = 5f;
    public float SpotAngle { get; set; } = 45f;
}
