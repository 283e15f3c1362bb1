/*
 * Holds one lyric syllable attached to a note: its number, syllabic position and text. These
 * default to number "0", empty text and Syllabic.None. CopyTo copies all three fields, and Clone
 * builds a new lyric through it.
 */
using Music.MusicXml.Enums;

namespace Music.MusicXml.Model
{
    public class MusicXmlLyric
    {
        public string Number  { get; set; }

        public Syllabic Syllabic { get; set; }

        public string Text { get; set; }

        public MusicXmlLyric()
        {
            Number = "0";
            Text = string.Empty;
            Syllabic = Syllabic.None;
        }

        public static void CopyTo(MusicXmlLyric src,MusicXmlLyric dst)
        {
            dst.Number = src.Number;
            dst.Text = src.Text;
            dst.Syllabic= src.Syllabic;
        }

        public MusicXmlLyric Clone()
        {
            var dst = new MusicXmlLyric();
            CopyTo(this,dst);
            return dst;
        }
    }
}
