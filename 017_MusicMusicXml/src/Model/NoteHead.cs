/*
 * Describes a notehead by three string settings (type, filled and parentheses), all empty by
 * default. CopyTo leaves dst unchanged when src is null, and Clone returns a new instance filled
 * through CopyTo.
 */
using System;

namespace Music.MusicXml.Model
{
    public class NoteHead
    {
        public string Type  { get; set; }

        public string Filled { get; set; }

        public string Parentheses { get; set; }

        public NoteHead()
        {
            Type = String.Empty;
            Filled = String.Empty;
            Parentheses = String.Empty;

        }

        public static void CopyTo(NoteHead src,NoteHead dst)
        {
            if (src == null) return;

            dst.Type = src.Type;
            dst.Filled = src.Filled;
            dst.Parentheses = src.Parentheses;
        }

        public NoteHead Clone()
        {
            var dst = new NoteHead();
            CopyTo(this, dst);

            return dst;
        }
    }
}
