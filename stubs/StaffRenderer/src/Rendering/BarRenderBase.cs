// Stand-in for the staff renderer's bar: one bar of one staff and the box it is drawn in.
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Music.MusicXml.Model;

namespace Music.MusicXml.GdiRender.Rendering
{
    public class BarRenderBase
    {
        public BarRenderBase(Bar bar, RectangleF bounds)
        {
            Bar = bar;
            Bounds = bounds;
        }

        /// <summary>
        /// The bar of the score that this box shows.
        /// </summary>
        public Bar Bar { get; }

        /// <summary>
        /// Where the bar is drawn, in pixels of the rendered image.
        /// </summary>
        public RectangleF Bounds { get; }

        /// <summary>
        /// The beat of the first voice whose time span lies under the point, or null.
        /// </summary>
        public Beat HitTestBeat(float x, float y)
        {
            return BeatBoxes().FirstOrDefault(b => b.Box.Contains(x, y)).Beat;
        }

        /// <summary>
        /// Each beat of the first voice with its part of the box: the box's width stands for the
        /// bar's time length, and each beat takes the width of its own time from where it starts.
        /// </summary>
        private IEnumerable<(Beat Beat, RectangleF Box)> BeatBoxes()
        {
            var length = Bar.TimeLength;
            var start = 0;
            foreach (var beat in Bar.Voices.FirstOrDefault()?.Beats ?? new List<Beat>())
            {
                yield return (beat, new RectangleF(Bounds.Left + Bounds.Width * start / length, Bounds.Top,
                    Bounds.Width * beat.TimeLength / length, Bounds.Height));
                start += beat.TimeLength;
            }
        }

        /// <summary>
        /// Draws the five staff lines, the closing bar line and the bar number; no notes. The
        /// chosen note's or rest's part of the box is shaded.
        /// </summary>
        public virtual void Paint(Graphics graphics, float scale)
        {
            foreach (var (_, box) in BeatBoxes().Where(b => b.Beat.IsResChosen || b.Beat.Notes.Any(n => n.IsChoosed)))
            {
                graphics.FillRectangle(Brushes.LightSkyBlue, box);
            }

            var lineSpace = ScoreRenderer.LineSpace * scale;
            var top = Bounds.Top + (Bounds.Height - 4 * lineSpace) / 2;
            for (var i = 0; i < 5; i++)
            {
                graphics.DrawLine(Pens.Black, Bounds.Left, top + i * lineSpace, Bounds.Right, top + i * lineSpace);
            }

            graphics.DrawLine(Pens.Black, Bounds.Right, top, Bounds.Right, top + 4 * lineSpace);
            using var font = new Font(FontFamily.GenericSansSerif, 7 * scale);
            graphics.DrawString((Bar.IndexInStaff + 1).ToString(), font, Brushes.Gray, Bounds.Left + 2, Bounds.Top);
        }
    }
}
