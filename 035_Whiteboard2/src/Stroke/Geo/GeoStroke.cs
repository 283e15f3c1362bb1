/*
 * Models a template-based shape stroke in which one or two stylus points mark opposite corners of
 * a box and every cell of the ShapeTemplate is drawn between them. Rotation is not applied to the
 * points; it is kept in a RotateTransform centred on the midpoint of the first two points. That
 * transform is pushed during drawing, saved as RotateAngle, and folded into GetShowBounds and
 * GetTargetPoints. Transform turns rotating matrices into that angle and only moves the points by
 * the centre's shift. WriteToXml stores the template by name and copies its definition once into
 * the document's GeoTemplates, and the Parse overloads resolve the name back through ShapesCfg or
 * a supplied dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Whiteboard2.Core;
using Whiteboard2.Core.Selection;
using Whiteboard2.Others;
using Whiteboard2.WbCore;

namespace Whiteboard2.Stroke.Geo
{
    public class GeoStroke : StrokeExt, IAdsorbable
    {
        /// <summary>
        /// Holds the rotation angle and its centre. CenterX and CenterY must be refreshed whenever
        /// the points move, as RotateAngle and Transform do.
        /// </summary>
        private readonly RotateTransform _mTransform = new();
        private OneShape _shapeTemplate;
        public OneShape ShapeTemplate
        {
            get => _shapeTemplate;
            set
            {
                if (Equals(_shapeTemplate, value))
                {
                    return;
                }
                _shapeTemplate = value;
                OnPropertyChanged(nameof(ShapeTemplate));
            }
        }
        /// <summary>
        /// Both read the ends of the collection, so with a single point StartPoint and EndPoint are
        /// the same point.
        /// </summary>
        public StylusPoint StartPoint => StylusPoints.First();
        public StylusPoint EndPoint => StylusPoints.Last();
        public override StrokeMode StrokeMode => StrokeMode.Geo;
        public double RotateAngle
        {
            get
            {
                return _mTransform.Angle;
            }
            set
            {
                // The comparison avoids invalidating on an unchanged angle. The centre is
                // recomputed from the current points on every change.
                if (RotateAngle == value)
                {
                    return;
                }
                _mTransform.Angle = value;
                var ptCenter = CenterPoint;
                _mTransform.CenterX = ptCenter.X;
                _mTransform.CenterY = ptCenter.Y;
                OnInvalidated(EventArgs.Empty);
                OnPropertyChanged(nameof(RotateAngle));
            }
        }
        public Point CenterPoint
        {
            get
            {
                // With one point the centre is that point; otherwise it is the midpoint of the
                // first two. For example, (0,0) and (31,31) give (15.5,15.5).
                if (StylusPoints.Count == 1)
                {
                    return StylusPoints[0].ToPoint();
                }
                return new Point((StylusPoints[0].X + StylusPoints[1].X) / 2.0, (StylusPoints[0].Y + StylusPoints[1].Y) / 2.0);
            }
        }
        /// <summary>
        /// More than two points throw, since the shape is defined by at most a start corner and an
        /// end corner.
        /// </summary>
        public GeoStroke(StylusPointCollection points, DrawingAttributesExt attr) : base(points, attr)
        {
            if (points.Count > 2)
            {
                throw new ArgumentException("Too more stylus points.");
            }
        }
        private GeoStroke(StylusPointCollection points, DrawingAttributesExt attr, int id) : base(points, attr, id)
        {
            if (points.Count > 2)
            {
                throw new ArgumentException("Too more stylus points.");
            }
        }
        public override Rect GetShowBounds()
        {
            // Angles within one degree of a multiple of 180 use the base bounds; for example,
            // 360.4 % 180 is 0.4. C# % keeps the sign, so Math.Abs also covers negative angles
            // such as -180.5, whose remainder is -0.5.
            if (Math.Abs(RotateAngle % 180.0) < 1.0)
            {
                return base.GetShowBounds();
            }
            // Otherwise the four corners of the unrotated bounds are mapped through the RectHelper
            // transform for the current angle, and the rectangle enclosing them is returned.
            var bounds = GetBounds();
            var array = new[]
            {
                new Point(bounds.Left, bounds.Top),
                new Point(bounds.Left, bounds.Bottom),
                new Point(bounds.Right, bounds.Top),
                new Point(bounds.Right, bounds.Bottom)
            };
            var transformToRect = RectHelper.GetTransformToRect(bounds, bounds, RotateAngle);
            var list = new List<Point>();
            foreach (var point in array)
            {
                list.Add(transformToRect.Transform(point));
            }
            return RectHelper.GetPointsRect(list);
        }
        /// <summary>
        /// Appends the end point to a one-point stroke or replaces the existing end point. With
        /// zero points nothing changes, so the two-point limit holds.
        /// </summary>
        public void SetEndPoint(StylusPoint pt)
        {
            if (StylusPoints.Count == 1)
            {
                StylusPoints.Add(pt);
                return;
            }
            if (StylusPoints.Count == 2)
            {
                StylusPoints[1] = pt;
            }
        }
        protected override void DrawCore(DrawingContext dc, DrawingAttributes drawingAttributes)
        {
            // Only DrawingAttributesExt can be drawn; any other attributes give no output.
            if (drawingAttributes is not DrawingAttributesExt drawingAttributesExt)
            {
                return;
            }
            // When the template does not show a fill color, the passed attributes object itself
            // gets a transparent FillColor, so the change stays on that object after this draw.
            if (ShapeTemplate != null && drawingAttributesExt.FillColor != Colors.Transparent && !ShapeTemplate.IsShowAttrFillColor)
            {
                drawingAttributesExt.FillColor = Colors.Transparent;
            }
            if (ShapeTemplate == null)
            {
                return;
            }
            // The rotation is pushed only for a non-negligible angle, and the Pop below must stay
            // paired with this push.
            var pushed = Math.Abs(_mTransform.Angle) > 0.0001;
            if (pushed)
            {
                dc.PushTransform(_mTransform);
            }
            foreach (var shapeCellBase in ShapeTemplate.ShapeCellList)
            {
                // Each cell is drawn with the stroke attributes and, when selected, again straight
                // after with InnerDrawingAttributes, so the overlay alternates cell by cell.
                shapeCellBase.Draw(drawingAttributesExt, dc, StartPoint.ToPoint(), EndPoint.ToPoint());
                if (Selected)
                {
                    shapeCellBase.Draw(InnerDrawingAttributes, dc, StartPoint.ToPoint(), EndPoint.ToPoint());
                }
            }
            if (pushed)
            {
                dc.Pop();
            }
        }
        public override string StrokeClass => "WbCore_MT.Src.Geo.GeoStroke";
        /// <summary>
        /// ShapeTemplate must be set, because its ShapeName is read for both the Template child and
        /// StrokeType.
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
            xmlElement.SetAttribute("StrokeId", Id.ToString());
            // RotateAngle is written only when non-zero; Parse(xe, shapesCfg) reads it back with a
            // default of 0.
            if (Math.Abs(_mTransform.Angle) > 0.0001)
            {
                xmlElement.SetAttribute("RotateAngle", _mTransform.Angle.ToString(CultureInfo.InvariantCulture));
            }
            DrawingAttributesExt.WriteToXml(xmlElement);
            XmlElement xmlElement2 = ownerDocument.CreateElement("PtPath");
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
            xmlElement2.SetAttribute("path", stringBuilder.ToString());
            xmlElement.AppendChild(xmlElement2);
            stringBuilder.Clear();
            var xmlElement3 = ownerDocument.CreateElement("Template");
            xmlElement3.SetAttribute("TKey", ShapeTemplate.ShapeName);
            xmlElement.AppendChild(xmlElement3);
            xmlElement.SetAttribute("StrokeType", ShapeTemplate.ShapeName);
            var documentElement = ownerDocument.DocumentElement;
            if (documentElement == null)
            {
                throw new ApplicationException("无法获取 ownerDocument.DocumentElement");
            }
            // The template definition is saved into the root's GeoTemplates element only if no
            // Template child there has the same TKey, compared ignoring case, so a template shared
            // by many strokes is stored once. Without a GeoTemplates element nothing is saved.
            if (documentElement.SelectSingleNode("GeoTemplates") is XmlElement xmlElement4)
            {
                var flag = false;
                foreach (var element in xmlElement4.ChildNodes.OfType<XmlElement>())
                {
                    if (string.Equals(element.Name, "Template", StringComparison.OrdinalIgnoreCase) && string.Equals(element.GetAttribute("TKey"), ShapeTemplate.ShapeName, StringComparison.OrdinalIgnoreCase))
                    {
                        flag = true;
                        break;
                    }
                }
                if (!flag)
                {
                    ShapeTemplate.Save(xmlElement4);
                }
            }
            xe.AppendChild(xmlElement);
        }
        /// <summary>
        /// The rotation in the matrix is measured as the signed angle between (0,1) and its image.
        /// For example, a 90 degree rotation maps (0,1) to (-1,0), so AngleBetween returns 90 and
        /// that is added to the angle.
        /// </summary>
        public override void Transform(Matrix matrix, bool isApplyToStylusTip)
        {
            var vector = new Vector(0.0, 1.0);
            var vector2 = matrix.Transform(vector);
            if (Math.Abs(Vector.AngleBetween(vector, vector2)) > 0.0001)
            {
                _mTransform.Angle += Vector.AngleBetween(vector, vector2);
                var ptCenter = CenterPoint;
                // The points are not rotated; they are shifted by how far the matrix moves the
                // centre, so the box keeps its size and only the stored angle turns. Any scaling
                // in a rotating matrix is therefore not applied to the points.
                var point = matrix.Transform(ptCenter);
                if (point != ptCenter)
                {
                    var num = point.X - ptCenter.X;
                    var num2 = point.Y - ptCenter.Y;
                    for (var i = 0; i < StylusPoints.Count; i++)
                    {
                        var value = StylusPoints[i];
                        value.X += num;
                        value.Y += num2;
                        StylusPoints[i] = value;
                    }
                }
                else
                {
                    // When the centre does not move, no point changes, so invalidation is raised
                    // directly to redraw the new angle.
                    OnInvalidated(EventArgs.Empty);
                }
            }
            else
            {
                // Non-rotating matrices, such as moves and scales, go to the base transform of the
                // points.
                base.Transform(matrix, isApplyToStylusTip);
            }
            // The rotation centre follows the points after either branch.
            _mTransform.CenterX = CenterPoint.X;
            _mTransform.CenterY = CenterPoint.Y;
        }
        /// <summary>
        /// Loads a stroke written by WriteToXml. Each PtPath entry needs at least three
        /// comma-separated parts, and values that fail to parse keep the defaults (0, 0, pressure
        /// 0.5).
        /// </summary>
        public static GeoStroke Parse(XmlElement xe, ShapesCfg shapesCfg)
        {
            var attr = new DrawingAttributesExt();
            var id = int.Parse(xe.GetAttribute("StrokeId"));
            if (xe.SelectSingleNode("DrawingAttributes") is XmlElement xeDrawAttributes)
            {
                attr.Load(xeDrawAttributes);
            }
            var angle = XmlExtFunc.TryToGetDoubleAttribute(xe, "RotateAngle", 0.0);
            var stylusPoints = new StylusPointCollection();
            if (xe.SelectSingleNode("PtPath") is not XmlElement xmlElement)
            {
                throw new Exception("丢失笔画中的点信息");
            }
            foreach (var text in xmlElement.GetAttribute("path").Split(';'))
            {
                var source = text.Split(',');
                var stylusPoint = new StylusPoint(0.0, 0.0, 0.5f);
                if (double.TryParse(source[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result))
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
            // RotateAngle is set in the initializer after the points exist, so its centre comes
            // from the loaded points.
            GeoStroke strokeExt = new(stylusPoints, attr, id)
            {
                RotateAngle = angle
            };
            // The StrokeType attribute names the template; elements without it fall back to the
            // TKey of the Template child.
            var strokeType = xe.GetAttribute("StrokeType");
            if (string.IsNullOrWhiteSpace(strokeType))
            {
                if (xe.SelectSingleNode("Template") is not XmlElement xmlElement2)
                {
                    throw new Exception("找不到图形模版节点");
                }
                strokeType = xmlElement2.GetAttribute("TKey");
            }
            // A name that ShapesCfg cannot resolve throws instead of returning a stroke without a
            // template.
            strokeExt.ShapeTemplate = shapesCfg.FindOneShape(strokeType);
            if (strokeExt.ShapeTemplate == null)
            {
                throw new Exception("找不到图形模版");
            }
            return strokeExt;
        }
        /// <summary>
        /// Works like the other Parse but does not read RotateAngle. The template is looked up in
        /// ShapesCfg first and, failing that, in dic4Template, whose keys must match StrokeType
        /// under the dictionary's own comparison.
        /// </summary>
        public static GeoStroke Parse(XmlElement xe, IDictionary<string, OneShape> dic4Template, ShapesCfg shapesCfg)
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
                if (double.TryParse(source[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result))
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
            var strokeType = xe.GetAttribute("StrokeType");
            if (string.IsNullOrWhiteSpace(strokeType))
            {
                if (xe.SelectSingleNode("Template") is not XmlElement xmlElement2)
                {
                    throw new Exception("找不到图形模版节点");
                }
                strokeType = xmlElement2.GetAttribute("TKey");
            }
            var strokeExt = new GeoStroke(stylusPoints, attr, id)
            {
                ShapeTemplate = shapesCfg.FindOneShape(strokeType)
            };
            if (strokeExt.ShapeTemplate != null)
            {
                return strokeExt;
            }
            if (dic4Template == null || !dic4Template.ContainsKey(strokeType))
            {
                throw new Exception("找不到图形模版:" + strokeType);
            }
            // The fallback builds a new stroke over the same point collection, using the
            // dictionary template.
            return new GeoStroke(stylusPoints, attr, id)
            {
                ShapeTemplate = dic4Template[strokeType]
            };
        }
        /// <summary>
        /// Maps each template target point into the box between StartPoint and EndPoint through
        /// StaticFields.TransPosition, then rotates it by the current angle. Returns null when
        /// there is no template or it lists no targets.
        /// </summary>
        public IList<Point> GetTargetPoints()
        {
            if (ShapeTemplate != null && ShapeTemplate.TargetPoints.Count != 0)
            {
                var list = new List<Point>();
                var bounds = GetBounds();
                var transformToRect = RectHelper.GetTransformToRect(bounds, bounds, _mTransform.Angle);
                foreach (var pathNode in ShapeTemplate.TargetPoints)
                {
                    var point = StaticFields.TransPosition(StartPoint.ToPoint(), EndPoint.ToPoint(), pathNode);
                    list.Add(transformToRect.Transform(point));
                }
                return list;
            }
            return null;
        }
    }
}
