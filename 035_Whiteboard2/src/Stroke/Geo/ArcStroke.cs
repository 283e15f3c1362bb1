/*
 * Draws a circular or elliptical arc stroke from two stylus points, the start and the optional
 * end. The radius, sweep settings, angle and a separately stored center sit beside those points.
 * Property setters raise PropertyChanged and, for drawing-related values, Invalidated. DrawCore
 * goes through DrawBase, which draws a full circle around CenterPoint when Angle is ±360 and
 * otherwise draws an ArcSegment from start to end. Parse and WriteToXml read and write the same
 * "OneStroke" XML layout, with the points stored as a semicolon-separated "x,y,pressure" list.
 * Transform moves the center itself and then passes the matrix to the base class for the stylus
 * points.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Whiteboard2.Core;
using Whiteboard2.Others;
using Whiteboard2.WbCore;

namespace Whiteboard2.Stroke.Geo
{
    public class ArcStroke : StrokeExt
    {
        private bool _isShowCenter;

        private bool _isLargeArc;

        /// <summary>
        /// Used as the ArcSegment size only when the stroke is a partial arc. The full-circle case
        /// takes its radius from the distance between the center and the start point instead.
        /// </summary>
        private Size _radius = new Size(100, 100);

        /// <summary>
        /// Compared against ±360 to choose between the full-circle and partial-arc paths, both in
        /// DrawBase and in GetBounds.
        /// </summary>
        private double _angle = 90;

        private SweepDirection _clockwise = SweepDirection.Clockwise;

        /// <summary>
        /// Not part of StylusPoints, so base.Transform cannot move it. Transform maps it
        /// separately, and Parse restores it from the "Center" attribute.
        /// </summary>
        private StylusPoint _centerPoint;

        /// <summary>
        /// Applied to the pen through SetPenStyle on every DrawBase call.
        /// </summary>
        private LineType _lineType = LineType.Type01;


        public double RadiusX
        {
            get
            {
                return this._radius.Width;
            }

            set
            {
                if (this.RadiusX == value)
                {
                    return;
                }

                // _radius is a field, so setting Width changes the stored Size in place. WPF's
                // Size rejects negative widths, so a negative value throws here.
                this._radius.Width = value;
                this.OnInvalidated(new EventArgs());
                this.OnPropertyChanged(nameof(this.RadiusX));
            }
        }

        public double RadiusY
        {
            get
            {
                return this._radius.Height;
            }

            set
            {
                if (this.RadiusY == value)
                {
                    return;
                }

                this._radius.Height = value;
                this.OnInvalidated(new EventArgs());
                this.OnPropertyChanged(nameof(this.RadiusY));
            }
        }

        public double Angle
        {
            get { return this._angle; }
            set
            {
                if (this._angle == value)
                {
                    return;
                }

                this._angle = value;
                this.OnPropertyChanged(nameof(this.Angle));
                this.OnInvalidated(new EventArgs());
            }
        }

        public bool IsShowCenter
        {
            get { return this._isShowCenter; }
            set
            {
                if (this._isShowCenter != value)
                {
                    this._isShowCenter = value;
                    this.OnPropertyChanged(nameof(this.IsShowCenter));
                    this.OnInvalidated(new EventArgs());
                }
            }
        }

        public bool IsLargeArc
        {
            get { return this._isLargeArc; }
            set
            {
                if (this._isLargeArc != value)
                {
                    this._isLargeArc = value;
                    this.OnPropertyChanged(nameof(this.IsLargeArc));
                    this.OnInvalidated(new EventArgs());
                }
            }
        }

        public SweepDirection Clockwise
        {
            get { return this._clockwise; }
            set
            {
                if (this._clockwise != value)
                {
                    this._clockwise = value;
                    this.OnPropertyChanged(nameof(this.Clockwise));
                    this.OnInvalidated(new EventArgs());
                }
            }
        }

        /// <summary>
        /// Requires at least one point, which both constructors are given by the factory.
        /// </summary>
        public StylusPoint StartPoint
        {
            get { return StylusPoints[0]; }
        }

        /// <summary>
        /// Until SetEndPoint adds a second point, this returns the same point as StartPoint.
        /// </summary>
        public StylusPoint EndPoint
        {
            get { return StylusPoints.Last(); }
        }

        public StylusPoint CenterPoint
        {
            get { return _centerPoint; }
            set
            {
                // Values equal to the current center are ignored. Only PropertyChanged is raised
                // here.
                if (StylusPoint.Equals(_centerPoint, value))
                {
                    return;
                }

                this._centerPoint = value;
                this.OnPropertyChanged(nameof(this.CenterPoint));
            }
        }

        public LineType LineType
        {
            get { return this._lineType; }
            set
            {
                if (this._lineType != value)
                {
                    this._lineType = value;
                    this.OnPropertyChanged(nameof(this.LineType));
                    this.OnInvalidated(new EventArgs());
                }
            }
        }


        /// <summary>
        /// Accepts one point (start only, while drawing) or two points (start and end). More than
        /// two throws.
        /// </summary>
        public ArcStroke(StylusPointCollection points, DrawingAttributesExt attr) : base(points, attr)
        {
            if (points.Count > 2)
            {
                throw new ArgumentException("Too more stylus points.");
            }
        }

        private ArcStroke(StylusPointCollection points, DrawingAttributesExt attr, int id) : base(points, attr, id)
        {
            if (points.Count > 2)
            {
                throw new ArgumentException("Too more stylus points.");
            }
        }

        /// <summary>
        /// With one point it appends the end; with two it replaces the end. Any other count leaves
        /// the points unchanged.
        /// </summary>
        public void SetEndPoint(StylusPoint pt)
        {
            switch (this.StylusPoints.Count)
            {
                case 1:
                    StylusPoints.Add(pt);
                    break;
                case 2:
                    StylusPoints[1] = pt;
                    break;
            }
        }

        /// <summary>
        /// Needs two existing points, because the assignment to index 1 fails on a one-point
        /// stroke. Each new StylusPoint gets the default pressure factor.
        /// </summary>
        public void ResetPoints(double x1, double y1, double x2, double y2)
        {
            StylusPoints[0] = new StylusPoint(x1, y1);
            StylusPoints[1] = new StylusPoint(x2, y2);
        }

        private void DrawBase(DrawingContext dc, DrawingAttributesExt attr)
        {
            Point pt1 = StartPoint.ToPoint();
            Point pt2 = EndPoint.ToPoint();

            // Freezing makes the brush unmodifiable, which lets WPF skip change tracking for it
            // while rendering.
            Brush fgBrush = new SolidColorBrush(attr.Color);
            if (!fgBrush.IsFrozen && fgBrush.CanFreeze)
            {
                fgBrush.Freeze();
            }

            Pen p = new Pen(fgBrush, attr.Width);
            p.SetPenStyle(_lineType);

            // default(Color) has every channel at zero, so the fill brush is fully transparent.
            // The geometry therefore shows only its outline.
            Brush bgBrush = new SolidColorBrush(default(Color));
            if (!bgBrush.IsFrozen && bgBrush.CanFreeze)
            {
                bgBrush.Freeze();
            }

            // The 0.0001 tolerance also accepts values such as 359.99995 or -360 as a full circle.
            if (Math.Abs(Math.Abs(Angle) - 360) < 0.0001)
            {
                // The radius is the distance from center to start. For example, center (0,0) and
                // start (3,4) give a circle of radius 5, and RadiusX and RadiusY are ignored.
                EllipseGeometry ellipseGeometry = new EllipseGeometry()
                {
                    Center = this.CenterPoint.ToPoint(),
                    RadiusX = (CenterPoint.ToPoint() - StartPoint.ToPoint()).Length,
                    RadiusY = (CenterPoint.ToPoint() - StartPoint.ToPoint()).Length
                };

                dc.DrawGeometry(bgBrush, p, ellipseGeometry);
            }
            else
            {
                PathGeometry guidelineSet = new PathGeometry();
                PathFigure lineGeometry = new PathFigure();
                guidelineSet.Figures.Add(lineGeometry);
                lineGeometry.IsClosed = false;
                lineGeometry.StartPoint = pt1;
                lineGeometry.IsFilled = true;
                // Rotation is 0. IsLargeArc picks which of the two possible arcs through pt1 and
                // pt2 is used, Clockwise sets the sweep, and the final true marks the segment as
                // stroked.
                ArcSegment arcSeg = new ArcSegment(pt2, _radius, 0, IsLargeArc, Clockwise, true)
                {
                    IsSmoothJoin = true
                };
                lineGeometry.Segments.Add(arcSeg);
                dc.DrawGeometry(bgBrush, p, guidelineSet);
            }
            // A radius-1 dot at CenterPoint is drawn on every call, after the arc or circle.
            var centerEllipse = new EllipseGeometry()
            {
                Center = this.CenterPoint.ToPoint(),
                RadiusY = 1,
                RadiusX = 1
            };
            dc.DrawGeometry(bgBrush, p, centerEllipse);
        }

        public static ArcStroke Parse(XmlElement xe)
        {
            DrawingAttributesExt attr = new DrawingAttributesExt();
            // StrokeId is required; a missing or non-integer value makes int.Parse throw.
            int id = int.Parse(xe.GetAttribute("StrokeId"));
            if (xe.SelectSingleNode("DrawingAttributes") is XmlElement xeAttr)
            {
                attr.Load(xeAttr);
            }

            StylusPointCollection points = new StylusPointCollection();
            // Unlike DrawingAttributes, the PtPath child is mandatory.
            if (!(xe.SelectSingleNode("PtPath") is XmlElement xeStrokePoints))
            {
                throw new Exception("丢失笔画中的点信息");
            }

            var path = xeStrokePoints.GetAttribute("path").Split(';');
            foreach (var pStr in path)
            {
                // Each entry is "x,y,pressure", matching what WriteToXml writes, e.g.
                // "10,20,0.5;110,20,0.5".
                var p = pStr.Split(',');

                // Any field that fails to parse keeps its default here: 0 for X and Y, and 0.5 for
                // pressure.
                var pt = new StylusPoint(0.0, 0.0, 0.5f);

                if (double.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out double x))
                {
                    pt.X = x;
                }

                if (double.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x))
                {
                    pt.Y = x;
                }

                if (float.TryParse(p[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float pressureFactor))
                {
                    pt.PressureFactor = pressureFactor;
                }

                points.Add(pt);
            }

            // The private constructor keeps the stored Id and throws if the path held more than
            // two points.
            ArcStroke ret = new ArcStroke(points, attr, id);
            // bool.TryParse accepts the "True"/"False" text that bool.ToString writes. Missing or
            // unreadable attributes keep the field defaults.
            if (bool.TryParse(xe.GetAttribute("IsLargeArc"), out bool resBool))
            {
                ret.IsLargeArc = resBool;
            }

            if (bool.TryParse(xe.GetAttribute("IsShowCenter"), out resBool))
            {
                ret.IsShowCenter = resBool;
            }

            // Matches the enum name written by SweepDirection.ToString, e.g. "Counterclockwise".
            if (Enum.TryParse(xe.GetAttribute("Clockwise"), out SweepDirection sweep))
            {
                ret.Clockwise = sweep;
            }

            if (double.TryParse(xe.GetAttribute("RadiusX"), NumberStyles.Float, CultureInfo.InvariantCulture, out double res))
            {
                ret.RadiusX = res;
            }

            if (double.TryParse(xe.GetAttribute("RadiusY"), NumberStyles.Float, CultureInfo.InvariantCulture, out res))
            {
                ret.RadiusY = res;
            }

            if (double.TryParse(xe.GetAttribute("Angle"), NumberStyles.Float, CultureInfo.InvariantCulture, out res))
            {
                ret.Angle = res;
            }

            // Point.Parse reads the invariant "x,y" text that WriteToXml produces with
            // ToPoint().ToString(CultureInfo.InvariantCulture).
            Point centerPt = Point.Parse(xe.GetAttribute("Center"));
            ret.CenterPoint = new StylusPoint(centerPt.X, centerPt.Y);
            return ret;
        }

        public override StrokeMode StrokeMode
        {
            get
            {
                return StrokeMode.Geo;
            }
        }

        protected override void DrawCore(DrawingContext dc, DrawingAttributes drawingAttributes)
        {
            // The drawingAttributes argument is not used. The first pass uses the stroke's own
            // attributes; when the stroke is selected, a second pass draws the same geometry on
            // top with InnerDrawingAttributes.
            DrawBase(dc, this.DrawingAttributesExt);

            if (Selected)
            {
                DrawBase(dc, this.InnerDrawingAttributes);
            }
        }

        public override Rect GetBounds()
        {
            // The full-circle bound is padded by the pen's width and height. For example, radius
            // 50 with width 2 and height 2 gives r = 54, a 108×108 square centered on CenterPoint.
            if (Math.Abs(Math.Abs(Angle) - 360) < 0.0001)
            {
                var r = (StartPoint.ToPoint() - CenterPoint.ToPoint()).Length + DrawingAttributes.Width +
                        DrawingAttributes.Height;
                Rect rect = new Rect();
                rect.X = CenterPoint.X - r;
                rect.Y = CenterPoint.Y - r;
                rect.Width = r * 2;
                rect.Height = r * 2;
                return rect;
            }

            return base.GetBounds();
        }

        public override void Transform(Matrix matrix, bool isApplyToStylusTip)
        {
            //先对中心做变换
            Point p = matrix.Transform(CenterPoint.ToPoint());
            // Sets CenterPoint through its setter, so PropertyChanged fires before the stylus
            // points are transformed.
            CenterPoint = new StylusPoint(p.X, p.Y);
            //再做本身变换
            base.Transform(matrix, isApplyToStylusTip);
        }

        public override string StrokeClass => "WbCore_MT.Src.Geo.ArcStroke";

        public override void WriteToXml(XmlElement xe)
        {
            XmlDocument xmlDoc = xe.OwnerDocument;
            if (xmlDoc == null)
            {
                throw new ApplicationException("无法获取 OwnerDocument");
            }

            // Writes the elements in this layout: attributes for type, id, the arc settings and
            // the center; the DrawingAttributes written by the attributes object; then a PtPath
            // child.
            XmlElement xeStroke = xmlDoc.CreateElement("OneStroke");
            xeStroke.SetAttribute("StrokeClass", this.StrokeClass);
            xeStroke.SetAttribute("StrokeType", "Whiteboard2.MoreTools.FunTypeCompassArc");
            xeStroke.SetAttribute("StrokeId", Id.ToString());
            xeStroke.SetAttribute("IsLargeArc", this.IsLargeArc.ToString());
            xeStroke.SetAttribute("Clockwise", this.Clockwise.ToString());
            xeStroke.SetAttribute("IsShowCenter", this.IsShowCenter.ToString());
            xeStroke.SetAttribute("RadiusX", RadiusX.ToString(CultureInfo.InvariantCulture));
            xeStroke.SetAttribute("RadiusY", RadiusY.ToString(CultureInfo.InvariantCulture));
            xeStroke.SetAttribute("Angle", Angle.ToString(CultureInfo.InvariantCulture));
            // Uses the invariant culture so Point.Parse in Parse can read the value back.
            xeStroke.SetAttribute("Center", CenterPoint.ToPoint().ToString(CultureInfo.InvariantCulture));
            base.DrawingAttributesExt.WriteToXml(xeStroke);

            // Points are joined with ';' and each point's fields with ','. The separator goes
            // before every point except the first.
            XmlElement xeStrokeArc = xmlDoc.CreateElement("PtPath");
            StringBuilder sb = new StringBuilder();
            foreach (StylusPoint sp in StylusPoints)
            {
                if (sb.Length == 0)
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, "{0},{1},{2}", sp.X, sp.Y, sp.PressureFactor);
                }
                else
                {
                    sb.AppendFormat(CultureInfo.InvariantCulture, ";{0},{1},{2}", sp.X, sp.Y, sp.PressureFactor);
                }
            }

            xeStrokeArc.SetAttribute("path", sb.ToString());
            xeStroke.AppendChild(xeStrokeArc);
            sb.Clear();

            xe.AppendChild(xeStroke);
        }
    }
}
