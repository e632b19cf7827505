using System.Numerics;
using System.Runtime.CompilerServices;

namespace BeltaZa.Framework.Math;

/// <summary>
/// Readonly record struct implementing an Oriented Bounding Box (OBB) volume.
/// Stores a center translation, a three-axis half-extent bounds span,
/// and a local orientation rotation quaternion to define geometric surface bounds.
/// </summary>
/// <param name="Center">Geometric center coordinate relative to parent root translation.</param>
/// <param name="Extents">Half-width/height/depth span mapping local bounds extremities.</param>
/// <param name="Orientation">Localized quaternion orientation frame.</param>
public readonly record struct OrientedBoundingBox(
    Vector3 Center,
    Vector3 Extents,
    Quaternion Orientation)
{
    /// <summary>
    /// Constructs an unrotated, centered OBB frame from a given extents volume.
    /// </summary>
    /// <param name="extents">Local half-extent distance bounds.</param>
    /// <returns>Identity-rotated OBB volume.</returns>
    public static OrientedBoundingBox CreateCentered(Vector3 extents)
    {
        return new OrientedBoundingBox(
            Center: Vector3.Zero,
            Extents: extents,
            Orientation: Quaternion.Identity);
    }

    /// <summary>
    /// Tests whether a global world coordinate point lies entirely within this geometric OBB volume.
    /// </summary>
    /// <param name="worldPoint">Absolute global coordinate point to verify.</param>
    /// <returns>True if the world point lies within the bounds extents coordinates.</returns>
    public bool Contains(Vector3 worldPoint)
    {
        // 1. Shift global point into local origin space
        Vector3 localPoint = worldPoint - Center;

        // 2. Rotate point into local axis alignment using inverse orientation
        Quaternion inverseOrientation = Quaternion.Inverse(Orientation);
        // The inverse rotation turns world axes into box axes. The test is inclusive, so points
        // exactly on a face count as inside.
        Vector3 alignedPoint = Vector3.Transform(localPoint, inverseOrientation);

        // 3. Verify alignment against symmetric half-extents coordinates
        return System.MathF.Abs(alignedPoint.X) <= Extents.X &&
               System.MathF.Abs(alignedPoint.Y) <= Extents.Y &&
               System.MathF.Abs(alignedPoint.Z) <= Extents.Z;
    }

    /// <summary>
    /// Transforms this local-space hitbox bounds volume into world-space global coordinates
    /// by integrating it relative to a parent rigid body transform position and rotation.
    /// </summary>
    /// <param name="parentPosition">Parent vessel root-origin translation.</param>
    /// <param name="parentOrientation">Parent vessel systems rotation quaternion.</param>
    /// <returns>Absolute global-space transformed OBB hitbox volume.</returns>
    public OrientedBoundingBox TransformBy(Vector3 parentPosition, Quaternion parentOrientation)
    {
        // Integrate global translation vector
        Vector3 globalCenter = parentPosition + Vector3.Transform(Center, parentOrientation);

        // Integrate global quaternion frame orientation
        Quaternion globalOrientation = parentOrientation * Orientation;

        // Parent times local means the box's own rotation is applied first and the parent rotation
        // second. Extents are unchanged because only rigid motion is applied.
        return new OrientedBoundingBox(globalCenter, Extents, globalOrientation);
    }

    /// <summary>
    /// Performs a high-speed Ray-OBB intersection test during deterministic sub-tick hit coordinate mapping.
    /// Rotates the incoming trajectory ray line relative to the hitbox local frame rotation,
    /// running standard Axis-Aligned Minimum-Maximum interval slab checks.
    /// </summary>
    /// <param name="rayOrigin">Projectile trajectory starting world coordinate.</param>
    /// <param name="rayDirection">Normalized geometric line frame directional delta trajectory unit vector.</param>
    /// <param name="hitDistance">Output float reporting distance offset to the first intersection crossing plane.</param>
    /// <returns>True if the line segment intersects this hitbox volume shell.</returns>
    public bool IntersectsRay(Vector3 rayOrigin, Vector3 rayDirection, out float hitDistance)
    {
        // The out value must be assigned on every path. It only carries meaning when the method
        // returns true.
        hitDistance = 0f;

        // Rotate ray trajectory into local hitbox alignment coordinate space
        Quaternion inverseOrientation = Quaternion.Inverse(Orientation);
        Vector3 localOrigin = Vector3.Transform(rayOrigin - Center, inverseOrientation);
        // Rotation keeps length, so the t values in the box frame match distances along the world
        // ray in units of rayDirection.
        Vector3 localDirection = Vector3.Transform(rayDirection, inverseOrientation);

        // Starting at zero keeps only hits in front of the origin. An origin inside the box
        // reports distance 0.
        float tMin = 0.0f;
        float tMax = float.MaxValue;

        // Test slabs intervals across local X, Y, and Z coordinate alignment planes
        if (!ClipAxis(localOrigin.X, localDirection.X, -Extents.X, Extents.X, ref tMin, ref tMax)) return false;
        if (!ClipAxis(localOrigin.Y, localDirection.Y, -Extents.Y, Extents.Y, ref tMin, ref tMax)) return false;
        if (!ClipAxis(localOrigin.Z, localDirection.Z, -Extents.Z, Extents.Z, ref tMin, ref tMax)) return false;

        // tMin is the entry distance along the ray. The exit distance is tMax, which is not
        // returned.
        hitDistance = tMin;
        return true;
    }

    private static bool ClipAxis(float p, float d, float min, float max, ref float tMin, ref float tMax)
    {
        // Near-zero direction components are treated as parallel to avoid dividing by them. The
        // ray then passes only if the origin already lies between the two planes, and the interval
        // is left as it was.
        if (System.MathF.Abs(d) < 0.000001f)
        {
            // Ray is parallel to slab planes; trivial failure if origin lies outside slabs
            return p >= min && p <= max;
        }

        float t1 = (min - p) / d;
        float t2 = (max - p) / d;

        // A negative direction makes the max plane be reached first. Swapping keeps t1 as the
        // entry and t2 as the exit. Example: p = 0, d = -1, slab [-2, 2] gives t1 = 2, t2 = -2
        // before the swap.
        if (t1 > t2)
        {
            float temp = t1;
            t1 = t2;
            t2 = temp;
        }

        tMin = System.MathF.Max(tMin, t1);
        tMax = System.MathF.Min(tMax, t2);

        // Each axis narrows the shared interval. An empty overlap means the ray misses the box.
        return tMin <= tMax;
    }
}
