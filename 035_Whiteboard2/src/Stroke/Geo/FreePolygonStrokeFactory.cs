/*
 * Creates FreePolygonStroke instances for the stroke factory interface: from a saved OneStroke
 * element through Parse, from a given point collection, or as a new stroke holding a single
 * starting point.
 */
using System.Windows.Ink;
using System.Windows.Input;
using System.Xml;
using Whiteboard2.Core;
using Whiteboard2.WbCore;

namespace Whiteboard2.Stroke.Geo
{
    public class FreePolygonStrokeFactory : IStrokeFactory
    {
        public StrokeExt Create(XmlElement xeStroke) => FreePolygonStroke.Parse(xeStroke);
        public StrokeExt Create(Core.DrawingAttributesExt drawingAttributesExt, StylusPointCollection points) => new FreePolygonStroke(points, drawingAttributesExt);
        /// <summary>
        /// A one-point stroke draws nothing until more points are added, because DrawBase needs
        /// two.
        /// </summary>
        public StrokeExt Create(Core.DrawingAttributesExt drawingAttributesExt, System.Windows.Point ptStart)
        {
            var stylusPoint = new StylusPoint(ptStart.X, ptStart.Y);
            var collection = new StylusPointCollection
            {
                stylusPoint
            };
            return new FreePolygonStroke(collection, drawingAttributesExt);
        }
        public StrokeExt Create(Core.DrawingAttributesExt drawingAttributesExt, double pX, double pY)
        {
            var stylusPoint = new StylusPoint(pX, pY);
            var collection = new StylusPointCollection
            {
                stylusPoint
            };
            return new FreePolygonStroke(collection, drawingAttributesExt);
        }
    }
}
