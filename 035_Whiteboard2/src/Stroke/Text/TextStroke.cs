/*
 * Draws a rotatable text box whose two stylus points are opposite corners of an axis-aligned
 * rectangle. The text is built by ToFormattedText from the font, culture and flow-direction
 * properties and wrapped to the rectangle's size. DrawCore draws it under a RotateTransform
 * centered on the rectangle's midpoint and clipped to the rectangle. Transform turns any rotation
 * in a matrix into a change of that angle plus a shift of the points, so the stored rectangle
 * never rotates. Parse and WriteToXml read and write an XML layout with an optional RotateAngle, a
 * PtPath point list and a TextContent child.
 */
using System;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using Whiteboard2.Core;
using Whiteboard2.Others;

namespace Whiteboard2.Stroke.Text
{
    public class TextStroke : StrokeExt
    {
        private CultureInfo _cultureInfo;
        private FlowDirection _flowDirection;
        private string _fontFamily;
        public override StrokeMode StrokeMode => StrokeMode.Text;

        /// <summary>
        /// Uses ordinal comparison, so strings that differ only by culture-sensitive rules still
        /// count as a change and redraw.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                if (string.Equals(_text, value, StringComparison.Ordinal))
                {
                    return;
                }

                _text = value;
                this.OnPropertyChanged(nameof(this.Text));
                this.OnInvalidated(new EventArgs());
            }
        }

        public CultureInfo CultureInfo
        {
            get { return this._cultureInfo; }
            set
            {
                if (Equals(this._cultureInfo, value))
                {
                    return;
                }

                this._cultureInfo = value;
                this.OnPropertyChanged(nameof(this.CultureInfo));
            }
        }

        public FlowDirection FlowDirection
        {
            get { return this._flowDirection; }
            set
            {
                if (this._flowDirection == value)
                {
                    return;
                }

                this._flowDirection = value;
                this.OnPropertyChanged(nameof(this.FlowDirection));
            }
        }

        public string FontFamily
        {
            get { return this._fontFamily; }
            set
            {
                if (string.Equals(this._fontFamily, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._fontFamily = value;
                this.OnPropertyChanged(nameof(this.FontFamily));
            }
        }

        public double FontSize
        {
            get { return this._fontSize; }
            set
            {
                if (this._fontSize == value)
                {
                    return;
                }

                this._fontSize = value;
                this.OnPropertyChanged(nameof(this.FontSize));
                this.OnInvalidated(new EventArgs());
            }
        }


        public Point CenterPoint
        {
            // Needs at least two points. For example, corners (10,20) and (210,120) give (110,70).
            // The transform centers in Parse and Transform are taken from this value.
            get { return new Point((StylusPoints[0].X + StylusPoints[1].X) / 2, (StylusPoints[0].Y + StylusPoints[1].Y) / 2); }
        }

        private string _text = string.Empty;
        private double _fontSize = 30;

        /// <summary>
        /// Angle reads and writes this transform. Its centre is updated at the end of
        /// Transform and when a stroke is loaded.
        /// </summary>
        RotateTransform _transFrom = new RotateTransform();

        //旋转角度
        public double Angle
        {
            get
            {
                return _transFrom.Angle;
            }
            set
            {
                if (Angle == value) { return; }

                _transFrom.Angle = value;
                this.OnInvalidated(new EventArgs());
                this.OnPropertyChanged(nameof(Angle));
            }
        }

        public TextStroke(
            StylusPointCollection lstPoints,
            DrawingAttributesExt attr) : base(lstPoints, attr)
        {
            // Runs after the base constructor, so the defaults go through the setters and raise
            // their change events.
            this.InitTextProperties();
        }

        internal TextStroke(
            StylusPointCollection lstPoints,
            DrawingAttributesExt attr, int id) : base(lstPoints, attr, id)
        {
            this.InitTextProperties();
        }

        private void InitTextProperties()
        {
            // FontSize is set to 30, which matches the field's initial value, so that call raises
            // no event.
            this.CultureInfo = CultureInfo.CurrentCulture;
            this.FlowDirection = FlowDirection.LeftToRight;
            this.FontSize = 30;
            this.FontFamily = "宋体";
        }

        /// <summary>
        /// The width and height become MaxTextWidth and MaxTextHeight. DrawCore passes the
        /// rectangle's size, so text wraps at its width and is cut off at its height.
        /// </summary>
        public FormattedText ToFormattedText(Color color, double width, double height)
        {
            SolidColorBrush brush = new SolidColorBrush(color);

            if (!brush.IsFrozen && brush.CanFreeze)
            {
                brush.Freeze();
            }

            FormattedText result = new FormattedText(this.Text, this.CultureInfo, this.FlowDirection,
                new Typeface(this.FontFamily), this.FontSize, brush)
            {
                MaxTextWidth = width,
                MaxTextHeight = height
            };

            return result;
        }

        public static StrokeExt Parse(XmlElement xe)
        {
            var drawingAttributesExt = new DrawingAttributesExt();
            var strokeId = int.Parse(xe.GetAttribute("StrokeId"));
            var strokeType = xe.GetAttribute("StrokeType");
            if (xe.SelectSingleNode("DrawingAttributes") is XmlElement xeAttr)
            {
                drawingAttributesExt.Load(xeAttr);
            }

            //旋转角度
            var angle = xe.TryToGetDoubleAttribute("RotateAngle", 0d);
            // Numbers are read with the invariant culture, the same culture WriteToXml formats them
            // with.
            var stylusPoints = new StylusPointCollection();
            if (!(xe.SelectSingleNode("PtPath") is XmlElement xeStrokePoints))
            {
                throw new Exception("丢失笔画中的点信息");
            }

            // Each entry is "x,y,pressure". Fields that fail to parse leave X or Y at 0 and
            // pressure at 0.5.
            string[] full = xeStrokePoints.GetAttribute("path").Split(new char[]
            {
                ';'
            });
            foreach (string text in full)
            {
                string[] array2 = text.Split(new char[]
                {
                    ','
                });
                var stylusPoint = new StylusPoint(0, 0, 0.5f);
                if (double.TryParse(array2[0], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out double x))
                {
                    stylusPoint.X = x;
                }

                if (double.TryParse(array2[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out x))
                {
                    stylusPoint.Y = x;
                }

                if (float.TryParse(array2[2], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float pressureFactor))
                {
                    stylusPoint.PressureFactor = pressureFactor;
                }

                stylusPoints.Add(stylusPoint);
            }

            // The internal constructor keeps the stored id. StrokeType is restored from the
            // attribute so that WriteToXml writes the same value back.
            TextStroke textStroke = new TextStroke(stylusPoints, drawingAttributesExt, strokeId)
            {
                StrokeType = strokeType
            };

            //赋值旋转角度
            textStroke._transFrom.Angle = angle;
            // The angle is written to the transform directly, with no change events. Its center is
            // then set from CenterPoint, which needs at least two points in PtPath.
            textStroke._transFrom.CenterX = textStroke.CenterPoint.X;
            textStroke._transFrom.CenterY = textStroke.CenterPoint.Y;

            if (xe.SelectSingleNode("TextContent") is XmlElement xmlElementText)
            {
                textStroke.Text = xmlElementText.GetAttribute("Text");
                // CultureInfo.ToString in WriteToXml writes the culture name, which this
                // constructor accepts.
                textStroke.CultureInfo = new CultureInfo(xmlElementText.GetAttribute("CultureInfo"));
                // Enum.Parse throws if FlowDirection is missing or is not an enum name, and
                // double.Parse does the same for FontSize.
                textStroke.FlowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection),
                    xmlElementText.GetAttribute("FlowDirection"));
                textStroke.FontSize = double.Parse(xmlElementText.GetAttribute("FontSize"), CultureInfo.InvariantCulture);
                textStroke.FontFamily = xmlElementText.GetAttribute("FontFamily");
            }
            else
            {
                // Without TextContent the method returns null rather than throwing, so callers of
                // Parse, including TextStrokeFactory, can receive null.
                return null;
            }

            return textStroke;
        }

        public TextStroke Clone()
        {
            if (!(base.Clone() is TextStroke p))
            {
                throw new ApplicationException("Clone 失败,得到的对象类型不为 TextStroke");
            }

            // Gives the copy its own RotateTransform, so rotating one stroke cannot change the
            // other's angle or center.
            p._transFrom = this._transFrom.Clone();

            p.Text = this.Text;
            p.CultureInfo = this.CultureInfo;
            p.FlowDirection = this.FlowDirection;
            p.FontSize = this.FontSize;
            p.FontFamily = this.FontFamily;
            return p;
        }

        public override Rect GetShowBounds()
        {
            // The C# remainder keeps the sign of the angle. So 0.5, -0.5 and 180.5 take the base
            // bounds, while 179.5 (remainder 179.5) and 90 go through the rotated-corner path
            // below.
            if (Math.Abs(this.Angle % 180) < 1)
            {
                return base.GetShowBounds();
            }

            Rect rect = GetBounds();
            Point[] pts =
            {
                new Point(rect.Left, rect.Top),
                new Point(rect.Left, rect.Bottom),
                new Point(rect.Right, rect.Top),
                new Point(rect.Right, rect.Bottom)
            };
            // The four corners of GetBounds are mapped through the matrix that GetTransformToRect
            // builds from the rectangle and Angle. The mapped points are then passed to
            // GetPointsRect.
            Matrix transform = rect.GetTransformToRect(rect, this.Angle);
            var list = new System.Collections.Generic.List<Point>();
            foreach (Point a in pts)
            {
                list.Add(transform.Transform(a));
            }

            return list.GetPointsRect();
        }

        public override string StrokeClass => "WbCore_MT.Src.Text.TextStroke";

        public override void WriteToXml(XmlElement xe)
        {
            XmlDocument ownerDocument = xe.OwnerDocument;
            if (ownerDocument == null)
            {
                throw new ApplicationException("无法获取 OwnerDocument");
            }

            XmlElement xmlElement = ownerDocument.CreateElement("OneStroke");
            xmlElement.SetAttribute("StrokeClass", this.StrokeClass);
            xmlElement.SetAttribute("StrokeId", this.Id.ToString());
            if (string.IsNullOrWhiteSpace(this.StrokeType))
            {
                // Assigns the default to the stroke itself, not just to the XML, so the stroke
                // keeps this StrokeType after saving.
                this.StrokeType = "Whiteboard2.FunTypeText";
            }

            xmlElement.SetAttribute("StrokeType", this.StrokeType);
            //旋转角度
            if (Math.Abs(_transFrom.Angle) > 0.0001)
            {
                xmlElement.SetAttribute("RotateAngle", _transFrom.Angle.ToString(CultureInfo.InvariantCulture));

            }
            base.DrawingAttributesExt.WriteToXml(xmlElement);


            // Points use the invariant culture, e.g. "10,20,0.5;210,120,0.5".
            XmlElement xmlElement2 = ownerDocument.CreateElement("PtPath");
            StringBuilder stringBuilder = new StringBuilder();
            foreach (StylusPoint styPoint in StylusPoints)
            {
                if (stringBuilder.Length == 0)
                {
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, "{0},{1},{2}", styPoint.X, styPoint.Y, styPoint.PressureFactor);
                }
                else
                {
                    stringBuilder.AppendFormat(CultureInfo.InvariantCulture, ";{0},{1},{2}", styPoint.X, styPoint.Y, styPoint.PressureFactor);
                }
            }

            xmlElement2.SetAttribute("path", stringBuilder.ToString());
            xmlElement.AppendChild(xmlElement2);
            stringBuilder.Clear();

            XmlElement xmlElement3 = ownerDocument.CreateElement("TextContent");
            xmlElement.AppendChild(xmlElement3);
            // The FormattedText carries the same Text string, so the colour and 100×100 size
            // passed here do not affect what is written.
            xmlElement3.SetAttribute("Text", this.ToFormattedText(Colors.Black, 100, 100).Text);
            xmlElement3.SetAttribute("CultureInfo", this.CultureInfo.ToString());
            xmlElement3.SetAttribute("FlowDirection", this.FlowDirection.ToString());
            xmlElement3.SetAttribute("FontSize", this.FontSize.ToString(CultureInfo.InvariantCulture));
            xmlElement3.SetAttribute("FontFamily", this.FontFamily);
            xe.AppendChild(xmlElement);
        }

        protected override void DrawCore(DrawingContext dc, DrawingAttributes drawingAttributes)
        {
            //获取区域
            Point st = new Point(); ;
            Point et = new Point();
            // Taking the min and max of each axis lets the two points be any pair of opposite
            // corners. For example, (210,120) and (10,20) give st (10,20), et (210,120), and a
            // 200×100 area.
            st.X = Math.Min(StylusPoints[0].X, StylusPoints[1].X);
            st.Y = Math.Min(StylusPoints[0].Y, StylusPoints[1].Y);
            et.X = Math.Max(StylusPoints[0].X, StylusPoints[1].X);
            et.Y = Math.Max(StylusPoints[0].Y, StylusPoints[1].Y);

            Rect rect = new Rect(st, et);
            var rectGeom = new RectangleGeometry
            {
                Rect = rect
            };
            //文本旋转
            dc.PushTransform(_transFrom);
            dc.PushClip(rectGeom);
            // The first pass uses the colour from the drawingAttributes argument. The selected
            // state adds a second pass in InnerDrawingAttributes' colour on top, plus a dashed
            // border.
            dc.DrawText(ToFormattedText(drawingAttributes.Color, et.X - st.X, et.Y - st.Y), st);
            if (Selected)
            {
                // A 1-pixel black pen with a 2-unit dash pattern and an offset of 1, used for the
                // selection border.
                Pen pen = new Pen(System.Windows.Media.Brushes.Black, 1)
                {
                    DashStyle = new DashStyle(new[] { 2.0 }, 1)
                };

                if (!pen.IsFrozen && pen.CanFreeze)
                {
                    pen.Freeze();
                }

                dc.DrawText(ToFormattedText(this.InnerDrawingAttributes.Color, et.X - st.X, et.Y - st.Y), st);
                dc.DrawRectangle(null, pen, rect);
            }
            dc.Pop();
            dc.Pop();
        }

        public override void Transform(Matrix matrix, bool isApplyToStylusTip)
        {
            // A vector transform ignores the matrix offset, so pure moves never count as rotation.
            // A 90° rotation maps (0,1) to (-1,0), and AngleBetween returns 90.
            Vector vector = new Vector(0.0, 1.0);
            Vector vector2 = matrix.Transform(vector);
            if (Math.Abs(Vector.AngleBetween(vector, vector2)) > 0.0001)
            {
                // The rotation is added to the angle instead of being applied to the points. Only
                // the change in the center's position is applied to the points, so any scale
                // inside a rotating matrix does not change the rectangle's size.
                this._transFrom.Angle += Vector.AngleBetween(vector, vector2);
                Point centerPoint = this.CenterPoint;
                Point point = matrix.Transform(centerPoint);
                if (point != centerPoint)
                {
                    var dx = point.X - centerPoint.X;
                    var dy = point.Y - centerPoint.Y;
                    for (var i = 0; i < StylusPoints.Count; i++)
                    {
                        StylusPoint curPt = this.StylusPoints[i];
                        curPt.X = curPt.X + dx;
                        curPt.Y = curPt.Y + dy;
                        this.StylusPoints[i] = curPt;
                    }
                }
            }
            else
            {
                // Matrices without rotation, such as moves and scales, transform the stylus points
                // directly through the base class.
                base.Transform(matrix, isApplyToStylusTip);
            }
            // Runs in both branches, so the rotation center always follows the rectangle's current
            // midpoint.
            this._transFrom.CenterX = this.CenterPoint.X;
            this._transFrom.CenterY = this.CenterPoint.Y;
        }
    }
}
