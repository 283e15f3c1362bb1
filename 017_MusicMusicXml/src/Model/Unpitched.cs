/*
 * Holds the step, alteration and octave of an unpitched note, with a field copy that ignores a
 * null source and a clone built on it.
 */
namespace Music.MusicXml.Model
{
    public class Unpitched
    {
        public string Step { get; set; }
        public int Alter { get; set; }
        public int Octave { get; set; }

        public Unpitched()
        {
            Step = string.Empty;
            // Alter and Octave start at -1 rather than 0, so a default instance is distinct from
            // octave 0 with no alteration.
            Alter = -1;
            Octave = -1;
        }

        public static void CopyTo(Unpitched src, Unpitched dst)
        {
            if (src == null)
            {
                return;
            }

            dst.Step = src.Step;
            dst.Alter = src.Alter;
            dst.Octave = src.Octave;
        }

        public Unpitched Clone()
        {
            var ret = new Unpitched();
            CopyTo(this, ret);
            return ret;
        }
    }
}
