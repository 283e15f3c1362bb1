// Stand-in for the staff engraving renderer behind Music.Staff.MusicScore: it lays every staff's
// bars out in one row (one row per staff), draws each bar as an empty staff with the chosen beat
// shaded, and finds the bar under a point and, by its time position in the bar's box, the beat.
// No notes, clefs or other engraving are drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Music.MusicXml.Model;

namespace Music.MusicXml.GdiRender.Rendering
{
    public class ScoreRenderer
    {
        /// <summary>
        /// Distance between two staff lines at scale 1.
        /// </summary>
        public const float LineSpace = 9f;

        private const float BarWidth = 160f;
        private const float RowHeight = 80f;
        private const float Margin = 10f;

        public List<BarRenderBase> BarRenders { get; } = new List<BarRenderBase>();

        public float Scale { get; private set; } = 1f;

        public int Width { get; private set; }

        public int Height { get; private set; }

        /// <summary>
        /// Lays the bars of every staff of the tracks out, one row per staff.
        /// </summary>
        public void Layout(IEnumerable<Track> tracks, float scale)
        {
            Scale = scale;
            BarRenders.Clear();
            var staffs = tracks?.Where(t => t != null).SelectMany(t => t.Staffs).ToList() ?? new List<Model.Staff>();
            for (var row = 0; row < staffs.Count; row++)
            {
                for (var i = 0; i < staffs[row].Bars.Count; i++)
                {
                    BarRenders.Add(new BarRenderBase(staffs[row].Bars[i], new RectangleF(
                        (Margin + i * BarWidth) * scale, (Margin + row * RowHeight) * scale, BarWidth * scale, RowHeight * scale)));
                }
            }

            Width = (int)Math.Ceiling(BarRenders.Select(b => b.Bounds.Right).DefaultIfEmpty(0).Max() + Margin * scale) + 1;
            Height = (int)Math.Ceiling(BarRenders.Select(b => b.Bounds.Bottom).DefaultIfEmpty(0).Max() + Margin * scale) + 1;
        }

        /// <summary>
        /// Draws the laid-out bars into a new 32-bit premultiplied ARGB bitmap.
        /// </summary>
        public Bitmap Render()
        {
            var bitmap = new Bitmap(Width, Height, PixelFormat.Format32bppPArgb);
            using var graphics = Graphics.FromImage(bitmap);
            graphics.Clear(Color.White);
            foreach (var barRender in BarRenders)
            {
                barRender.Paint(graphics, Scale);
            }

            return bitmap;
        }

        /// <summary>
        /// The bar whose box holds the point, or null.
        /// </summary>
        public BarRenderBase HitTest(float x, float y)
        {
            return BarRenders.FirstOrDefault(b => b.Bounds.Contains(x, y));
        }
    }
}
