/*
 * Font settings default to FreeSerif at size 11.
 */
namespace Music.MusicXml.Model
{
    public class FontStyle
    {
        public string FontFamily { get; set; } = "FreeSerif";
        public int FontSize { get; set; } = 11;
    }
}
