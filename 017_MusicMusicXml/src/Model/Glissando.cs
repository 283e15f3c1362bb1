/*
 * Holds a glissando's type string and number, with copy and clone helpers.
 */
namespace Music.MusicXml.Model
{
    public class Glissando
    {
        public string Type { get; set; }
        public int Number { get; set; }

        public Glissando()
        {
            Type = string.Empty;
            // Number starts at -1 and Type starts empty, and CopyTo with a null source leaves both
            // unchanged.
            Number = -1;
        }

        public static void CopyTo(Glissando src, Glissando dst)
        {
            if(src == null) { return; }
            dst.Type = src.Type;
            dst.Number = src.Number;
        }
        public Glissando Clone()
        {
            var result = new Glissando();
            CopyTo(this, result);
            return result;
        }
    }
}
