/*
 * Implements IStrokeFactory for text strokes through explicit interface methods, so these
 * overloads can be called only through an IStrokeFactory reference. The XML path returns whatever
 * TextStroke.Parse gives, which includes null when TextContent is missing.
 */
using System.Windows;
using System.Windows.Input;
using System.Xml;
using Whiteboard2.Core;

namespace Whiteboard2.Stroke.Text
{
    public class TextStrokeFactory : IStrokeFactory
    {
        StrokeExt IStrokeFactory.Create(XmlElement xe)
        {
            return TextStroke.Parse(xe);
        }

        StrokeExt IStrokeFactory.Create(DrawingAttributesExt drawingAttributesExt, StylusPointCollection points)
        {
            return new TextStroke(points, drawingAttributesExt);
        }

        StrokeExt IStrokeFactory.Create(DrawingAttributesExt drawingAttributesExt, Point ptStart)
        {
            // The stroke gets a single point. CenterPoint and DrawCore read the second point, so
            // one must be added before those are used.
            StylusPoint point = new StylusPoint(ptStart.X, ptStart.Y);
            StylusPointCollection operationPoints = new StylusPointCollection
            {
                point
            };
            return new TextStroke(operationPoints, drawingAttributesExt);
        }

        StrokeExt IStrokeFactory.Create(DrawingAttributesExt drawingAttributesExt, double pX, double pY)
        {
            // Same as the Point overload, with the coordinates passed separately.
            StylusPoint point = new StylusPoint(pX, pY);
            StylusPointCollection operationPoints = new StylusPointCollection
            {
                point
            };
            return new TextStroke(operationPoints, drawingAttributesExt);
        }
    }
}
