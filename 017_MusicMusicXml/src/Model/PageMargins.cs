/*
 * Holds four page margin values, each with a preset default; the bottom default is larger than the
 * other three.
 */
namespace Music.MusicXml.Model
{
    public class PageMargins
    {
        public double LeftMargin { get; set; } = 56.6893;

        public double RightMargin { get; set; } = 56.6893;

        public double TopMargin { get; set; } = 56.6893;

        public double BottomMargin { get; set; } = 113.379;

    }
}
