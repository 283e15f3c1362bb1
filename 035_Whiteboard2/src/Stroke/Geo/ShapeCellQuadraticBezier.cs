/*
 * Draws one quadratic Bezier curve from Pos1 to Pos2, bent toward PosController, after mapping all
 * three points through StaticFields.TransPosition, and stores it as XML. Pen width is attr.Width
 * times ThicknessRate, the style comes from StaticFields.SetPenStyle, and the figure is filled
 * with attr.FillColor. Load reads the three points together with LineType and ThicknessRate, and
 * Save writes them under an element named ShapeCellArc.
 */
using Whiteboard2.Core;
using Whiteboard2.WbCore;
using System;
using System.Windows;
using System.Windows.Media;

namespace Whiteboard2.Stroke.Geo
{
    public class ShapeCellQuadraticBezier : ShapeCellBase
    {
        #region 字段
        public Point Pos1 { get; set; }
        public Point Pos2 { get; set; }
        public Point PosController { get; set; }
        public LineType? LineType { get; set; }
        /// <summary>
        /// Has no initializer, so it is 0 until assigned; Load keeps its current value when the
        /// attribute is absent.
        /// </summary>
        public double ThicknessRate { get; set; }
        #endregion
        #region 方法
        
        public override void Draw(DrawingAttributesExt attr, DrawingContext dc, Point ptStart, Point ptEnd)    // 绘制弧形
        {
            var w = attr.Width;
            // A rate of 0 gives a zero-width pen.
            w *= ThicknessRate;
            SolidColorBrush brush=new SolidColorBrush(attr.Color);
            brush.Freeze();
            var pen = new Pen(brush, w);
            StaticFields.SetPenStyle(pen, LineType);
            Brush b=new SolidColorBrush(attr.FillColor);
            b.Freeze();
            var pt1=StaticFields.TransPosition(ptStart, ptEnd, Pos1);
            var pt2 = StaticFields.TransPosition(ptStart, ptEnd, Pos2);
            var pt3 = StaticFields.TransPosition(ptStart, ptEnd, PosController);
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pg.Figures.Add(pf);
            // Kept open so no stroke runs from Pos2 back to Pos1; because IsFilled is set, the
            // fill still covers the region between the curve and that chord.
            pf.IsClosed = false; // 这个很重要，必须为false
            pf.StartPoint = pt1;
            pf.IsFilled=true;

            // The control point comes first and the end point second. The curve passes near the
            // control point but not through it: for Pos1 (0,0), Pos2 (10,0) and control (5,10),
            // the midpoint of the curve is (5,5).
            QuadraticBezierSegment qbz=new QuadraticBezierSegment(pt3, pt2,true)
            {
                IsSmoothJoin = true,
            };
            pf.Segments.Add(qbz);
            dc.DrawGeometry(b, pen, pg);
        }

        /// <summary>
        /// Always returns true. A missing Pos1, Pos2 or PosController makes Point.Parse throw, and
        /// the catch sets all three points to (0,0), the rate to 1 and the type to null.
        /// </summary>
        public override bool Load(System.Xml.XmlElement xe)
        {
            Point pt1, pt2, pt3;
            int lt = -1;
            try
            {
                pt1 = Point.Parse(xe.GetAttribute("Pos1"));
                pt2 = Point.Parse(xe.GetAttribute("Pos2"));
                pt3 = Point.Parse(xe.GetAttribute("PosController"));
                var ltxt = xe.GetAttribute("LineType");
                if (!string.IsNullOrWhiteSpace(ltxt.Trim()))
                {
                    lt = int.Parse(ltxt);
                }
                // An absent ThicknessRate leaves the property as it is, 0 on a new instance.
                ltxt = xe.GetAttribute("ThicknessRate");
                if (!string.IsNullOrWhiteSpace(ltxt.Trim()))
                {
                    ThicknessRate = double.Parse(xe.GetAttribute("ThicknessRate"), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                pt1 = new Point(0, 0);
                pt2 = new Point(0, 0);
                pt3 = new Point(0, 0);
                ThicknessRate = 1d;
                lt = -1;
            }
            Pos1 = pt1;
            Pos2 = pt2;
            PosController = pt3;
            if (lt >= 0)
            {
                LineType = (LineType)lt;
            }
            else
            {
                LineType = null;
            }
            return true;
            
        }

        public override void Save(System.Xml.XmlElement xe)
        {
            var xd = xe.OwnerDocument ?? throw new ApplicationException("无法获取 OwnerDocument");
            // The element is named ShapeCellArc. ThicknessRate is always written, while LineType
            // is omitted when null.
            System.Xml.XmlElement cell = xd.CreateElement("ShapeCellArc");
            cell.SetAttribute("Pos1", Pos1.ToString(System.Globalization.CultureInfo.InvariantCulture));
            cell.SetAttribute("Pos2", Pos2.ToString(System.Globalization.CultureInfo.InvariantCulture));
            cell.SetAttribute("PosController", PosController.ToString(System.Globalization.CultureInfo.InvariantCulture));
            cell.SetAttribute("ThicknessRate", ThicknessRate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            if (LineType != null)
            {
                cell.SetAttribute("LineType", ((int)LineType).ToString());
            }
            xe.AppendChild(cell);
        }
        #endregion
    }
}
