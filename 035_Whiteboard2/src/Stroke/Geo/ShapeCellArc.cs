/*
 * Draws one arc cell of a shape template between two stored template points, with a stored radius,
 * a large-arc flag and a sweep flag, and reads and writes those values as XML attributes. Draw
 * maps the stored points and radius onto the target rectangle given by ptStart and ptEnd through
 * StaticFields. It also flips the sweep direction according to which diagonal the drag follows, so
 * the arc bulges consistently when the shape is dragged out in different directions. Load
 * tolerates missing optional attributes and falls back to defaults when any parse fails.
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
	public class ShapeCellArc : ShapeCellBase
	{
        private Point _pos1;
        private Point _pos2;
        private LineType? _myLineType;
        private double _thicknessRate = 1;
        /// <summary>
        /// Read with int.Parse; any value above 0 selects the large arc.
        /// </summary>
        private int _isLargeArc;
        private Size _radius = new Size(0, 0);
        /// <summary>
        /// Sweep flag as read from XML; Draw inverts its meaning depending on the drag diagonal.
        /// </summary>
        private int _clockwise;

        public override void Draw(DrawingAttributesExt attr, DrawingContext dc, Point ptStart, Point ptEnd)
        {
            double width = attr.Width;
            bool tmpClockwise;
            // Same-sign deltas (down-right or up-left drags) invert the flag, e.g. _clockwise=1
            // dragging (0,0)->(10,10) gives counterclockwise. Any other drag, including one where
            // X or Y is unchanged, keeps it, e.g. _clockwise=1 dragging (0,10)->(10,0) gives
            // clockwise.
            if ((ptStart.X > ptEnd.X && ptStart.Y > ptEnd.Y) || (ptStart.X < ptEnd.X && ptStart.Y < ptEnd.Y))
            {
                tmpClockwise = (_clockwise == 0);
            }
            else
            {
                tmpClockwise = (_clockwise != 0);
            }

            // Stroke width is the caller's width scaled by this cell's factor, e.g. 4 * 1.5 = 6.
            width *= this._thicknessRate;
            var brush = new SolidColorBrush(attr.Color);
            brush.Freeze();
            Pen pen = new Pen(brush, width);
            StaticFields.SetPenStyle(pen, this._myLineType);
            Brush tmpBrush = new SolidColorBrush(attr.FillColor);
            // Filling is kept only when no line type is set or it is Type01; any other line type
            // draws the arc without fill.
            if (this._myLineType.HasValue && this._myLineType.Value != LineType.Type01)
            {
                tmpBrush = System.Windows.Media.Brushes.Transparent;
            }
            Point tmpPoint = StaticFields.TransPosition(ptStart, ptEnd, this._pos1);
            Point tmpTargetPoint = StaticFields.TransPosition(ptStart, ptEnd, this._pos2);
            PathGeometry myPath = new PathGeometry();
            PathFigure myPathFigure = new PathFigure();
            myPath.Figures.Add(myPathFigure);
            myPathFigure.IsClosed = false;
            myPathFigure.StartPoint = tmpPoint;
            // The figure stays open but filled, so a filled arc shades the region closed by the
            // chord between its two endpoints.
            myPathFigure.IsFilled = true;
            ArcSegment myArc;
            // Rotation is fixed at 0 and the final true makes the segment stroked.
            myArc = new ArcSegment(tmpTargetPoint, StaticFields.TransSize(ptStart, ptEnd, this._radius), 0, this._isLargeArc > 0,
               tmpClockwise ? System.Windows.Media.SweepDirection.Clockwise : System.Windows.Media.SweepDirection.Counterclockwise, true);
            myArc.IsSmoothJoin = true;
            myPathFigure.Segments.Add(myArc);
            dc.DrawGeometry(tmpBrush, pen, myPath);
        }

		public override bool Load(XmlElement xe)
		{
            Point pos1;
            Point pos2;
            int tmpLineType = -1;
            // A failure on any attribute, including one partway through, jumps to the catch block,
            // which resets every value parsed before it.
            try
            {
                pos1 = Point.Parse(xe.GetAttribute("Pos1"));
                pos2 = Point.Parse(xe.GetAttribute("Pos2"));
                this._radius = Size.Parse(xe.GetAttribute("Radius"));
                string tmpValue;
                tmpValue = xe.GetAttribute("LineType");
                // Optional attributes: an empty or whitespace value keeps the current default
                // instead of failing.
                if (!string.IsNullOrWhiteSpace(tmpValue.Trim()))
                {
                    tmpLineType = int.Parse(tmpValue);
                }
                tmpValue = xe.GetAttribute("ThicknessRate");
                if (!string.IsNullOrWhiteSpace(tmpValue.Trim()))
                {
                    this._thicknessRate = double.Parse(xe.GetAttribute("ThicknessRate"), System.Globalization.CultureInfo.InvariantCulture);
                }
                tmpValue = xe.GetAttribute("IsLargeArc");
                if (!string.IsNullOrWhiteSpace(tmpValue.Trim()))
                {
                    this._isLargeArc = int.Parse(xe.GetAttribute("IsLargeArc"));
                }
                tmpValue = xe.GetAttribute("Clockwise");
                if (!string.IsNullOrWhiteSpace(tmpValue.Trim()))
                {
                    this._clockwise = int.Parse(xe.GetAttribute("Clockwise"));
                }
            }
            catch
            {
                pos1 = new Point(0, 0);
                pos2 = new Point(0, 0);
                this._thicknessRate = 1;
                tmpLineType = -1;
                this._isLargeArc = 0;
                // _clockwise is not reset here and keeps whatever value it held before the
                // failure.
                _radius = new Size(0, 0);
			}
            this._pos1 = pos1;
            this._pos2 = pos2;
            // Negative or absent line types become null, which Save later omits.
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
		
		public override void Save(XmlElement xe)
		{
            XmlDocument doc = xe.OwnerDocument;
            if (doc == null) throw new System.ApplicationException("无法获取 OwnerDocument");
            XmlElement xeShape = doc.CreateElement("ShapeCellArc");
            // Points, radius and rate are written with the invariant culture so Load can parse
            // them back on any locale.
            xeShape.SetAttribute("Pos1", this._pos1.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xeShape.SetAttribute("Pos2", this._pos2.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xeShape.SetAttribute("ThicknessRate", this._thicknessRate.ToString((System.IFormatProvider)System.Globalization.CultureInfo.InvariantCulture));
            // LineType is written only when set; when it is absent, Load reads it back as null.
            if (this._myLineType.HasValue)
            {
                xeShape.SetAttribute("LineType", ((int)this._myLineType.Value).ToString());
            }
            xeShape.SetAttribute("IsLargeArc", this._isLargeArc.ToString());
            xeShape.SetAttribute("Radius", _radius.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xeShape.SetAttribute("Clockwise", _clockwise.ToString());
            xe.AppendChild(xeShape);
		}
		
	}	
}
