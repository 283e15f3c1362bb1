/*
 * Static helpers for whiteboard drawing with no shared state. They pick a language code from the
 * thread's UI culture, convert radians to degrees and measure point distances. Other helpers map
 * percentage coordinates (0 to 100) inside a bounding box to absolute points and sizes, and set a
 * pen's dash style from a line type.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Whiteboard2.Stroke.Geo;
using MWPoint = System.Windows.Point;

namespace Whiteboard2.WbCore
{
    public static class StaticFields
    {
        public static string GetCurLanguageType()
        {
            // Anything without "en" falls back to "ch"; "en" is tested first, so a name such as
            // "en-US" gives "en".
            string ret = "ch";
            string str = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
            str = str.ToLower();
            if (str.IndexOf("en", StringComparison.Ordinal) >= 0)
            {
                ret = "en";
            }
            else if (str.IndexOf("ch", StringComparison.Ordinal) >= 0)
            {
                ret = "ch";
            }

            return ret;
        }
        /// <summary>
        /// 弧度转角度
        /// </summary>
        public static double RadianToAngle(double radian)
        {
            // Example: Math.PI gives 180 and Math.PI / 2 gives 90.
            return radian * 180.0 / Math.PI;
        }
        public static double Distance(MWPoint pt1, MWPoint pt2)
        {
            double x1 = pt1.X;
            double y1 = pt1.Y;
            double x2 = pt2.X;
            double y2 = pt2.Y;
            // Plain Euclidean distance: (0,0) to (3,4) gives 5.
            return Math.Sqrt((x2 - x1) * (x2 - x1) + (y2 - y1) * (y2 - y1));
        }
        /// <summary>
        /// 获得与边界大小的相对位置
        /// </summary>
        public static MWPoint TransPosition(MWPoint ptBoundStart, MWPoint ptBoundEnd, MWPoint ptPos)
        {
            MWPoint retPt = new MWPoint();
            // A zero-size box (identical corners) maps every position to the start corner.
            if (ptBoundStart == ptBoundEnd)
                retPt = ptBoundStart;
            else
            {
                double dWidth = ptBoundEnd.X - ptBoundStart.X;
                double dHeight = ptBoundEnd.Y - ptBoundStart.Y;

                // ptPos is read as percentages of the box: start (10,20), end (110,220), pos
                // (50,25) gives width 100, height 200 and result (60,70); the signed width and
                // height mirror the offset when the end lies left of or above the start.
                retPt.X = ptBoundStart.X + dWidth / 100 * ptPos.X;
                retPt.Y = ptBoundStart.Y + dHeight / 100 * ptPos.Y;
            }

            return retPt;
        }

        public static MWPoint[] TransPosition(MWPoint ptBoundStart, MWPoint ptBoundEnd, PointCollection lstPoints)
        {
            // A null collection returns null; otherwise each point is mapped like the single-point
            // overload, keeping order and count.
            if (lstPoints == null)
                return null;

            MWPoint[] ret = new MWPoint[lstPoints.Count];
            if (ptBoundStart == ptBoundEnd)
            {
                for (int i = 0; i < lstPoints.Count; i++)
                {
                    ret[i] = ptBoundStart;
                }
            }
            else
            {
                double dWidth = ptBoundEnd.X - ptBoundStart.X;
                double dHeight = ptBoundEnd.Y - ptBoundStart.Y;
                for (int i = 0; i < lstPoints.Count; i++)
                {
                    MWPoint retPt = new MWPoint();
                    MWPoint ptTmp = lstPoints[i];
                    retPt.X = ptBoundStart.X + dWidth / 100 * ptTmp.X;
                    retPt.Y = ptBoundStart.Y + dHeight / 100 * ptTmp.Y;
                    ret[i] = retPt;
                }
            }

            return ret;
        }
        /// <summary>
        /// 转化成绝对大小
        /// </summary>
        public static Size TransSize(MWPoint ptBoundStart, MWPoint ptBoundEnd, Size size)
        {
            Size newSize = new Size(0, 0);
            if (ptBoundStart != ptBoundEnd)
            {
                // Absolute extents keep the size non-negative for non-negative input whichever
                // corner comes first; identical corners leave 0 by 0.
                double dWidth = Math.Abs(ptBoundEnd.X - ptBoundStart.X);
                double dHeight = Math.Abs(ptBoundEnd.Y - ptBoundStart.Y);
                newSize.Width = dWidth / 100 * size.Width;
                newSize.Height = dHeight / 100 * size.Height;
            }

            return newSize;
        }
        /// <summary>
        /// 按线型设置画笔
        /// </summary>
        public static void SetPenStyle(this Pen pen, LineType? lineType)
        {
            // A null pen or null line type leaves the pen as is; only Type05 is dashed, every
            // other value solid.
            if (pen != null && lineType != null)
            {
                pen.DashStyle = lineType != LineType.Type05 ? DashStyles.Solid : DashStyles.Dash;
            }
        }
    }
}
