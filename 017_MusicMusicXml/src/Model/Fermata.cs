/*
 * Holds a fermata's type and length; CopyTo copies both and is visible only inside this assembly.
 */
using Music.MusicXml.Enums;

namespace Music.MusicXml.Model
{
    public class Fermata
    {
        public FermataType Type { get; set; }
        public float Length { get; set; }
        internal static void CopyTo(Fermata src, Fermata dst)
        {
            dst.Type = src.Type;
            dst.Length = src.Length;
        }
    }
}
