// Stand-in for the Godot engine (not the engine's code): collision objects and shapes, and ray
// queries answered against the shapes that the code itself puts in the tree.
using Godot.Collections;

namespace Godot;

public class CollisionObject3D : Node3D
{
    public uint CollisionLayer { get; set; } = 1;
    public uint CollisionMask { get; set; } = 1;
}

public class PhysicsBody3D : CollisionObject3D { }

public class StaticBody3D : PhysicsBody3D
{
    public StaticBody3D() { }
}

public class Area3D : CollisionObject3D
{
    public Area3D() { }
}

public class CollisionShape3D : Node3D
{
    public CollisionShape3D() { }

    public Shape3D? Shape { get; set; }
}

/// <summary>
/// Only SphereShape3D and BoxShape3D override Intersect, so a ray never hits any other shape in
/// this stub, unlike Godot.
/// </summary>
public class Shape3D : Resource
{
    // Ray o + t*d (t in 0..1) against the shape in its own space; a ray starting inside does not hit.
    internal virtual bool Intersect(Vector3 o, Vector3 d, out float t, out Vector3 normal)
    {
        t = 0f;
        normal = Vector3.Zero;
        return false;
    }
}

public class SphereShape3D : Shape3D
{
    public SphereShape3D() { }

    public float Radius { get; set; } = 0.5f;

    internal override bool Intersect(Vector3 o, Vector3 d, out float t, out Vector3 normal)
    {
        t = 0f;
        normal = Vector3.Zero;
        float a = d.Dot(d), b = 2f * o.Dot(d), c = o.Dot(o) - Radius * Radius;
        float disc = b * b - 4f * a * c;
        if (c <= 0f || a == 0f || disc < 0f) return false;
        t = (-b - MathF.Sqrt(disc)) / (2f * a);
        if (t < 0f || t > 1f) return false;
        normal = (o + d * t).Normalized();
        return true;
    }
}

public class BoxShape3D : Shape3D
{
    public BoxShape3D() { }

    public Vector3 Size { get; set; } = new(1f, 1f, 1f);

    internal override bool Intersect(Vector3 o, Vector3 d, out float t, out Vector3 normal)
    {
        t = 0f;
        normal = Vector3.Zero;
        Vector3 h = Size * 0.5f;
        if (MathF.Abs(o.X) <= h.X && MathF.Abs(o.Y) <= h.Y && MathF.Abs(o.Z) <= h.Z) return false;
        float tMin = 0f, tMax = 1f;
        int axis = -1;
        for (int i = 0; i < 3; i++)
        {
            float oi = o[i], di = d[i], hi = h[i];
            if (MathF.Abs(di) < 1e-9f)
            {
                if (MathF.Abs(oi) > hi) return false;
                continue;
            }
            float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
            if (t1 > t2) (t1, t2) = (t2, t1);
            if (t1 > tMin) { tMin = t1; axis = i; }
            tMax = MathF.Min(tMax, t2);
            if (tMin > tMax) return false;
        }
        if (axis < 0) return false;
        t = tMin;
        float sign = d[axis] > 0f ? -1f : 1f;
        normal = axis == 0 ? new Vector3(sign, 0, 0) : axis == 1 ? new Vector3(0, sign, 0) : new Vector3(0, 0, sign);
        return true;
    }
}

public class World3D : Resource
{
    private readonly PhysicsDirectSpaceState3D _space;

    internal World3D(Viewport viewport) { _space = new PhysicsDirectSpaceState3D(viewport); }

    public PhysicsDirectSpaceState3D DirectSpaceState => _space;
}

public class PhysicsRayQueryParameters3D : RefCounted
{
    public PhysicsRayQueryParameters3D() { }

    public Vector3 From { get; set; }
    public Vector3 To { get; set; }
    public uint CollisionMask { get; set; } = uint.MaxValue;
    public bool CollideWithBodies { get; set; } = true;
    public bool CollideWithAreas { get; set; }
}

public class PhysicsDirectSpaceState3D : GodotObject
{
    private readonly Viewport _viewport;
    private readonly List<Node> _nodes = new();

    internal PhysicsDirectSpaceState3D(Viewport viewport) { _viewport = viewport; }

    /// <summary>
    /// The hit dictionary holds position, normal, collider and a shape index that is always 0;
    /// Godot's result also has collider_id, rid and face_index. Godot queries a physics space that
    /// changes only on physics ticks, but this stub walks the live node tree on every call, so a
    /// shape is hit as soon as it is in the tree.
    /// </summary>
    public Dictionary IntersectRay(PhysicsRayQueryParameters3D parameters)
    {
        var result = new Dictionary();
        Vector3 from = parameters.From, ray = parameters.To - parameters.From;
        float best = float.MaxValue;
        _nodes.Clear();
        _viewport.CollectTree(_nodes);
        foreach (Node node in _nodes)
        {
            if (node is not CollisionShape3D { Shape: { } shape } cs || cs.GetParent() is not CollisionObject3D body) continue;
            if (!(body is Area3D ? parameters.CollideWithAreas : parameters.CollideWithBodies)) continue;
            if ((body.CollisionLayer & parameters.CollisionMask) == 0) continue;
            Transform3D xf = cs.GlobalTransform;
            Transform3D inv = xf.AffineInverse();
            if (!shape.Intersect(inv.Xform(from), inv.Basis.Xform(ray), out float t, out Vector3 localNormal) || t >= best) continue;
            best = t;
            result["position"] = from + ray * t;
            result["normal"] = inv.Basis.Transposed().Xform(localNormal).Normalized();
            result["collider"] = new Variant(body);
            result["shape"] = new Variant(0);
        }
        return result;
    }
}
