/*
 * Represents a freehand polygon stroke as an ordered list of stylus points, drawn as connected
 * straight segments and filled with the attribute fill color. The outline is closed back to the
 * first point once IsCompleted is set. DrawCore renders through DrawBase, first with the stroke's
 * own attributes and then, when selected, again with the inner attributes on top. WriteToXml and
 * Parse form a round trip through a OneStroke element whose PtPath holds the points, and a parsed
 * stroke comes back completed. GetTargetPoints hands the vertices to the IAdsorbable contract.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Whiteboard2.Core;
using Whiteboard2.Core.Selection;
using Whiteboard2.WbCore;

namespace Whiteboard2.Stroke.Geo
{
    public class FreePolygonStroke : StrokeExt, IAdsorbable
    {
        /// <summary>
        /// Backs IsCompleted; while it is false the figure stays open, so the edge from the last
        /// point back to the first is not stroked.
        /// </summary>
        private bool _isCompleted;
        private bool _isShowFirstPoint;
        private Color _firstPointRadius;
        private double _radius;
        /// <summary>
        /// The setter raises change notification and invalidates, so switching between open and
        /// closed redraws at once; setting the same value does nothing.
        /// </summary>
        public bool IsCompleted
        {
            get => _isCompleted;
            set
            {
                if (_isCompleted == value)
                {
                    return;
                }
                _isCompleted = value;
                OnPropertyChanged(nameof(IsCompleted));
                OnInvalidated(new EventArgs());
            }
        }
        /// <summary>
        /// Toggles the marker circle that DrawBase draws around the first point; like IsCompleted,
        /// it invalidates on change.
        /// </summary>
        public bool IsShowFirstPoint
        {
            get => _isShowFirstPoint;
            set
            {
                if (_isShowFirstPoint == value)
                {
                    return;
                }
                _isShowFirstPoint = value;
                OnPropertyChanged(nameof(IsShowFirstPoint));
                OnInvalidated(new EventArgs());
            }
        }
        /// <summary>
        /// Holds the color of the first-point marker, whatever its name says. Unlike IsCompleted,
        /// changing this or Radius only raises PropertyChanged and does not invalidate, so the new
        /// value appears at the next redraw.
        /// </summary>
        public Color FirstPointRadius
        {
            get => _firstPointRadius;
            set
            {
                if (Color.Equals(_firstPointRadius, value))
                {
                    return;
                }
                _firstPointRadius = value;
                OnPropertyChanged(nameof(FirstPointRadius));
            }
        }
        public double Radius
        {
            get => _radius;
            set
            {
                if (_radius == value)
                {
                    return;
                }
                _radius = value;
                OnPropertyChanged(nameof(Radius));
            }
        }
        /// <summary>
        /// Both constructors set the marker to a semi-transparent blue (alpha 160) with a radius of
        /// 25.
        /// </summary>
        public FreePolygonStroke(StylusPointCollection points, DrawingAttributesExt attr) : base(points, attr)
        {
            FirstPointRadius = Color.FromArgb(160, 16, 16, byte.MaxValue);
            Radius = 25.0;
        }
        /// <summary>
        /// Parse uses this constructor to keep the stored StrokeId.
        /// </summary>
        private FreePolygonStroke(StylusPointCollection points, DrawingAttributesExt attr, int id) : base(points, attr, id)
        {
            FirstPointRadius = Color.FromArgb(160, 16, 16, byte.MaxValue);
            Radius = 25.0;
        }
        public override StrokeMode StrokeMode => StrokeMode.Geo;
        /// <summary>
        /// The passed drawingAttributes is ignored. Drawing uses DrawingAttributesExt and, for a
        /// selected stroke, InnerDrawingAttributes painted over it.
        /// </summary>
        protected override void DrawCore(DrawingContext dc, DrawingAttributes drawingAttributes)
        {
            DrawBase(dc, DrawingAttributesExt);
            if (Selected)
            {
                DrawBase(dc, InnerDrawingAttributes);
            }
        }
        public override string StrokeClass => "WbCore_MT.Src.Geo.FreePolygonStroke";
        /// <summary>
        /// Writes a OneStroke element whose PtPath holds "x,y,pressure" triples joined by ';', e.g.
        /// "10,20,0.5;30,40,0.5". Numbers use the invariant culture, as the TryParse calls in Parse
        /// do.
        /// </summary>
        public override void WriteToXml(XmlElement xe)
        {
            XmlDocument ownerDocument = xe.OwnerDocument;
            if (ownerDocument == null)
            {
                throw new ApplicationException("无法获取 OwnerDocument");
            }
            XmlElement xmlElement = ownerDocument.CreateElement("OneStroke");
            xmlElement.SetAttribute("StrokeClass", StrokeClass);
            xmlElement.SetAttribute("StrokeType", "Whiteboard2.MoreTools.FunTypeFreePolygon");
            xmlElement.SetAttribute("StrokeId", Id.ToString());
            DrawingAttributesExt.WriteToXml(xmlElement);
            XmlElement xmlElement3 = ownerDocument.CreateElement("PtPath");
            var stringBuilder = new StringBuilder();
            foreach (StylusPoint stylusPoint in StylusPoints)
            {
                if (stringBuilder.Length == 0)
                {
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0},{1},{2}", stylusPoint.X, stylusPoint.Y, stylusPoint.PressureFactor);
                }
                else
                {
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, ";{0},{1},{2}", stylusPoint.X, stylusPoint.Y, stylusPoint.PressureFactor);
                }
            }
            xmlElement3.SetAttribute("path", stringBuilder.ToString());
            xmlElement.AppendChild(xmlElement3);
            stringBuilder.Clear();
            xe.AppendChild(xmlElement);
        }
        /// <summary>
        /// Returns the axis-aligned box over all points, seeded from StylusPoints[0], so at least
        /// one point is required. For example, (10,20) and (30,5) give Rect(10,5,20,15). Pen width
        /// is not included.
        /// </summary>
        public override Rect GetBounds()
        {
            var val = StylusPoints[0].X;
            var val2 = StylusPoints[0].Y;
            var val3 = StylusPoints[0].X;
            var val4 = StylusPoints[0].Y;
            foreach (var stylusPoint in StylusPoints)
            {
                val = Math.Min(val, stylusPoint.X);
                val2 = Math.Min(val2, stylusPoint.Y);
                val3 = Math.Max(val3, stylusPoint.X);
                val4 = Math.Max(val4, stylusPoint.Y);
            }
            return new Rect(val, val2, val3 - val, val4 - val2);
        }
        /// <summary>
        /// Nothing is drawn until there are two points, so a stroke started from one point stays
        /// invisible.
        /// </summary>
        private void DrawBase(DrawingContext dc, DrawingAttributesExt attr)
        {
            if (StylusPoints.Count < 2)
            {
                return;
            }
            // Brushes and pens are frozen because they are created fresh for each draw and never
            // changed afterwards.
            var solidColorBrush = new SolidColorBrush(attr.Color);
            solidColorBrush.Freeze();
            var pen = new Pen(solidColorBrush, attr.Width);
            pen.Freeze();
            var solidColorBrush2 = new SolidColorBrush(attr.FillColor);
            solidColorBrush2.Freeze();
            // The Nonzero fill rule also fills the centre of a self-crossing outline such as a
            // star, which EvenOdd would leave empty.
            var pathGeometry = new PathGeometry
            {
                FillRule = FillRule.Nonzero
            };
            var pathFigure = new PathFigure
            {
                IsFilled = true
            };
            pathGeometry.Figures.Add(pathFigure);
            pathFigure.IsClosed = false;
            pathFigure.StartPoint = new Point(StylusPoints[0].X, StylusPoints[0].Y);
            // The loop also adds a segment to the start point itself, which gives a zero-length
            // first segment; each later point adds one edge.
            foreach (var stylusPoint in StylusPoints)
            {
                var item = new LineSegment
                {
                    Point = new Point(stylusPoint.X, stylusPoint.Y)
                };
                pathFigure.Segments.Add(item);
            }
            // Only a completed polygon strokes the edge from the last point back to the start.
            pathFigure.IsClosed = IsCompleted;
            dc.DrawGeometry(solidColorBrush2, pen, pathGeometry);
            if (IsShowFirstPoint)
            {
                var solidColorBrush3 = new SolidColorBrush(FirstPointRadius);
                solidColorBrush3.Freeze();
                var pen2 = new Pen(solidColorBrush3, 1.2);
                pen2.Freeze();
                // The marker is a filled circle of Radius centred on the first point, outlined
                // with a 1.2-wide pen in the same color.
                dc.DrawEllipse(solidColorBrush3, pen2, StylusPoints[0].ToPoint(), Radius, Radius);
            }
        }
        /// <summary>
        /// Each PtPath entry must hold at least three comma-separated parts, and a part that fails
        /// to parse keeps the default (0, 0, pressure 0.5). StrokeId must be an integer or
        /// int.Parse throws. The DrawingAttributes child is optional; PtPath is required.
        /// </summary>
        public static FreePolygonStroke Parse(XmlElement xe)
        {
            var attr = new DrawingAttributesExt();
            var id = int.Parse(xe.GetAttribute("StrokeId"));
            if (xe.SelectSingleNode("DrawingAttributes") is XmlElement xeDrawAttributes)
            {
                attr.Load(xeDrawAttributes);
            }
            var stylusPoints = new StylusPointCollection();
            if (xe.SelectSingleNode("PtPath") is not XmlElement xmlElement)
            {
                throw new Exception("丢失笔画中的点信息");
            }
            foreach (var text in xmlElement.GetAttribute("path").Split(';'))
            {
                var source = text.Split(',');
                var stylusPoint = new StylusPoint(0.0, 0.0, 0.5f);
                if (double.TryParse(source[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double result))
                {
                    stylusPoint.X = result;
                }
                if (double.TryParse(source[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result))
                {
                    stylusPoint.Y = result;
                }
                if (float.TryParse(source[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result2))
                {
                    stylusPoint.PressureFactor = result2;
                }
                stylusPoints.Add(stylusPoint);
            }
            // Loaded polygons are marked finished, so they draw closed.
            return new FreePolygonStroke(stylusPoints, attr, id)
            {
                IsCompleted = true
            };
        }
        public void CustomInvalidated() => OnInvalidated(new EventArgs());
        /// <summary>
        /// Returns every vertex in stroke order, including the first, as plain points.
        /// </summary>
        public IList<Point> GetTargetPoints()
        {
            var list = new List<Point>();
            foreach (var stylusPoint in StylusPoints)
            {
                list.Add(stylusPoint.ToPoint());
            }
            return list;
        }
    }
}
