/*
 * Implements IStrokeFactory for arc strokes. The XML overload hands the element to
 * ArcStroke.Parse. The point overloads build a stroke holding only its start point; SetEndPoint
 * can later add the end while the user drags.
 */
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Whiteboard2.Core;

namespace Whiteboard2.Stroke.Geo
{
    public class ArcStrokeFactory : IStrokeFactory
    {
        public StrokeExt Create(XmlElement xeStroke)
        {
            return ArcStroke.Parse(xeStroke);
        }

        public StrokeExt Create(DrawingAttributesExt drawingAttributesExt, StylusPointCollection points)
        {
            // The ArcStroke constructor throws if the collection holds more than two points.
            return new ArcStroke(points, drawingAttributesExt);
        }

        public StrokeExt Create(DrawingAttributesExt drawingAttributesExt, Point ptStart)
        {
            // StylusPoint(x, y) gets the default pressure factor, the same as points created by
            // ResetPoints.
            StylusPoint point = new StylusPoint(ptStart.X, ptStart.Y);
            StylusPointCollection operationPoints = new StylusPointCollection
            {
                point
            };
            return new ArcStroke(operationPoints, drawingAttributesExt);
        }

        public StrokeExt Create(DrawingAttributesExt drawingAttributesExt, double pX, double pY)
        {
            // Same as the Point overload, with the coordinates passed separately.
            StylusPoint point = new StylusPoint(pX, pY);
            StylusPointCollection operationPoints = new StylusPointCollection
            {
                point
            };
            return new ArcStroke(operationPoints, drawingAttributesExt);
        }
    }
}
