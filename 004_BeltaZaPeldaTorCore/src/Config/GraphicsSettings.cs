/*
 * Declares the colorblindness filter, window display mode and font size enums; each one's zero
 * value (None, Windowed, Small) is its default.
 */
namespace BeltaZa.PeldaTor.Core.Config;

public enum ColorblindnessFilter
{
    None = 0,
    Deuteranopia = 1,
    Protanopia = 2,
    Tritanopia = 3
}

public enum WindowDisplayMode
{
    Windowed = 0,
    Borderless = 1,
    Fullscreen = 2
}

public enum FontSizePreset
{
    Small = 0,
    Medium = 1,
    Large = 2,
    ExtraLarge = 3
}
