/*
 * Holds a forward duration, 0 by default, with copy and clone helpers.
 */
namespace Music.MusicXml.Model
{
    public class Forward
    {
        public int Duration { get; set; }

        public Forward()
        {
            Duration = 0;
        }

        public static void CopyTo(Forward src, Forward dst)
        {
            // With a null source, dst keeps its current duration.
            if(src == null) { return; }
            dst.Duration = src.Duration;
        }
        public Forward Clone()
        {
            var result = new Forward();
            CopyTo(this, result);
            return result;
        }
    }
}
