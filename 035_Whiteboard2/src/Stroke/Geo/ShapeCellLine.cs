/*
 * Draws one straight segment of a shape template between two public endpoints mapped onto the
 * caller's start and end points through StaticFields, with a stroke width scaled by a per-cell
 * factor. It saves and loads those points as XML attributes and is the only cell type shown that
 * supplies target points to OneShape.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using System.Windows.Media;
using Whiteboard2.Core;
using Whiteboard2.WbCore;
using Whiteboard2.Stroke.Geo;


namespace Whiteboard2.Stroke.Geo
{
	//单线
	public class ShapeCellLine : ShapeCellBase
	{
		public Point Pos1;
		public Point Pos2;

		private double _thicknessRate = 1;

        /// <summary>
        /// No line style is applied here, so the segment is drawn with the pen's default solid dash
        /// style whatever the shape's attributes say.
        /// </summary>
        public override void Draw(DrawingAttributesExt attr, DrawingContext dc, Point ptStart, Point ptEnd)
        {
            double width = attr.Width;

            width *= this._thicknessRate;
            var brush = new SolidColorBrush(attr.Color);

            brush.Freeze();
            Pen pen = new Pen(brush, width);
            pen.Freeze();

            dc.DrawLine(pen, StaticFields.TransPosition(ptStart, ptEnd, this.Pos1), StaticFields.TransPosition(ptStart, ptEnd, Pos2));
        }
		
		public override bool Load(XmlElement xe)
		{
            Point pos1;
            Point pos2;
            try
            {
                pos1 = Point.Parse(xe.GetAttribute("Pos1"));
                pos2 = Point.Parse(xe.GetAttribute("Pos2"));
                string tmpValue = xe.GetAttribute("ThicknessRate");
                if (!string.IsNullOrWhiteSpace(tmpValue.Trim()))
                {
                    this._thicknessRate = double.Parse(xe.GetAttribute("ThicknessRate"), System.Globalization.CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                pos1 = new Point(0, 0);
                pos2 = new Point(0, 0);
                this._thicknessRate = 1;
			}
			Pos1 = pos1;
			Pos2 = pos2;
			return true;
		}
		
		public override void Save(XmlElement xe)
		{
            XmlDocument doc = xe.OwnerDocument;
            if (doc == null) throw new System.ApplicationException("无法获取 OwnerDocument");
            XmlElement xeLine = doc.CreateElement("ShapeCellLine");
            // ThicknessRate is written only when it differs from 1 by more than 0.0001; Load then
            // keeps its default of 1, so the value round-trips.
            if (Math.Abs(this._thicknessRate - 1) > 0.0001)
            {
                xeLine.SetAttribute("ThicknessRate", this._thicknessRate.ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
            }
            xeLine.SetAttribute("Pos1", Pos1.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xeLine.SetAttribute("Pos2", Pos2.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xe.AppendChild(xeLine);
		}

        /// <summary>
        /// Returns the stored template coordinates, not the drawn ones, as a new list on each call.
        /// </summary>
        public override List<Point> GetTargetPoints()
        {
            return new List<Point> { Pos1, Pos2 };
        }
    }
}
