using System.Runtime.CompilerServices;

namespace BeltaZa.Framework.Math;

/// <summary>
/// Readonly record struct representing a normalized RGBA color value space in range [0.0, 1.0].
/// Designed to be free of System.Drawing.Color dependencies.
/// </summary>
/// <param name="R">Normalized red chromatic component.</param>
/// <param name="G">Normalized green chromatic component.</param>
/// <param name="B">Normalized blue chromatic component.</param>
/// <param name="A">Normalized alpha opacity component.</param>
public readonly record struct RgbaColor(float R, float G, float B, float A = 1.0f)
{
    /// <summary>
    /// Interpolates linearly between two normalized colors by factor alpha [0.0, 1.0].
    /// </summary>
    /// <param name="a">Start color space value.</param>
    /// <param name="b">End color space value.</param>
    /// <param name="t">Interpolation blend factor [0.0, 1.0].</param>
    /// <returns>Interpolated normalized color value.</returns>
    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static RgbaColor Lerp(in RgbaColor a, in RgbaColor b, float t)
    {
        // The factor is clamped but the components are not. Inputs within [0, 1] keep the result
        // within [0, 1].
        float clampedT = System.Math.Clamp(t, 0.0f, 1.0f);
        return new RgbaColor(
            a.R + (b.R - a.R) * clampedT,
            a.G + (b.G - a.G) * clampedT,
            a.B + (b.B - a.B) * clampedT,
            a.A + (b.A - a.A) * clampedT);
    }

    // --- Immersive Guard Normalized Color Presets ---
    public static readonly RgbaColor CrimsonRed = new(1.000f, 0.231f, 0.188f, 1.0f); // #FF3B30
    /// <summary>
    /// Components are the hex bytes divided by 255 and rounded to three places. Example: 0xD9 =
    /// 217, and 217 / 255 = 0.851.
    /// </summary>
    public static readonly RgbaColor ShimmeringGold = new(1.000f, 0.851f, 0.200f, 1.0f); // #FFD933
    public static readonly RgbaColor DirectorateCyan = new(0.000f, 0.941f, 1.000f, 1.0f); // #00F0FF
    public static readonly RgbaColor TacticalSilverWhite = new(0.878f, 0.902f, 0.929f, 1.0f); // #E0E6ED
    public static readonly RgbaColor HostileOrangeRed = new(1.000f, 0.341f, 0.133f, 1.0f); // #FF5722
    public static readonly RgbaColor TrivialGrey = new(0.557f, 0.600f, 0.643f, 1.0f); // #8E99A4
    public static readonly RgbaColor EasyEmerald = new(0.000f, 0.902f, 0.463f, 1.0f); // #00E676
    public static readonly RgbaColor EvenMatchYellow = new(1.000f, 0.918f, 0.000f, 1.0f); // #FFEA00
    public static readonly RgbaColor HazardousAmberOrange = new(1.000f, 0.569f, 0.000f, 1.0f); // #FF9100
    public static readonly RgbaColor LethalSkullCrimson = new(1.000f, 0.090f, 0.267f, 1.0f); // #FF1744
    /// <summary>
    /// This is the only preset that is not fully opaque. Lerping toward it also blends alpha.
    /// </summary>
    public static readonly RgbaColor DeepNavy = new(0.039f, 0.078f, 0.141f, 0.9f); // #0A1424 with alpha 0.9
    public static readonly RgbaColor WarmAmber = new(1.000f, 0.722f, 0.180f, 1.0f); // #FFB82E
}
