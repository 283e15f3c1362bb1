/*
 * Draws a closed polygon through a stored list of points and stores it as XML. Draw maps every
 * point through StaticFields.TransPosition, scales the pen width by the stored thickness rate,
 * applies the line style through StaticFields.SetPenStyle and fills with attr.FillColor. Load and
 * Save exchange the Pos, LineType and ThicknessRate attributes of a ShapeCellPolygon element.
 */
using Whiteboard2.Core;
using Whiteboard2.WbCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace Whiteboard2.Stroke.Geo
{
    public class ShapeCellPolygon : ShapeCellBase
    {
        #region 方法
        public override void Draw(DrawingAttributesExt attr,
                                      DrawingContext dc,
                                    Point ptStart,
                                     Point ptEnd)
        {
            var w = attr.Width;
            // Pen width is attr.Width times the loaded rate; with a rate of 2, a width of 3 draws
            // at 6.
            w *= _thicknessRate;
            SolidColorBrush brush = new SolidColorBrush(attr.Color);
            brush.Freeze();
            var pen = new Pen(brush, w);

            // An empty list draws nothing.
            if (Points.Count < 1)
            {
                return;
            }
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pg.Figures.Add(pf);
            // Closing the figure strokes the final edge from the last point back to the first,
            // which the polyline shape does not do.
            pf.IsClosed = true; // 这个很重要，必须为true
            pf.StartPoint = StaticFields.TransPosition(ptStart, ptEnd, Points[0]);
            // The segment lists Points[0] again after the start point, which adds a zero-length
            // first edge.
            PolyLineSegment ls = new PolyLineSegment(StaticFields.TransPosition(ptStart, ptEnd, Points), true)
            {
                IsSmoothJoin = true,
            };
            pf.Segments.Add(ls);

            Brush b = new SolidColorBrush(attr.FillColor);
            b.Freeze();
            StaticFields.SetPenStyle(pen, MyLineType);
            dc.DrawGeometry(b, pen, pg);
        }

        /// <summary>
        /// Always returns true. Missing attributes read as empty strings and are skipped. A
        /// non-numeric LineType or ThicknessRate throws, and the catch then sets the rate to 1 and
        /// the type to null. If Pos fails to parse, Points keeps its previous value.
        /// </summary>
        public override bool Load(System.Xml.XmlElement xe)
        {
            int lt = -1;
            try
            {
                Points = PointCollection.Parse(xe.GetAttribute("Pos"));
                var ltxt = xe.GetAttribute("LineType");
                if (!string.IsNullOrWhiteSpace(ltxt.Trim()))
                {
                    lt = int.Parse(ltxt);
                }
                ltxt = xe.GetAttribute("ThicknessRate");
                if (!string.IsNullOrWhiteSpace(ltxt.Trim()))
                {
                    _thicknessRate = double.Parse(xe.GetAttribute("ThicknessRate"), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                _thicknessRate = 1d;
                lt = -1;
            }
            if (lt >= 0)
            {
                MyLineType = (LineType)lt;
            }
            else
            {
                MyLineType = null;
            }
            return true;
        }

        public override void Save(System.Xml.XmlElement xe)
        {
            var xd = xe.OwnerDocument ?? throw new ApplicationException("无法获取 OwnerDocument");
            System.Xml.XmlElement cell = xd.CreateElement("ShapeCellPolygon");
            // The rate is omitted near 1; Load then leaves the field unchanged, which is 1 on a
            // new instance.
            if (Math.Abs(_thicknessRate - 1) > 0.0001)
            {
                cell.SetAttribute("ThicknessRate", _thicknessRate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }

            if (MyLineType != null)
            {
                cell.SetAttribute("LineType", ((int)MyLineType).ToString());
            }
            cell.SetAttribute("Pos", Points.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xe.AppendChild(cell);
        }

        public override List<Point> GetTargetPoints()
        {
            return Points.ToList();
        }
        #endregion

        #region 字段
        /// <summary>
        /// 折线类型
        /// </summary>
        public LineType? MyLineType;
        /// <summary>
        /// Stored untransformed; GetTargetPoints returns a copied list of them.
        /// </summary>
        public PointCollection Points = new PointCollection();
        private double _thicknessRate = 1d;
        #endregion
    }
}
