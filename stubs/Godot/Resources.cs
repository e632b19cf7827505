// Stand-in for the Godot engine (not the engine's code): meshes, materials, environment, styles,
// fonts, images and textures as plain data (nothing is rendered), and the display and rendering
// server settings the client changes.
namespace Godot;

public class Mesh : Resource
{
    public enum PrimitiveType { Points, Lines, LineStrip, Triangles, TriangleStrip }
}

public class PrimitiveMesh : Mesh
{
    public Material? Material { get; set; }
}

public class BoxMesh : PrimitiveMesh
{
    public BoxMesh() { }

    public Vector3 Size { get; set; } = new(1f, 1f, 1f);
}

public class PrismMesh : PrimitiveMesh
{
    public PrismMesh() { }

    public Vector3 Size { get; set; } = new(1f, 1f, 1f);
}

public class CylinderMesh : PrimitiveMesh
{
    public CylinderMesh() { }

    public float TopRadius { get; set; } = 0.5f;
    public float BottomRadius { get; set; } = 0.5f;
    public float Height { get; set; } = 2f;
    public int RadialSegments { get; set; } = 64;
}

public class SphereMesh : PrimitiveMesh
{
    public SphereMesh() { }

    public float Radius { get; set; } = 0.5f;
    public float Height { get; set; } = 1f;
    public int RadialSegments { get; set; } = 64;
    public int Rings { get; set; } = 32;
}

public class TorusMesh : PrimitiveMesh
{
    public TorusMesh() { }

    public float InnerRadius { get; set; } = 0.5f;
    public float OuterRadius { get; set; } = 1f;
    public int Rings { get; set; } = 64;
    public int RingSegments { get; set; } = 32;
}

public class PlaneMesh : PrimitiveMesh
{
    public Vector2 Size { get; set; } = new(2f, 2f);
}

public class QuadMesh : PlaneMesh
{
    public QuadMesh() { Size = new Vector2(1f, 1f); }
}

public class ImmediateMesh : Mesh
{
    private readonly List<Vector3> _building = new();

    public ImmediateMesh() { }

    // The vertices of the surfaces ended since the last ClearSurfaces, as the renderer would draw them.
    public List<Vector3> Vertices { get; } = new();

    public void ClearSurfaces() => Vertices.Clear();

    /// <summary>
    /// The primitive type and material are ignored, and SurfaceEnd appends to one flat vertex list,
    /// where Godot keeps each surface apart with its own primitive and material.
    /// </summary>
    public void SurfaceBegin(PrimitiveType primitive, Material? material = null) => _building.Clear();

    public void SurfaceAddVertex(Vector3 vertex) => _building.Add(vertex);

    public void SurfaceEnd()
    {
        Vertices.AddRange(_building);
        _building.Clear();
    }
}

public class Material : Resource { }

public class BaseMaterial3D : Material
{
    public enum BillboardModeEnum { Enabled = 1 }
    public enum CullModeEnum { Disabled = 2 }
    public enum DistanceFadeModeEnum { PixelAlpha = 1 }
    public enum ShadingModeEnum { Unshaded = 0, PerPixel = 1 }
    public enum TransparencyEnum { Alpha = 1 }

    public Color AlbedoColor { get; set; } = new(1f, 1f, 1f, 1f);
    public float Metallic { get; set; }
    public float Roughness { get; set; } = 1f;
    public bool EmissionEnabled { get; set; }
    public Color Emission { get; set; } = new(0f, 0f, 0f, 1f);
    public float EmissionEnergyMultiplier { get; set; } = 1f;
    public ShadingModeEnum ShadingMode { get; set; } = ShadingModeEnum.PerPixel;
    public TransparencyEnum Transparency { get; set; }
    public CullModeEnum CullMode { get; set; }
    public bool ProximityFadeEnabled { get; set; }
    public float ProximityFadeDistance { get; set; } = 1f;
    public DistanceFadeModeEnum DistanceFadeMode { get; set; }
    public float DistanceFadeMinDistance { get; set; }
    public float DistanceFadeMaxDistance { get; set; } = 10f;
}

public class StandardMaterial3D : BaseMaterial3D
{
    public StandardMaterial3D() { }
}

public class Shader : Resource { }

public class ShaderMaterial : Material
{
    internal readonly Dictionary<string, Variant> Parameters = new();

    public ShaderMaterial() { }

    public Shader? Shader { get; set; }

    public void SetShaderParameter(StringName param, Variant value) => Parameters[param.Text] = value;
}

public class ParticleProcessMaterial : Material
{
    public enum EmissionShapeEnum { Box = 3 }

    public ParticleProcessMaterial() { }

    public Color Color { get; set; } = new(1f, 1f, 1f, 1f);
    public float InitialVelocityMin { get; set; }
    public float InitialVelocityMax { get; set; }
    public float ScaleMin { get; set; } = 1f;
    public float ScaleMax { get; set; } = 1f;
    public EmissionShapeEnum EmissionShape { get; set; }
    public Vector3 EmissionBoxExtents { get; set; } = new(1f, 1f, 1f);
    public Vector3 Gravity { get; set; } = new(0f, -9.8f, 0f);
}

public class ProceduralSkyMaterial : Material
{
    public ProceduralSkyMaterial() { }

    public Color SkyTopColor { get; set; } = new(0.385f, 0.454f, 0.55f);
    public Color SkyHorizonColor { get; set; } = new(0.646f, 0.656f, 0.67f);
    public Color GroundBottomColor { get; set; } = new(0.2f, 0.169f, 0.133f);
    public Color GroundHorizonColor { get; set; } = new(0.646f, 0.656f, 0.67f);
}

public class Sky : Resource
{
    public Sky() { }

    public Material? SkyMaterial { get; set; }
}

public class Environment : Resource
{
    public enum AmbientSource { Sky = 3 }
    public enum BGMode { Sky = 2 }

    public Environment() { }

    public BGMode BackgroundMode { get; set; }
    public Sky? Sky { get; set; }
    public AmbientSource AmbientLightSource { get; set; }
    public float AmbientLightEnergy { get; set; } = 1f;
    public bool GlowEnabled { get; set; }
    public float GlowIntensity { get; set; } = 0.8f;
}

public class StyleBox : Resource
{
    /// <summary>
    /// This stub keeps one margin for all four sides, where Godot keeps a separate content margin
    /// for each side.
    /// </summary>
    internal float ContentMargin;

    public void SetContentMarginAll(float offset) => ContentMargin = offset;
}

public class StyleBoxFlat : StyleBox
{
    public StyleBoxFlat() { }

    public Color BgColor { get; set; } = new(0.6f, 0.6f, 0.6f, 1f);
    public Color BorderColor { get; set; } = new(0.8f, 0.8f, 0.8f, 1f);
    public int BorderWidthLeft { get; set; }
    public int BorderWidthTop { get; set; }
    public int BorderWidthRight { get; set; }
    public int BorderWidthBottom { get; set; }
    public int CornerRadiusTopLeft { get; set; }
    public int CornerRadiusTopRight { get; set; }
    public int CornerRadiusBottomRight { get; set; }
    public int CornerRadiusBottomLeft { get; set; }

    public void SetBorderWidthAll(int width) => BorderWidthLeft = BorderWidthTop = BorderWidthRight = BorderWidthBottom = width;
    public void SetCornerRadiusAll(int radius) => CornerRadiusTopLeft = CornerRadiusTopRight = CornerRadiusBottomRight = CornerRadiusBottomLeft = radius;
}

// A monospaced metric: each character is 0.6 of the font size wide, a line is the font size high.
public class Font : Resource
{
    public Vector2 GetStringSize(string text, HorizontalAlignment alignment = HorizontalAlignment.Left, float width = -1f, int fontSize = 16,
        TextServer.JustificationFlag justificationFlags = TextServer.JustificationFlag.Kashida | TextServer.JustificationFlag.WordBound,
        TextServer.Direction direction = TextServer.Direction.Auto, TextServer.Orientation orientation = TextServer.Orientation.Horizontal)
        => new((text?.Length ?? 0) * fontSize * 0.6f, fontSize);
}

public static class ThemeDB
{
    public static Font FallbackFont { get; set; } = new();
}

public class Texture : Resource { }

public class Texture2D : Texture { }

public class ImageTexture : Texture2D
{
    internal Image? Image;

    /// <summary>
    /// Keeps the Image object itself, so later SetPixel calls on that image show through this
    /// texture; in Godot the texture takes the image's data when it is created and needs an update
    /// call to change.
    /// </summary>
    public static ImageTexture CreateFromImage(Image image) => new() { Image = image };
}

public class Image : Resource
{
    public enum Format { Rgba8 = 5 }

    internal int Width;
    internal int Height;
    internal Color[] Pixels = System.Array.Empty<Color>();

    /// <summary>
    /// useMipmaps and format are ignored, and every pixel is stored as a Color.
    /// </summary>
    public static Image CreateEmpty(int width, int height, bool useMipmaps, Format format) =>
        new() { Width = width, Height = height, Pixels = new Color[Math.Max(0, width * height)] };

    public void SetPixel(int x, int y, Color color)
    {
        if (x < 0 || y < 0 || x >= Width || y >= Height) { GD.PushError($"SetPixel: ({x}, {y}) is out of bounds ({Width}x{Height})."); return; }
        Pixels[y * Width + x] = color;
    }
}

public static class DisplayServer
{
    public enum VSyncMode { Disabled = 0, Enabled = 1 }
    public enum WindowFlags { Borderless = 1 }
    public enum WindowMode { Windowed = 0, Fullscreen = 3, ExclusiveFullscreen = 4 }

    /// <summary>
    /// Window mode, vsync and flags are only stored and read back, so nothing changes on screen,
    /// and WindowSize starts at a fixed 1920x1080 instead of the real window size.
    /// </summary>
    private static WindowMode _mode = WindowMode.Windowed;
    private static VSyncMode _vsync = VSyncMode.Enabled;
    private static readonly HashSet<WindowFlags> Flags = new();
    internal static Vector2I WindowSize = new(1920, 1080);

    public static WindowMode WindowGetMode(int windowId = 0) => _mode;
    public static void WindowSetMode(WindowMode mode, int windowId = 0) => _mode = mode;
    public static VSyncMode WindowGetVsyncMode(int windowId = 0) => _vsync;
    public static void WindowSetVsyncMode(VSyncMode vsyncMode, int windowId = 0) => _vsync = vsyncMode;
    public static bool WindowGetFlag(WindowFlags flag, int windowId = 0) => Flags.Contains(flag);
    public static void WindowSetSize(Vector2I size, int windowId = 0) => WindowSize = size;

    public static void WindowSetFlag(WindowFlags flag, bool enabled, int windowId = 0)
    {
        if (enabled) Flags.Add(flag);
        else Flags.Remove(flag);
    }
}

public static class RenderingServer
{
    internal static (int Size, bool Is16Bits) DirectionalShadowAtlas = (4096, true);

    /// <summary>
    /// Only records the setting; this stub has no shadow atlas.
    /// </summary>
    public static void DirectionalShadowAtlasSetSize(int size, bool is16Bits) => DirectionalShadowAtlas = (size, is16Bits);
}
