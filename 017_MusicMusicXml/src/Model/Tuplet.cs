/*
 * Stores tuplet notation attributes as four strings and a number, with a copy helper and a clone
 * that duplicate every field.
 */
namespace Music.MusicXml.Model
{
    public class Tuplet
    {
        public string Type { get; set; }
        public int Number { get; set; }
        public string Bracket { get; set; }
        public string Position { get; set; }
        public string Placement { get; set; }

        public Tuplet()
        {
            Type = string.Empty;
            // Defaults are -1 for Number and empty strings for the text attributes, so a new
            // instance holds no null strings.
            Number = -1;
            Bracket = string.Empty;
            Position = string.Empty;
            Placement = string.Empty;
        }

        public static void CopyTo(Tuplet src, Tuplet dst)
        {
            // A null source leaves dst unchanged; a null dst with a non-null source throws on the
            // first assignment.
            if (src == null)
            {
                return;
            }

            dst.Type = src.Type;
            dst.Number = src.Number;
            dst.Bracket = src.Bracket;
            dst.Position = src.Position;
            dst.Placement = src.Placement;
        }

        public Tuplet Clone()
        {
            var ret = new Tuplet();
            CopyTo(this, ret);
            return ret;
        }
    }
}
