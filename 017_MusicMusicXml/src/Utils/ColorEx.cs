/*
 * Packs an ARGB color into one int with alpha in the top byte and recovers each channel by
 * shifting and masking.
 */
namespace Music.MusicXml.Utils
{
    public class ColorEx
    {
        public const string BlackRgb = "#000000";

        public int Raw { get; set; }

        public byte A { get { return (byte)((Raw >> 24) & 0xff); } }
        public byte R { get { return (byte)((Raw >> 16) & 0xff); } }
        public byte G { get { return (byte)((Raw >> 8) & 0xff); } }
        public byte B { get { return (byte)(Raw & 0xff); } }

        public ColorEx(byte r, byte g, byte b, byte a = 0xff)
        {
            // Default alpha 0xff lands in the sign bit, so Raw is negative for opaque colors,
            // while the masks still return A as 255.
            Raw = (a << 24) | (r << 16) | (g << 8) | b;
        }
    }
}
