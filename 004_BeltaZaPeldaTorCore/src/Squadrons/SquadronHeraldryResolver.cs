/*
 * Packs an insignia into one 64-bit code and back. Shape and pattern take four bits each, scale
 * eight bits, and each of the three colours 16 bits in RGB565. Alpha is therefore dropped and
 * colours return only approximately, and decoding always sets alpha to opaque.
 */
namespace BeltaZa.PeldaTor.Core.Squadrons
{
    public static class SquadronHeraldryResolver
    {
        public static ulong EncodeCompactCode(in SquadronInsignia insignia)
        {
            // Enum values above 15 are cut to their low four bits, so they do not survive a round
            // trip.
            ulong shapeBits = (ulong)((int)insignia.Shape & 0x0F);
            ulong patternBits = (ulong)((int)insignia.Pattern & 0x0F) << 4;
            ulong scaleBits = (ulong)insignia.ScalePercent << 8;

            ulong primaryBits = (ulong)PackRgbaToRgb565(insignia.PrimaryColorRgba) << 16;
            ulong secondaryBits = (ulong)PackRgbaToRgb565(insignia.SecondaryColorRgba) << 32;
            ulong accentBits = (ulong)PackRgbaToRgb565(insignia.AccentColorRgba) << 48;

            return shapeBits | patternBits | scaleBits | primaryBits | secondaryBits | accentBits;
        }

        public static SquadronInsignia DecodeCompactCode(ulong code)
        {
            var shape = (InsigniaShapeKind)(code & 0x0F);
            var pattern = (InsigniaPatternKind)((code >> 4) & 0x0F);
            byte scale = (byte)((code >> 8) & 0xFF);
            // A stored scale of zero decodes as 100, so an insignia encoded with ScalePercent 0
            // comes back with 100.
            if (scale == 0) scale = 100; // Default scale fallback

            ushort primaryBits = (ushort)((code >> 16) & 0xFFFF);
            ushort secondaryBits = (ushort)((code >> 32) & 0xFFFF);
            ushort accentBits = (ushort)((code >> 48) & 0xFFFF);

            uint primaryColor = UnpackRgb565ToRgba(primaryBits);
            uint secondaryColor = UnpackRgb565ToRgba(secondaryBits);
            uint accentColor = UnpackRgb565ToRgba(accentBits);

            return new SquadronInsignia(shape, pattern, primaryColor, secondaryColor, accentColor, scale);
        }

        public static ushort PackRgbaToRgb565(uint rgba)
        {
            uint r = (rgba >> 24) & 0xFF;
            uint g = (rgba >> 16) & 0xFF;
            uint b = (rgba >> 8) & 0xFF;

            // Scales each 8-bit channel down to 5 or 6 bits, rounding to nearest; red 128 gives
            // (128*31+127)/255 = 16.
            uint r5 = (r * 31 + 127) / 255;
            uint g6 = (g * 63 + 127) / 255;
            uint b5 = (b * 31 + 127) / 255;

            return (ushort)((r5 << 11) | (g6 << 5) | b5);
        }

        public static uint UnpackRgb565ToRgba(ushort rgb565)
        {
            uint r5 = (uint)((rgb565 >> 11) & 0x1F);
            uint g6 = (uint)((rgb565 >> 5) & 0x3F);
            uint b5 = (uint)(rgb565 & 0x1F);

            // Widens back to 8 bits with rounding; red 16 gives (16*255+15)/31 = 132, not the
            // original 128.
            uint r = (r5 * 255 + 15) / 31;
            uint g = (g6 * 255 + 31) / 63;
            uint b = (b5 * 255 + 15) / 31;

            return (r << 24) | (g << 16) | (b << 8) | 0xFF;
        }
    }
}
