// Stand-in for the staff renderer's bar: one bar of one staff and the box it is drawn in.
using System.Drawing;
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
        /// Draws the five staff lines, the closing bar line and the bar number; no notes.
        /// </summary>
        public virtual void Paint(Graphics graphics, float scale)
        {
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
