/*
 * Paints a 64×64 RGBA texture for a squadron insignia. It fills every pixel with a two-colour
 * background pattern, then draws an emblem shape in the accent colour over the central 48×48 area.
 * Each pattern and shape is a per-pixel integer test on coordinates relative to the centre (32,
 * 32). Drawing the emblem second is what lets it cover the background.
 */
using BeltaZa.PeldaTor.Core.Squadrons;
using Godot;
using Godot.Collections;

namespace BeltaZa.PeldaTor.Client.Visuals;

/// <summary>
/// Generates procedural decal background and foreground textures from integer patterns/shapes.
/// Implements Section 4.1 procedural tactical decal texture synthesis.
/// </summary>
public static class SquadronInsigniaTextureGenerator
{
    /// <summary>
    /// The pattern and shape constants (stripe columns, radius 24, the 8..56 emblem bounds) all
    /// assume this size of 64.
    /// </summary>
    private const int TextureSize = 64;

    public static ImageTexture GenerateTexture(in SquadronInsignia insignia)
    {
        Color pri = RgbaToColor(insignia.PrimaryColorRgba);
        Color sec = RgbaToColor(insignia.SecondaryColorRgba);
        Color accent = RgbaToColor(insignia.AccentColorRgba);

        // The image starts empty; the background pass then writes every pixel, so no pixel keeps
        // an unset value.
        var img = Image.CreateEmpty(TextureSize, TextureSize, false, Image.Format.Rgba8);
        
        // 1. Render background pattern
        RenderBackgroundPattern(img, insignia.Pattern, pri, sec);

        // 2. Render foreground accent shape
        RenderEmblemShape(img, insignia.Shape, accent);

        return ImageTexture.CreateFromImage(img);
    }

    private static void RenderBackgroundPattern(Image img, InsigniaPatternKind pattern, Color pri, Color sec)
    {
        for (int x = 0; x < TextureSize; x++)
        {
            for (int y = 0; y < TextureSize; y++)
            {
                Color col;
                switch (pattern)
                {
                    case InsigniaPatternKind.DualStripe:
                        // Two 7-pixel vertical stripes in the secondary colour, at columns 20–26
                        // and 38–44.
                        col = (x >= 20 && x <= 26) || (x >= 38 && x <= 44) ? sec : pri;
                        break;
                    case InsigniaPatternKind.DiagonalSplit:
                        // The upper-left triangle, where x + y < 64, gets the primary colour; for
                        // example (10, 53) is primary and (10, 54) is secondary.
                        col = (x + y) < TextureSize ? pri : sec;
                        break;
                    case InsigniaPatternKind.Checkerboard:
                        // 16-pixel cells, giving a 4×4 checkerboard; cell (0, 0) is primary.
                        col = ((x / 16) + (y / 16)) % 2 == 0 ? pri : sec;
                        break;
                    case InsigniaPatternKind.RadialBurst:
                        int dx = x - 32, dy = y - 32;
                        // 576 is 24², so a circle of radius 24 around the centre is secondary and
                        // the corners are primary.
                        col = dx * dx + dy * dy < 576 ? sec : pri;
                        break;
                    default: // Solid
                        col = pri;
                        break;
                }
                img.SetPixel(x, y, col);
            }
        }
    }

    private static void RenderEmblemShape(Image img, InsigniaShapeKind shape, Color accent)
    {
        // dx is mirrored with Abs, so each shape is symmetric left to right; py keeps its sign,
        // and y grows downward in the image.
        int cx = 32, cy = 32;
        for (int x = 8; x < 56; x++)
        {
            for (int y = 8; y < 56; y++)
            {
                int dx = System.Math.Abs(x - cx);
                int py = y - cy;

                bool on;
                switch (shape)
                {
                    case InsigniaShapeKind.Chevron:
                        // The pixel is on when dx ≈ py, which gives a V opening toward larger y, 7
                        // pixels thick, for py between -3 and 12.
                        on = py >= -12 && py <= 12 && System.Math.Abs(dx - py) <= 3;
                        break;
                    case InsigniaShapeKind.HexShield:
                        // A box 36 wide and 40 tall with its corners cut by dx + |py| ≤ 28; at dx
                        // = 18 only |py| ≤ 10 stays on.
                        on = dx <= 18 && System.Math.Abs(py) <= 20 && (dx + System.Math.Abs(py) <= 28);
                        break;
                    case InsigniaShapeKind.Star:
                        // The pixel is on when dx ≈ 2·py, between 4 and 24 from centre, which
                        // gives two mirrored slanted strokes within rows -6..6.
                        on = py >= -6 && py <= 6 && dx >= 4 && dx <= 24 && System.Math.Abs(dx - (py * 2)) <= 3;
                        break;
                    case InsigniaShapeKind.Crosshair:
                        on = (dx == 0 && System.Math.Abs(py) <= 20) || (py == 0 && dx <= 20) || (System.Math.Abs((dx * dx) + (py * py) - 144) <= 18);
                        break;
                    case InsigniaShapeKind.Wings:
                        // && binds tighter than ||, so this is three cases: a vertical bar, a
                        // horizontal bar, and an X with arms out to 12.
                        on = dx <= 4 && System.Math.Abs(py) <= 18 || System.Math.Abs(py) <= 4 && dx <= 18 || (System.Math.Abs(dx - System.Math.Abs(py)) <= 2 && dx <= 12);
                        break;
                    case InsigniaShapeKind.Falcon:
                        // A disk of radius about 11 (√120) centred 4 pixels above the middle, plus
                        // a 17-wide bar in rows py 7..13.
                        on = (dx * dx + (py + 4) * (py + 4)) <= 120 || (System.Math.Abs(py - 10) <= 3 && dx <= 8);
                        break;
                    default: // FlamingoSigil
                        // Any other shape value lands here. It draws both diagonals, dx ≈ py and
                        // dx ≈ -py, which overlap into an X-like mark within rows -10..10.
                        on = py >= -10 && py <= 10 && (System.Math.Abs(dx - py) <= 4 || System.Math.Abs(dx + py) <= 4);
                        break;
                }

                if (on)
                {
                    img.SetPixel(x, y, accent);
                }
            }
        }
    }

    /// <summary>
    /// Reads the uint as 0xRRGGBBAA, one byte per channel, scaled to 0..1; for example 0xFF000080
    /// gives red 1, green 0, blue 0 and alpha 128/255 ≈ 0.5.
    /// </summary>
    private static Color RgbaToColor(uint rgba)
    {
        float r = ((rgba >> 24) & 0xFF) / 255f;
        float g = ((rgba >> 16) & 0xFF) / 255f;
        float b = ((rgba >> 8) & 0xFF) / 255f;
        float a = (rgba & 0xFF) / 255f;
        return new Color(r, g, b, a);
    }
}
