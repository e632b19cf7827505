/*
 * Describes a squadron emblem as a shape, a pattern, three colours and a scale, and offers two
 * preset emblems.
 */
namespace BeltaZa.PeldaTor.Core.Squadrons
{
    /// <summary>
    /// Colours are 32-bit RGBA with red in the highest byte and alpha in the lowest, the layout
    /// SquadronHeraldryResolver reads; ScalePercent, being a byte, ranges 0 to 255.
    /// </summary>
    public readonly record struct SquadronInsignia(
        InsigniaShapeKind Shape,
        InsigniaPatternKind Pattern,
        uint PrimaryColorRgba,
        uint SecondaryColorRgba,
        uint AccentColorRgba,
        byte ScalePercent)
    {
        public const uint DefaultCyanRgba = 0x00F0FFFF;
        public const uint DefaultNavyRgba = 0x0A1424FF;
        public const uint DefaultAmberRgba = 0xFFB82EFF;
        public const uint DefaultCrimsonRgba = 0xE02828FF;
        public const uint DefaultWhiteRgba = 0xFFFFFFFF;

        /// <summary>
        /// Both presets share the white accent and a scale of 100.
        /// </summary>
        public static SquadronInsignia CreateDirectorateDefault() => new(
            InsigniaShapeKind.Falcon,
            InsigniaPatternKind.DualStripe,
            PrimaryColorRgba: DefaultNavyRgba,
            SecondaryColorRgba: DefaultCyanRgba,
            AccentColorRgba: DefaultWhiteRgba,
            ScalePercent: 100);

        public static SquadronInsignia CreateSyndicateDefault() => new(
            InsigniaShapeKind.Skull,
            InsigniaPatternKind.Checkerboard,
            PrimaryColorRgba: DefaultCrimsonRgba,
            SecondaryColorRgba: DefaultAmberRgba,
            AccentColorRgba: DefaultWhiteRgba,
            ScalePercent: 100);
    }
}
