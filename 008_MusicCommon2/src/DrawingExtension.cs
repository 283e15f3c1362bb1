/*
 * GDI+ drawing helpers for Graphics, plus a bitmap merge. The rounded-rectangle fill builds a
 * closed GraphicsPath and fills it. The hollow and inner outlines and the straight lines are drawn
 * as filled rectangles instead of pens, so their pixels stay inside the given coordinates.
 * HorizontalMerge lays images side by side on a new ARGB bitmap and returns it to the caller.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

namespace Music.Common2
{
    public static class DrawingExtension
    {
        /// <summary>
        /// 画圆角矩形并填充
        /// </summary>
        public static void FillRoundRectangle(this Graphics graphics, int x, int y, int width, int height, Brush brush, int radius)
        {
            FillRoundRectangle(graphics, new Rectangle(x, y, width, height), brush, radius);
        }

        /// <summary>
        /// 画圆角矩形并填充
        /// </summary>
        public static void FillRoundRectangle(this Graphics graphics, Rectangle rectangle, Brush brush, int radius)
        {
            // Shrinks the size by one so that Right and Bottom fall on the last pixel inside the
            // original area. For example, (0,0,10,10) becomes (0,0,9,9), whose Right is 9.
            rectangle = new Rectangle(rectangle.X, rectangle.Y, rectangle.Width - 1, rectangle.Height - 1);
            graphics.FillPath(brush, GetRoundRectangle(rectangle, radius));
        }

        /// <summary>
        /// Traces the outline clockwise: top edge, top-right arc, right edge, bottom-right arc,
        /// bottom edge, bottom-left arc, left edge, then top-left arc. Each arc sits in a d-by-d
        /// box tucked into its corner. With r=3 on (0,0,9,9), the top edge runs from (3,0) to
        /// (6,0), and the first arc box is (3,0,6,6), sweeping from 270 to 360 degrees.
        /// </summary>
        private static GraphicsPath GetRoundRectangle(Rectangle rectangle, int r)
        {
            var d = 2 * r;
            GraphicsPath path = new GraphicsPath();
            path.AddLine(new Point(rectangle.X + r, rectangle.Y), new Point(rectangle.Right - r, rectangle.Y));
            path.AddArc(new Rectangle(rectangle.Right - d, rectangle.Y, d, d), 270, 90);
            path.AddLine(new Point(rectangle.Right, rectangle.Y + r), new Point(rectangle.Right, rectangle.Bottom - r));
            path.AddArc(new Rectangle(rectangle.Right - d, rectangle.Bottom - d, d, d), 0, 90);
            path.AddLine(new Point(rectangle.Right - r, rectangle.Bottom), new Point(rectangle.X + r, rectangle.Bottom));
            path.AddArc(new Rectangle(rectangle.X, rectangle.Bottom - d, d, d), 90, 90);
            path.AddLine(new Point(rectangle.X, rectangle.Bottom - r), new Point(rectangle.X, rectangle.Y + r));
            path.AddArc(new Rectangle(rectangle.X, rectangle.Y, d, d), 180, 90);
            return path;
        }

        public static void DrawHollowRectangle(this Graphics graphics, Brush brush, int x, int y, int width, int height, int lineWidth = 1)
        {
            DrawHollowRectangle(graphics, brush, new Rectangle(x, y, width, height), lineWidth);
        }

        public static void DrawHollowRectangle(this Graphics graphics, Brush brush, Rectangle rect, int lineWidth = 1)
        {
            // The four strips lie inside rect and overlap at the corners. For (0,0,10,10) with
            // lineWidth 2, the strips are top (0,0,10,2), bottom (0,8,10,2), left (0,0,2,10) and
            // right (8,0,2,10).
            var lines = new Rectangle[4];
            lines[0] = new Rectangle(rect.X, rect.Y, rect.Width, lineWidth);
            lines[1] = new Rectangle(rect.X, rect.Bottom - lineWidth, rect.Width, lineWidth);
            lines[2] = new Rectangle(rect.X, rect.Y, lineWidth, rect.Height);
            lines[3] = new Rectangle(rect.Right - lineWidth, rect.Y, lineWidth, rect.Height);
            graphics.FillRectangles(brush, lines);
        }

        public static void DrawRectangleInnerLine(this Graphics graphics, Brush brush, int x, int y, int width, int height, int lineWidth = 1)
        {
            var rect = new Rectangle(x, y, width, height);
            DrawRectangleInnerLine(graphics, brush, rect, lineWidth);
        }

        public static void DrawRectangleInnerLine(this Graphics graphics, Brush brush, Rectangle rect, int lineWidth = 1)
        {
            // Same as DrawHollowRectangle but inset by one pixel on every side. For (0,0,10,10)
            // with lineWidth 1, the strips are (1,1,8,1), (1,8,8,1), (1,1,1,8) and (8,1,1,8).
            var lines = new Rectangle[4];
            lines[0] = new Rectangle(rect.X + 1, rect.Y + 1, rect.Width - 2, lineWidth);
            lines[1] = new Rectangle(rect.X + 1, rect.Bottom - lineWidth - 1, rect.Width - 2, lineWidth);
            lines[2] = new Rectangle(rect.X + 1, rect.Y + 1, lineWidth, rect.Height - 2);
            lines[3] = new Rectangle(rect.Right - lineWidth - 1, rect.Y + 1, lineWidth, rect.Height - 2);
            graphics.FillRectangles(brush, lines);
        }

        public static void DrawHorizontalLine(this Graphics graphics, Brush brush, int y, int x1, int x2, int lineWidth = 1, bool downward = true)
        {
            // With downward set, the thickness grows down from y, otherwise it ends at y. For y=10
            // and lineWidth 3, that fills rows 10–12 or 8–10. The length x2-x1 leaves column x2
            // unfilled.
            graphics.FillRectangle(brush, downward ? new Rectangle(x1, y, x2 - x1, lineWidth) : new Rectangle(x1, y - lineWidth + 1, x2 - x1, lineWidth));
        }

        public static void DrawVerticalLine(this Graphics graphics, Brush brush, int x, int y1, int y2, int lineWidth = 1, bool rightward = true)
        {
            // Same rule as DrawHorizontalLine on the other axis: the thickness grows right from x,
            // or ends at x. Row y2 is left unfilled.
            graphics.FillRectangle(brush, rightward ? new Rectangle(x, y1, lineWidth, y2 - y1) : new Rectangle(x - lineWidth + 1, y1, lineWidth, y2 - y1));
        }

        /// <summary>
        /// 计算文字所需要的宽度
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="text"></param>
        /// <param name="font"></param>
        public static int MeasureStringWidth(this Graphics graphics, string text, Font font)
        {
            // SizeF.ToSize truncates, so a measured width of 12.7 returns 12.
            return graphics.MeasureString(text, font).ToSize().Width;
        }

        /// <summary>
        /// 水平合并图片
        /// </summary>
        public static Bitmap HorizontalMerge(this IList<Image> images)
        {
            // The list must hold at least one image, because Max throws on an empty sequence.
            var width = images.Sum(b => b.Width);
            var height = images.Max(b => b.Height);
            // The caller owns this bitmap. The source images are not disposed.
            var image = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            var g = Graphics.FromImage(image);
            var startLocationX = 0;
            foreach (var item in images)
            {
                // Centres each image vertically using integer division. For images of 40x20 and
                // 30x10, the canvas is 70x20, and the second image is drawn at x=40 with
                // top=(20-10)/2=5.
                var top = (height - item.Height) / 2;
                g.DrawImage(item, startLocationX, top);
                startLocationX += item.Width;
            }
            g.Dispose();
            return image;
        }
    }
}
