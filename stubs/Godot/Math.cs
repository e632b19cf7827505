// Stand-in for the Godot engine (not the engine's code): vectors, colour, rectangles, rotations and
// transforms with the arithmetic the client calls, plus the Mathf helpers.
namespace Godot;

public struct Vector2
{
    public float X;
    public float Y;

    public Vector2() { }
    public Vector2(float x, float y) { X = x; Y = y; }

    public static Vector2 Zero => new(0f, 0f);

    public float Length() => MathF.Sqrt(X * X + Y * Y);
    public float DistanceTo(Vector2 to) => (to - this).Length();

    public Vector2 Normalized()
    {
        float len = Length();
        return len == 0f ? new Vector2(0f, 0f) : new Vector2(X / len, Y / len);
    }

    public static Vector2 operator +(Vector2 left, Vector2 right) => new(left.X + right.X, left.Y + right.Y);
    public static Vector2 operator -(Vector2 left, Vector2 right) => new(left.X - right.X, left.Y - right.Y);
    public static Vector2 operator *(Vector2 vec, float scale) => new(vec.X * scale, vec.Y * scale);

    internal Vector2 Max(Vector2 other) => new(MathF.Max(X, other.X), MathF.Max(Y, other.Y));
    internal string Format() => $"({Fmt.F(X)}, {Fmt.F(Y)})";
}

public struct Vector2I
{
    internal int X;
    internal int Y;

    public Vector2I(int x, int y) { X = x; Y = y; }
}

public struct Vector3
{
    public float X;
    public float Y;
    public float Z;

    public Vector3() { }
    public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

    public static Vector3 Zero => new(0f, 0f, 0f);
    public static Vector3 One => new(1f, 1f, 1f);
    public static Vector3 Up => new(0f, 1f, 0f);
    public static Vector3 Right => new(1f, 0f, 0f);
    public static Vector3 Back => new(0f, 0f, 1f);

    public float LengthSquared() => X * X + Y * Y + Z * Z;
    public float DistanceTo(Vector3 to) => MathF.Sqrt((to - this).LengthSquared());
    public float DistanceSquaredTo(Vector3 to) => (to - this).LengthSquared();

    public Vector3 Normalized()
    {
        float len = MathF.Sqrt(LengthSquared());
        return len == 0f ? new Vector3(0f, 0f, 0f) : new Vector3(X / len, Y / len, Z / len);
    }

    public static Vector3 operator +(Vector3 left, Vector3 right) => new(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
    public static Vector3 operator -(Vector3 left, Vector3 right) => new(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
    public static Vector3 operator -(Vector3 vec) => new(-vec.X, -vec.Y, -vec.Z);
    public static Vector3 operator *(Vector3 vec, float scale) => new(vec.X * scale, vec.Y * scale, vec.Z * scale);

    internal float Length() => MathF.Sqrt(LengthSquared());
    internal float Dot(Vector3 b) => X * b.X + Y * b.Y + Z * b.Z;
    internal Vector3 Cross(Vector3 b) => new(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
    internal float this[int i] => i == 0 ? X : i == 1 ? Y : Z;
    internal string Format() => $"({Fmt.F(X)}, {Fmt.F(Y)}, {Fmt.F(Z)})";
}

public struct Color
{
    public float R;
    public float G;
    public float B;
    public float A;

    public Color(float r, float g, float b, float a = 1f) { R = r; G = g; B = b; A = a; }

    public Color Darkened(float amount) => new(R * (1f - amount), G * (1f - amount), B * (1f - amount), A);
    public Color Lightened(float amount) => new(R + (1f - R) * amount, G + (1f - G) * amount, B + (1f - B) * amount, A);

    public static Color operator *(Color color, float scale) => new(color.R * scale, color.G * scale, color.B * scale, color.A * scale);
}

public static class Colors
{
    public static Color Black => new(0f, 0f, 0f);
    public static Color White => new(1f, 1f, 1f);
    public static Color Crimson => new(0.8627451f, 0.078431375f, 0.23529412f);
}

public struct Rect2
{
    public Vector2 Position { get; set; }
    public Vector2 Size { get; set; }

    public Rect2(Vector2 position, Vector2 size) { Position = position; Size = size; }
    public Rect2(float x, float y, float width, float height) : this(new Vector2(x, y), new Vector2(width, height)) { }

    public bool HasPoint(Vector2 point) =>
        point.X >= Position.X && point.Y >= Position.Y &&
        point.X < Position.X + Size.X && point.Y < Position.Y + Size.Y;

    public Rect2 Grow(float by) => new(Position.X - by, Position.Y - by, Size.X + by * 2f, Size.Y + by * 2f);
}

public struct Quaternion
{
    public float X;
    public float Y;
    public float Z;
    public float W;

    public Quaternion(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

    public Quaternion Normalized()
    {
        float len = MathF.Sqrt(X * X + Y * Y + Z * Z + W * W);
        // A zero quaternion normalizes to the identity here; Godot divides by the zero length
        // instead, so its result is not a usable rotation.
        return len == 0f ? new Quaternion(0f, 0f, 0f, 1f) : new Quaternion(X / len, Y / len, Z / len, W / len);
    }

    public static Vector3 operator *(Quaternion quaternion, Vector3 vector)
    {
        var u = new Vector3(quaternion.X, quaternion.Y, quaternion.Z);
        Vector3 uv = u.Cross(vector);
        return vector + uv * (2f * quaternion.W) + u.Cross(uv) * 2f;
    }
}

// Rows are kept as three vectors; X/Y/Z (only Z is public) are the columns, as in Godot.
public struct Basis
{
    internal Vector3 Row0;
    internal Vector3 Row1;
    internal Vector3 Row2;

    internal static Basis Identity => new(new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(0, 0, 1));

    internal Basis(Vector3 row0, Vector3 row1, Vector3 row2) { Row0 = row0; Row1 = row1; Row2 = row2; }

    public Basis(Quaternion quaternion)
    {
        Quaternion q = quaternion;
        float d = q.X * q.X + q.Y * q.Y + q.Z * q.Z + q.W * q.W;
        float s = d == 0f ? 0f : 2f / d;
        float xs = q.X * s, ys = q.Y * s, zs = q.Z * s;
        float wx = q.W * xs, wy = q.W * ys, wz = q.W * zs;
        float xx = q.X * xs, xy = q.X * ys, xz = q.X * zs;
        float yy = q.Y * ys, yz = q.Y * zs, zz = q.Z * zs;
        Row0 = new Vector3(1f - (yy + zz), xy - wz, xz + wy);
        Row1 = new Vector3(xy + wz, 1f - (xx + zz), yz - wx);
        Row2 = new Vector3(xz - wy, yz + wx, 1f - (xx + yy));
    }

    /// <summary>
    /// This stub normalizes the axis itself, so any non-zero axis gives a proper rotation and a
    /// zero axis gives the identity; Godot expects an already normalized axis and reports an error
    /// otherwise in debug builds.
    /// </summary>
    public Basis(Vector3 axis, float angle) => this = FromAxisAngle(axis, angle);

    public static Basis operator *(Basis left, Basis right) => left.Mul(right);

    public Vector3 Z
    {
        get => Column(2);
        set { Row0.Z = value.X; Row1.Z = value.Y; Row2.Z = value.Z; }
    }

    internal Vector3 Column(int i) => new(Row0[i], Row1[i], Row2[i]);

    internal static Basis FromColumns(Vector3 x, Vector3 y, Vector3 z) =>
        new(new Vector3(x.X, y.X, z.X), new Vector3(x.Y, y.Y, z.Y), new Vector3(x.Z, y.Z, z.Z));

    internal static Basis FromAxisAngle(Vector3 axis, float angle)
    {
        Vector3 a = axis.Normalized();
        float s = MathF.Sin(angle * 0.5f);
        return new Basis(new Quaternion(a.X * s, a.Y * s, a.Z * s, MathF.Cos(angle * 0.5f)));
    }

    // Godot's default rotation order YXZ: B = Ry * Rx * Rz.
    internal static Basis FromEuler(Vector3 e)
    {
        float cx = MathF.Cos(e.X), sx = MathF.Sin(e.X);
        float cy = MathF.Cos(e.Y), sy = MathF.Sin(e.Y);
        float cz = MathF.Cos(e.Z), sz = MathF.Sin(e.Z);
        var xm = new Basis(new Vector3(1, 0, 0), new Vector3(0, cx, -sx), new Vector3(0, sx, cx));
        var ym = new Basis(new Vector3(cy, 0, sy), new Vector3(0, 1, 0), new Vector3(-sy, 0, cy));
        var zm = new Basis(new Vector3(cz, -sz, 0), new Vector3(sz, cz, 0), new Vector3(0, 0, 1));
        return ym.Mul(xm).Mul(zm);
    }

    internal Vector3 GetEuler()
    {
        Basis m = Orthonormalized();
        float m12 = m.Row1.Z;
        if (m12 < 1f - 1e-6f)
        {
            if (m12 > -(1f - 1e-6f))
            {
                return new Vector3(MathF.Asin(-m12), MathF.Atan2(m.Row0.Z, m.Row2.Z), MathF.Atan2(m.Row1.X, m.Row1.Y));
            }
            return new Vector3(MathF.PI * 0.5f, MathF.Atan2(m.Row0.Y, m.Row0.X), 0f);
        }
        return new Vector3(-MathF.PI * 0.5f, -MathF.Atan2(m.Row0.Y, m.Row0.X), 0f);
    }

    public Quaternion GetRotationQuaternion()
    {
        Basis m = Orthonormalized();
        if (m.Determinant() < 0f) m = m.ScaledLocal(new Vector3(-1f, -1f, -1f));
        float m00 = m.Row0.X, m01 = m.Row0.Y, m02 = m.Row0.Z;
        float m10 = m.Row1.X, m11 = m.Row1.Y, m12 = m.Row1.Z;
        float m20 = m.Row2.X, m21 = m.Row2.Y, m22 = m.Row2.Z;
        float trace = m00 + m11 + m22;
        if (trace > 0f)
        {
            float s = MathF.Sqrt(trace + 1f) * 2f;
            return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25f * s);
        }
        if (m00 > m11 && m00 > m22)
        {
            float s = MathF.Sqrt(1f + m00 - m11 - m22) * 2f;
            return new Quaternion(0.25f * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
        }
        if (m11 > m22)
        {
            float s = MathF.Sqrt(1f + m11 - m00 - m22) * 2f;
            return new Quaternion((m01 + m10) / s, 0.25f * s, (m12 + m21) / s, (m02 - m20) / s);
        }
        float t = MathF.Sqrt(1f + m22 - m00 - m11) * 2f;
        return new Quaternion((m02 + m20) / t, (m12 + m21) / t, 0.25f * t, (m10 - m01) / t);
    }

    internal Basis Mul(Basis b) => new(
        b.Row0 * Row0.X + b.Row1 * Row0.Y + b.Row2 * Row0.Z,
        b.Row0 * Row1.X + b.Row1 * Row1.Y + b.Row2 * Row1.Z,
        b.Row0 * Row2.X + b.Row1 * Row2.Y + b.Row2 * Row2.Z);

    internal Vector3 Xform(Vector3 v) => new(Row0.Dot(v), Row1.Dot(v), Row2.Dot(v));

    internal Basis Transposed() => FromColumns(Row0, Row1, Row2);

    internal float Determinant() =>
        Row0.X * (Row1.Y * Row2.Z - Row2.Y * Row1.Z) -
        Row1.X * (Row0.Y * Row2.Z - Row2.Y * Row0.Z) +
        Row2.X * (Row0.Y * Row1.Z - Row1.Y * Row0.Z);

    internal Basis Inverse()
    {
        float det = Determinant();
        // A singular basis yields the identity here without any error; Godot reports the zero
        // determinant and leaves the basis as it was.
        if (det == 0f) return Identity;
        float inv = 1f / det;
        Vector3 a = Row0, b = Row1, c = Row2;
        return new Basis(
            new Vector3(b.Y * c.Z - b.Z * c.Y, a.Z * c.Y - a.Y * c.Z, a.Y * b.Z - a.Z * b.Y) * inv,
            new Vector3(b.Z * c.X - b.X * c.Z, a.X * c.Z - a.Z * c.X, a.Z * b.X - a.X * b.Z) * inv,
            new Vector3(b.X * c.Y - b.Y * c.X, a.Y * c.X - a.X * c.Y, a.X * b.Y - a.Y * b.X) * inv);
    }

    internal Basis Orthonormalized()
    {
        Vector3 x = Column(0), y = Column(1), z = Column(2);
        x = x.Normalized();
        y = (y - x * x.Dot(y)).Normalized();
        z = (z - x * x.Dot(z) - y * y.Dot(z)).Normalized();
        return FromColumns(x, y, z);
    }

    internal Vector3 GetScale()
    {
        float sign = Determinant() < 0f ? -1f : 1f;
        return new Vector3(Column(0).Length(), Column(1).Length(), Column(2).Length()) * sign;
    }

    internal Basis ScaledLocal(Vector3 s) => FromColumns(Column(0) * s.X, Column(1) * s.Y, Column(2) * s.Z);

    internal static Basis LookingAt(Vector3 target, Vector3 up)
    {
        // A zero target or up vector, or an up vector parallel to the target, gives zero columns
        // here without error; Godot reports an error and returns the identity.
        Vector3 vz = -target.Normalized();
        Vector3 vx = up.Cross(vz).Normalized();
        Vector3 vy = vz.Cross(vx);
        return FromColumns(vx, vy, vz);
    }
}

public struct Transform3D
{
    public Basis Basis;
    internal Vector3 Origin;

    internal static Transform3D Identity => new(Basis.Identity, Vector3.Zero);

    public Transform3D(Basis basis, Vector3 origin) { Basis = basis; Origin = origin; }

    internal Transform3D Mul(Transform3D t) => new(Basis.Mul(t.Basis), Basis.Xform(t.Origin) + Origin);
    internal Vector3 Xform(Vector3 v) => Basis.Xform(v) + Origin;

    internal Transform3D AffineInverse()
    {
        Basis inv = Basis.Inverse();
        return new Transform3D(inv, inv.Xform(-Origin));
    }
}

public static class Mathf
{
    public const float Pi = 3.1415927f;
    public const float Tau = 6.2831855f;

    public static float Sin(float s) => MathF.Sin(s);
    public static float Cos(float s) => MathF.Cos(s);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Min(float a, float b) => a < b ? a : b;
    public static float Max(float a, float b) => a > b ? a : b;
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    public static float DegToRad(float deg) => deg * (Pi / 180f);
    public static float Lerp(float from, float to, float weight) => from + (to - from) * weight;
    public static float LinearToDb(float linear) => MathF.Log(linear) * 8.685889638065037f;
    public static float MoveToward(float from, float to, float delta) =>
        MathF.Abs(to - from) <= delta ? to : from + MathF.Sign(to - from) * delta;

    public static float LerpAngle(float from, float to, float weight)
    {
        float difference = (to - from) % Tau;
        float distance = (2f * difference % Tau) - difference;
        return from + distance * weight;
    }
}

internal static class Fmt
{
    internal static string F(float v) => v.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture);
}
