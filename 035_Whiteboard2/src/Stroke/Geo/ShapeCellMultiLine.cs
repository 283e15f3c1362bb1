/*
 * Draws one straight segment between two stored positions in one of several styles, and stores
 * those positions as XML. Draw picks a routine from MyLineType: a plain or dotted line, a line
 * with an open arrowhead at one or both ends, or a wave. Each routine first maps Pos1 and Pos2
 * through StaticFields.TransPosition with the ptStart and ptEnd arguments, while Save and
 * GetTargetPoints use the stored values as they are. The wave builds a zigzag with GetWavePoints,
 * smooths it into cubic Bezier control points with CardinalSpline, and clips it to the circle
 * spanning the two ends. Load and Save exchange the Pos1, Pos2, LineType and ThicknessRate
 * attributes.
 */
using Whiteboard2.Core;
using Whiteboard2.WbCore;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Whiteboard2.Stroke.Geo
{
    public class ShapeCellMultiLine : ShapeCellBase
    {
        #region 字段
        /// <summary>
        /// Stored start and end of the segment, before TransPosition is applied; drawing code only
        /// ever uses the transformed copies.
        /// </summary>
        public Point Pos1;
        public Point Pos2;
        /// <summary>
        /// Null means no style has been set; Draw replaces null with TypeNone on this field itself,
        /// so after one draw Save also writes a LineType attribute.
        /// </summary>
        public LineType? MyLineType;
        /// <summary>
        /// Defaults to 1; Save omits it while it is within 0.0001 of 1, and Load falls back to 1
        /// when it is absent or unreadable.
        /// </summary>
        public double ThicknessRate = 1d;
        #endregion

        #region 内部方法
        /// <summary>
        /// Places the two control points around the middle of three consecutive points, each offset
        /// from the middle point by tension times the chord from the first to the third point, one
        /// before and one after, so the curve passes the middle point parallel to that chord. For
        /// example (0,0), (4,4), (8,0) with tension 0.2 give chord (8,0) and controls (2.4,4) and
        /// (5.6,4).
        /// </summary>
        static void CalcCurve(IReadOnlyList<Point> lstPoints,
                      double tension,
                      out Point pt1,
                      out Point pt2)
        {
            double d = lstPoints[2].X - lstPoints[0].X;
            double e = lstPoints[2].Y - lstPoints[0].Y;
            pt1 = new Point(lstPoints[1].X - (tension * d), lstPoints[1].Y - (tension * e));
            pt2 = new Point(lstPoints[1].X + (tension * d), lstPoints[1].Y + (tension * e));

        }
        /// <summary>
        /// Control point for an open end, placed on the straight line from the end point toward its
        /// neighbour at the fraction tension of the way; end (0,0), neighbour (8,0) and tension 0.2
        /// give (1.6,0).
        /// </summary>
        static void CalcCurveEnd(Point ptEnd,
                     Point ptAdj,
                     double tension,
                     out Point pt)
        {
            pt = new Point(tension * (ptAdj.X - ptEnd.X) + ptEnd.X, tension * (ptAdj.Y - ptEnd.Y) + ptEnd.Y);
        }
        /// <summary>
        /// 用三次贝塞尔曲线连接将所有点连接起来
        /// 参考：https://en.wikipedia.org/wiki/Cubic_Hermite_spline#Cardinal_spline
        /// </summary>
        /// <param name="points">连接点。每两个点用一个曲线连接</param>
        public static PointCollection CardinalSpline(PointCollection points, Double t, Boolean isClosed)
        {
            // The caller's t is scaled by a third before use, so DrawWaveLine's 0.6 becomes 0.2.
            var tension = t * (1d / 3d);    // 3次样条曲线最佳张力值是1/3
            // Entries follow the pattern anchor, control, control, anchor, so anchor k sits at
            // index 3k. Open input of n points gives 3n-2 entries, such as 7 for 3 points. Closed
            // input gives 3n+1 entries, such as 10 for 3 points, and the last entry repeats the
            // first point. At least two points are needed, because the open end controls read
            // points[1] and points[Count-2].
            var count = isClosed ? (points.Count + 1) * 3 - 2 : points.Count * 3 - 2; // n个点有n-1条曲线，每个曲线有3个控制点；开环曲线最后一个点没有控制点，因此控制点总数是3*(n-1)+1，闭环曲线则是3*n；
            var pts = new Point[count];
            for (var i = 0; i < count; i++)
            {
                pts[i] = new Point();
            }
            // Open curve: the first anchor and its outgoing control, pulled straight toward the
            // second point.
            if (!isClosed)
            {
                CalcCurveEnd(points[0], points[1], tension, out Point p1);
                pts[0] = points[0];
                pts[1] = p1;
            }
            // Each pass handles interior point i+1, writing its incoming control to 3i+2, the
            // point itself to 3i+3 and its outgoing control to 3i+4. Open input stops before the
            // last point, whose control comes from CalcCurveEnd. Closed input also covers the last
            // point, and the modulo wraps its following neighbour to points[0].
            for (var i = 0; i < points.Count - (isClosed ? 1 : 2); i++)
            {
                CalcCurve(new Point[] { points[i], points[i + 1], points[(i + 2) % points.Count] },
                    tension,
                    out Point p1,
                    out Point p2);
                pts[3 * i + 2] = p1;
                pts[3 * i + 3] = points[i + 1];
                pts[3 * i + 4] = p2;
            }
            // Closed curve: the start point takes its controls from the last point and the second
            // point. Its incoming control goes just before the repeated start at the end, and its
            // outgoing control goes to index 1. For 3 closed points the loop fills entries 2 to 7,
            // this block fills 0, 1, 8 and 9, and the result is three Bezier curves.
            if (isClosed)
            {
                CalcCurve(new Point[] { points[points.Count - 1], points[0], points[1] },
                   tension,
                   out Point p1,
                   out Point p2);
                pts[count - 2] = p1;
                pts[0] = points[0];
                pts[1] = p2;
                pts[count - 1] = pts[0];
            }
            else
            {
                // Open curve: the last point and its incoming control, pulled straight toward the
                // point before it.
                CalcCurveEnd(points[points.Count - 1], points[points.Count - 2], tension, out Point p1);
                pts[count - 2] = p1;
                pts[count - 1] = points[points.Count - 1];
            }


            return new PointCollection(pts);
        }


        /// <param name="interval">波浪线的高度</param>
        public static PointCollection GetWavePoints(double interval, Point ptStart, Point ptEnd)
        {
            // Builds a zigzag of anchors along the segment. For each step of length interval it
            // adds a peak off to one side and then the step's end point, alternating sides, which
            // gives 2*count+1 points. For example (0,0) to (20,0) with interval 8 gives count 3
            // and the points (0,0), (4,4), (8,0), (12,-4), (16,0), (20,4), (24,0).
            PointCollection pts = new PointCollection();
            pts.Add(ptStart);
            var deltax = ptEnd.X - ptStart.X;
            var deltay = ptEnd.Y - ptStart.Y;
            var dist = StaticFields.Distance(ptStart, ptEnd);
            // Coincident ends return only the start point, which DrawWaveLine treats as nothing to
            // draw.
            if (Math.Abs(dist) < 0.0001)
            {
                return pts;
            }

            //每次计算会产生两个点，因此波长减半
            int count = (int)Math.Ceiling(dist / interval);
            // The step count rounds up, so the last step can end past ptEnd: 20 / 8 gives 3 steps
            // that reach 24. DrawWaveLine's clip cuts off that overshoot.
            if (count < 1)
            {
                count = 1;
            }
            // One step vector, interval long, along the unit direction from ptStart to ptEnd.
            var deltax1 = interval * (deltax / dist);
            var deltay1 = interval * (deltay / dist);

            //计算宽度方向上的点
            for (var i = 1; i <= count; i++)
            {
                Point p2 = new Point()
                {
                    X = ptStart.X + deltax1 * i,
                    Y = ptStart.Y + deltay1 * i,
                };
                Point p1 = new Point()
                {
                    X = ptStart.X + deltax1 * (i - 1),
                    Y = ptStart.Y + deltay1 * (i - 1),
                };
                // The step is turned 45 degrees, to opposite sides on odd and even steps, and
                // scaled by sqrt(2)/2. The peak therefore lands half a step along the line and
                // half a step to the side: for step (8,0) the first peak is offset (4,4) from the
                // step start and the second (4,-4).
                const double angle = Math.PI / 4;
                var sinx = Math.Sin(angle);
                var cosx = Math.Cos(angle);
                if ((i) % 2 == 0)
                {
                    sinx = sinx * -1;
                }
                var sqrt2 = (Math.Sqrt(2) / 2);
                Point ptmiddle = new Point()
                {
                    X = p1.X + (((deltax1 * cosx) - (deltay1 * sinx)) * sqrt2),
                    Y = p1.Y + (((deltax1 * sinx) + (deltay1 * cosx)) * sqrt2),
                };
                pts.Add(ptmiddle);
                pts.Add(p2);
            }
            return pts;

        }
        #endregion

        #region 方法
        /// <summary>
        /// Used for TypeNone and Type01: one stroke between the transformed positions, with a
        /// frozen brush and pen of width attr.Width.
        /// </summary>
        public void DrawSolidLine(DrawingAttributesExt attr,
                                  DrawingContext dc,
                                 Point ptStart,
                                 Point ptEnd)
        {
            var w = attr.Width;

            SolidColorBrush brush = new SolidColorBrush(attr.Color);
            brush.Freeze();
            var pen = new Pen(brush, w);
            pen.Freeze();
            dc.DrawLine(pen, StaticFields.TransPosition(ptStart, ptEnd, Pos1), StaticFields.TransPosition(ptStart, ptEnd, Pos2));
        }
        /// <summary>
        /// Draws the shaft with triangle caps at both ends, then one open arrowhead at the Pos2
        /// end. The arrowhead is built in a local frame where the shaft runs from the tip toward
        /// +X, and is then rotated into place.
        /// </summary>
        public void DrawDoubleArrowLine(DrawingAttributesExt attr,
                                           DrawingContext dc,
                                          Point ptStart,
                                          Point ptEnd)
        {
            var w = attr.Width;
            SolidColorBrush brush = new SolidColorBrush(attr.Color);
            brush.Freeze();
            var pen = new Pen(brush, w)
            {
                EndLineCap = PenLineCap.Triangle, // 有回退的箭头
                StartLineCap = PenLineCap.Triangle,
            };
            pen.Freeze();
            var ptp1 = StaticFields.TransPosition(ptStart, ptEnd, Pos1);
            var ptp2 = StaticFields.TransPosition(ptStart, ptEnd, Pos2);
            dc.DrawLine(pen, ptp1, ptp2);
            // Rotates about the Pos2 tip by the direction from the tip back toward Pos1. For Pos1
            // (0,0) and Pos2 (100,0) that direction is a half turn, so the barb ends (112,5) and
            // (112,-5) land at (88,-5) and (88,5): 12 units back along the shaft and 5 to each
            // side.
            RotateTransform rt = new RotateTransform()
            {
                CenterX = ptp2.X,
                CenterY = ptp2.Y,
                Angle = StaticFields.RadianToAngle(Math.Atan2(ptp1.Y - ptp2.Y, ptp1.X - ptp2.X)),
            };
            // Everything drawn until the matching Pop is rotated, so Push and Pop must stay
            // paired.
            dc.PushTransform(rt);
            Point pt1 = new Point()
            {
                X = ptp2.X + 12f,
                Y = ptp2.Y + 5f,
            };
            Point pt2 = new Point()
            {
                X = ptp2.X + 12f,
                Y = ptp2.Y - 5f,
            };

            var barbPen = new Pen()
            {
                Brush = pen.Brush,
                Thickness = pen.Thickness * 0.99,
            };
            barbPen.Freeze();
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pg.Figures.Add(pf);
            // An open figure strokes the barb as two lines meeting at the tip, with no third side
            // between the barb ends.
            pf.IsClosed = false; // 这个很重要，必须为false
            pf.StartPoint = pt1;
            LineSegment ls = new LineSegment()
            {
                Point = ptp2,
            };
            pf.Segments.Add(ls);
            LineSegment ls2 = new LineSegment()
            {
                Point = pt2,
            };
            pf.Segments.Add(ls2);
            // A default Color has zero alpha, so the fill is transparent and only the barb strokes
            // show.
            Brush b = new SolidColorBrush(new Color());
            b.Freeze();
            dc.DrawGeometry(b, barbPen, pg);
            dc.Pop();
        }
        /// <summary>
        /// Type03: the mirror of the Pos2 arrow routine, with the arrowhead at the Pos1 end,
        /// rotated about ptp1 by the direction from Pos1 toward Pos2.
        /// </summary>
        public void DrawLineType03(DrawingAttributesExt attr,
                                     DrawingContext dc,
                                    Point ptStart,
                                    Point ptEnd)
        {
            var w = attr.Width;
            SolidColorBrush brush = new SolidColorBrush(attr.Color);
            brush.Freeze();
            var pen = new Pen(brush, w)
            {
                EndLineCap = PenLineCap.Triangle, // 有回退的箭头
                StartLineCap = PenLineCap.Triangle,
            };
            pen.Freeze();
            var ptp1 = StaticFields.TransPosition(ptStart, ptEnd, Pos1);
            var ptp2 = StaticFields.TransPosition(ptStart, ptEnd, Pos2);
            dc.DrawLine(pen, ptp1, ptp2);



            RotateTransform rt = new RotateTransform()
            {
                CenterX = ptp1.X,
                CenterY = ptp1.Y,
                Angle = StaticFields.RadianToAngle(Math.Atan2(ptp2.Y - ptp1.Y, ptp2.X - ptp1.X)),
            };
            dc.PushTransform(rt);
            Point pt1 = new Point()
            {
                X = ptp1.X + 12f,
                Y = ptp1.Y + 5f,
            };
            Point pt2 = new Point()
            {
                X = ptp1.X + 12f,
                Y = ptp1.Y - 5f,
            };
            var barbPen = new Pen()
            {
                Brush = pen.Brush,
                Thickness = pen.Thickness * 0.99,
            };
            barbPen.Freeze();
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pg.Figures.Add(pf);
            pf.IsClosed = false; // 这个很重要，必须为false
            pf.StartPoint = pt1;
            LineSegment ls = new LineSegment()
            {
                Point = ptp1,
            };
            pf.Segments.Add(ls);
            LineSegment ls2 = new LineSegment()
            {
                Point = pt2,
            };
            pf.Segments.Add(ls2);
            Brush b = new SolidColorBrush(new Color());
            b.Freeze();
            dc.DrawGeometry(b, barbPen, pg);
            dc.Pop();
        }
        /// <summary>
        /// Type04: the shaft plus an arrowhead at each end. Each arrowhead is drawn under its own
        /// pushed rotation, which is popped before the next one is drawn, and both share the barb
        /// pen and the transparent fill.
        /// </summary>
        public void DrawLineType04(DrawingAttributesExt attr,
                                       DrawingContext dc,
                                      Point ptStart,
                                      Point ptEnd)
        {
            var w = attr.Width;
            SolidColorBrush brush = new SolidColorBrush(attr.Color);
            brush.Freeze();
            var pen = new Pen(brush, w)
            {
                EndLineCap = PenLineCap.Triangle, // 有回退的箭头
                StartLineCap = PenLineCap.Triangle,
            };
            pen.Freeze();
            var ptp1 = StaticFields.TransPosition(ptStart, ptEnd, Pos1);
            var ptp2 = StaticFields.TransPosition(ptStart, ptEnd, Pos2);
            dc.DrawLine(pen, ptp1, ptp2);



            RotateTransform rt = new RotateTransform()
            {
                CenterX = ptp1.X,
                CenterY = ptp1.Y,
                Angle = StaticFields.RadianToAngle(Math.Atan2(ptp2.Y - ptp1.Y, ptp2.X - ptp1.X)),
            };
            dc.PushTransform(rt);
            Point pt1 = new Point()
            {
                X = ptp1.X + 12f,
                Y = ptp1.Y + 5f,
            };
            Point pt2 = new Point()
            {
                X = ptp1.X + 12f,
                Y = ptp1.Y - 5f,
            };
            var barbPen = new Pen()
            {
                Brush = pen.Brush,
                Thickness = pen.Thickness * 0.99,
            };
            barbPen.Freeze();
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pg.Figures.Add(pf);
            pf.IsClosed = false; // 这个很重要，必须为false
            pf.StartPoint = pt1;
            LineSegment ls = new LineSegment()
            {
                Point = ptp1,
            };
            pf.Segments.Add(ls);
            LineSegment ls2 = new LineSegment()
            {
                Point = pt2,
            };
            pf.Segments.Add(ls2);
            Brush b = new SolidColorBrush(new Color());
            b.Freeze();
            dc.DrawGeometry(b, barbPen, pg);
            dc.Pop();

            // Second arrowhead: the transform and geometry are rebuilt for the Pos2 tip after the
            // first rotation has been popped.
            rt = new RotateTransform()
            {
                CenterX = ptp2.X,
                CenterY = ptp2.Y,
                Angle = StaticFields.RadianToAngle(Math.Atan2(ptp1.Y - ptp2.Y, ptp1.X - ptp2.X)),
            };
            dc.PushTransform(rt);
            Point op1 = new Point()
            {
                X = ptp2.X + 12f,
                Y = ptp2.Y + 5f,
            };
            Point op2 = new Point()
            {
                X = ptp2.X + 12f,
                Y = ptp2.Y - 5f,
            };
            pg = new PathGeometry();
            pf = new PathFigure();
            pg.Figures.Add(pf);
            pf.IsClosed = false; // 这个很重要，必须为false
            pf.StartPoint = op1;
            ls = new LineSegment()
            {
                Point = ptp2,
            };
            pf.Segments.Add(ls);
            ls2 = new LineSegment()
            {
                Point = op2,
            };
            pf.Segments.Add(ls2);
            dc.DrawGeometry(b, barbPen, pg);
            dc.Pop();
        }
        /// <summary>
        /// Type05: the plain line drawn with the Dot dash pattern, whose dash lengths scale with
        /// the pen thickness.
        /// </summary>
        public void DrawDotLine(DrawingAttributesExt attr,
                                    DrawingContext dc,
                                   Point ptStart,
                                   Point ptEnd)
        {
            var w = attr.Width;
            SolidColorBrush brush = new SolidColorBrush(attr.Color);
            brush.Freeze();
            var pen = new Pen(brush, w)
            {
                DashStyle = DashStyles.Dot, // 虚线。type05 Dot
            };
            pen.Freeze();
            dc.DrawLine(pen, StaticFields.TransPosition(ptStart, ptEnd, Pos1), StaticFields.TransPosition(ptStart, ptEnd, Pos2));
        }


        /// <summary>
        /// Type06: turns the transformed segment into a smoothed zigzag and draws it clipped to a
        /// circle.
        /// </summary>
        public void DrawWaveLine(DrawingAttributesExt attr,
                                  DrawingContext dc,
                                 Point ptStart,
                                 Point ptEnd)
        {
            var w = attr.Width;
            SolidColorBrush brush = new SolidColorBrush(attr.Color);
            brush.Freeze();
            var pen = new Pen(brush, w);
            pen.Freeze();
            var pStart = StaticFields.TransPosition(ptStart, ptEnd, Pos1);
            var pEnd = StaticFields.TransPosition(ptStart, ptEnd, Pos2);
            var dist = StaticFields.Distance(pStart, pEnd);
            // With interval 8 and tension 0.6, a 20-unit segment yields 7 wave points, which
            // become 19 spline entries and then 6 Bezier curves.
            const double interval = 8d;
            var ptsOrigin = GetWavePoints(interval, pStart, pEnd);
            // Fewer than two points means the ends coincide, and CardinalSpline needs at least
            // two.
            if (ptsOrigin.Count < 2)
            {
                return;
            }

            const double tension = 0.6d;
            var pts = CardinalSpline(ptsOrigin, tension, false);
            PathGeometry pg = new PathGeometry();
            PathFigure pf = new PathFigure();
            pg.Figures.Add(pf);
            pf.IsClosed = false;
            pf.StartPoint = pts[0];
            // Each Bezier curve takes the next three entries after the start anchor; the 3n-2
            // layout from CardinalSpline keeps i+2 within range.
            for (var i = 1; i < pts.Count; i += 3)
            {
                BezierSegment bs = new BezierSegment()
                {
                    Point1 = pts[i],
                    Point2 = pts[i + 1],
                    Point3 = pts[i + 2]
                };
                pf.Segments.Add(bs);
            }
            // The clip is a circle whose diameter is the segment itself. It cuts off the overshoot
            // past ptEnd and any part of the wave outside the circle, and the Pop afterwards
            // removes it.
            EllipseGeometry eg = new EllipseGeometry()
            {
                Center = new Point((pStart.X + pEnd.X) / 2, (pStart.Y + pEnd.Y) / 2),
                RadiusX = dist / 2,
                RadiusY = dist / 2,
            };
            dc.PushClip(eg);
            Brush b = new SolidColorBrush(new Color());
            b.Freeze();
            dc.DrawGeometry(b, pen, pg);
            dc.Pop();

        }

        #endregion

        #region 重载

        public override void Draw(DrawingAttributesExt attr,
                                     DrawingContext dc,
                                     Point ptStart,
                                     Point ptEnd)
        {

            // This assigns the field itself, so from here on an unset type stays stored as
            // TypeNone.
            MyLineType ??= LineType.TypeNone; // 未设置类型时按普通直线绘制

            switch (MyLineType)
            {
                case LineType.TypeNone:
                    {
                        //普通直线
                        DrawSolidLine(attr, dc, ptStart, ptEnd);
                        break;
                    }
                case LineType.Type01:
                    {
                        //普通直线
                        DrawSolidLine(attr, dc, ptStart, ptEnd);
                        break;
                    }
                case LineType.Type02:
                    {
                        //终端箭头
                        DrawDoubleArrowLine(attr, dc, ptStart, ptEnd);
                        break;
                    }
                case LineType.Type03:
                    {
                        //始端箭头
                        DrawLineType03(attr, dc, ptStart, ptEnd);
                        break;
                    }
                case LineType.Type04:
                    {
                        //两端箭头
                        DrawLineType04(attr, dc, ptStart, ptEnd);
                        break;
                    }
                case LineType.Type05:
                    {
                        //虚线
                        DrawDotLine(attr, dc, ptStart, ptEnd);
                        break;
                    }
                case LineType.Type06:
                    {
                        //波浪线
                        DrawWaveLine(attr, dc, ptStart, ptEnd);
                        break;
                    }
                // Any other LineType value draws nothing.
                default:
                    return;
            }


        }
        /// <summary>
        /// Always returns true. A missing attribute reads as an empty string, so a missing Pos1 or
        /// Pos2 makes Point.Parse throw, and the catch resets both points to (0,0), the rate to 1
        /// and the type to null.
        /// </summary>
        public override bool Load(System.Xml.XmlElement xe)
        {
            Point pt1;
            Point pt2;
            int lt;
            try
            {
                pt1 = Point.Parse(xe.GetAttribute("Pos1"));
                pt2 = Point.Parse(xe.GetAttribute("Pos2"));
                // int.TryParse leaves lt at 0 when LineType is missing or not a number, and
                // MyLineType then becomes (LineType)0. A null type results only from the catch
                // block or from a negative stored value.
                int.TryParse(xe.GetAttribute("LineType").Trim(), out lt);
                // Parsed with invariant culture to match Save; an absent or unreadable value falls
                // back to 1.
                if (!double.TryParse(xe.GetAttribute("ThicknessRate").Trim(), System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out ThicknessRate))
                {
                    ThicknessRate = 1d;
                }
            }
            catch
            {
                pt1 = new Point(0, 0);
                pt2 = new Point(0, 0);
                lt = -1;
                ThicknessRate = 1d;
            }
            Pos1 = pt1;
            Pos2 = pt2;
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
            // Appends a ShapeCellMultiLine child to xe, and throws ApplicationException when xe
            // has no owner document.
            var xd = xe.OwnerDocument ?? throw new ApplicationException("无法获取 OwnerDocument");
            System.Xml.XmlElement cell = xd.CreateElement("ShapeCellMultiLine");
            // A rate within 0.0001 of 1 is omitted, and Load turns the missing attribute back into
            // 1.
            if (Math.Abs(ThicknessRate - 1) > 0.0001)
            {
                cell.SetAttribute("ThicknessRate", ThicknessRate.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
            // A null type writes no LineType attribute.
            if (MyLineType != null)
            {
                cell.SetAttribute("LineType", ((int)MyLineType.Value).ToString());
            }
            cell.SetAttribute("Pos1", Pos1.ToString(System.Globalization.CultureInfo.InvariantCulture));
            cell.SetAttribute("Pos2", Pos2.ToString(System.Globalization.CultureInfo.InvariantCulture));
            xe.AppendChild(cell);
        }

        /// <summary>
        /// Returns the stored positions, not the transformed ones used for drawing.
        /// </summary>
        public override List<Point> GetTargetPoints()
        {
            return new List<Point>() { Pos1, Pos2 };

        }
        #endregion
    }
}
