/*
 * Draws one ellipse cell of a shape template inside the box spanned by two stored corner points,
 * mapped onto the caller's start and end points through StaticFields, and reads and writes those
 * corners, an optional line type and a thickness factor as XML attributes. The fill brush always
 * uses the caller's FillColor.
 */
using System;
using System.Windows;
using System.Xml;
using System.Windows.Media;
using Whiteboard2.Core;
using Whiteboard2.WbCore;
using Whiteboard2.Stroke.Geo;

namespace Whiteboard2.Stroke.Geo
{
	public class ShapeCellEllipse : ShapeCellBase
	{
        private Point _pos1;
        private Point _pos2;
        private LineType? _myLineType = null;
        private double _thicknessRate = 1;

        /// <summary>
        /// The ellipse is centred on the midpoint of the mapped corners with half their spans as
        /// radii. For example, mapped corners (0,0) and (10,4) give centre (5,2) and radii 5 and 2.
        /// Math.Abs keeps the radii positive when the corners are reversed.
        /// </summary>
        public override void Draw(DrawingAttributesExt attr, DrawingContext dc, Point ptStart, Point ptEnd)
        {
            double width = attr.Width;

            width *= this._thicknessRate;
            var brush = new SolidColorBrush(attr.Color);

            brush.Freeze();
            Pen pen = new Pen(brush, width);
            StaticFields.SetPenStyle(pen, _myLineType);
            Brush tmpBrush = new SolidColorBrush(attr.FillColor);
            tmpBrush.Freeze();
            Point tmpPos1 = StaticFields.TransPosition(ptStart, ptEnd, _pos1);
            Point tmpPos2 = StaticFields.TransPosition(ptStart, ptEnd, _pos2);
            Point tmpPosCenter = new Point((tmpPos1.X + tmpPos2.X) / 2, (tmpPos1.Y + tmpPos2.Y) / 2);
            dc.DrawEllipse(tmpBrush, pen, tmpPosCenter, Math.Abs((tmpPos2.X - tmpPos1.X) / 2), Math.Abs((tmpPos2.Y - tmpPos1.Y) / 2));
        }
		
		public override bool Load(XmlElement xe)
		{
            Point pos1;
            Point pos2;
            int tmpLineType = -1;
            // Any parse failure resets both points, the rate and the line type together, so a
            // partly read element never mixes parsed values with defaults.
            try
            {
                pos1 = Point.Parse(xe.GetAttribute("Pos1"));
                pos2 = Point.Parse(xe.GetAttribute("Pos2"));
                string tmpValue;
                tmpValue = xe.GetAttribute("LineType");
                // An empty LineType or ThicknessRate attribute keeps the default instead of
                // throwing.
                if (!string.IsNullOrWhiteSpace(tmpValue.Trim()))
                {
                    tmpLineType = int.Parse(tmpValue);
                }
                tmpValue = xe.GetAttribute("ThicknessRate");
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
                tmpLineType = -1;
			}
            this._pos1 = pos1;
            this._pos2 = pos2;
            if (tmpLineType >= 0)
            {
                this._myLineType = (LineType)tmpLineType;
            }
            else
            {
                this._myLineType = null;
            }
            return true;
		}
		
		public override void Save(XmlElement xParent)
		{
            XmlDocument doc = xParent.OwnerDocument;
            if (doc == null) throw new System.ApplicationException("无法获取 OwnerDocument");
            XmlElement xeShape = doc.CreateElement("ShapeCellEllipse");
            xeShape.SetAttribute("Pos1", this._pos1.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xeShape.SetAttribute("Pos2", this._pos2.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xeShape.SetAttribute("ThicknessRate", this._thicknessRate.ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
            // LineType is omitted when null, and Load treats the missing attribute as null again;
            // ThicknessRate is always written.
            if (this._myLineType.HasValue)
            {
                xeShape.SetAttribute("LineType", ((int)this._myLineType.Value).ToString());
            }
            xParent.AppendChild(xeShape);
		}
		
	}	
}
