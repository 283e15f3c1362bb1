/*
 * Creates GeoStroke instances for the stroke factory interface and keeps the ShapesCfg that Parse
 * needs to resolve template names from XML. The point-based overloads start a stroke with one
 * point, which SetEndPoint can extend later. A collection of more than two points makes the
 * GeoStroke constructor throw.
 */
using System.Windows.Ink;
using System.Windows.Input;
using System.Xml;
using Whiteboard2.Core;
using Whiteboard2.WbCore;

namespace Whiteboard2.Stroke.Geo
{
    public class GeoStrokeFactory : IStrokeFactory
    {
        public ShapesCfg ShapesCfg { get; }
        public GeoStrokeFactory(ShapesCfg shapesCfg)
        {
            ShapesCfg = shapesCfg;
        }
        public StrokeExt Create(XmlElement xe) => GeoStroke.Parse(xe, ShapesCfg);
        public StrokeExt Create(Core.DrawingAttributesExt drawingAttributesExt, StylusPointCollection points) => new GeoStroke(points, drawingAttributesExt);
        /// <summary>
        /// The new stroke has no ShapeTemplate yet, so DrawCore draws nothing until one is
        /// assigned.
        /// </summary>
        public StrokeExt Create(Core.DrawingAttributesExt drawingAttributesExt, System.Windows.Point ptStart)
        {
            var stylusPoint = new StylusPoint(ptStart.X, ptStart.Y);
            var collection = new StylusPointCollection
            {
                stylusPoint
            };
            return new GeoStroke(collection, drawingAttributesExt);
        }
        public StrokeExt Create(Core.DrawingAttributesExt drawingAttributesExt, double pX, double pY)
        {
            var stylusPoint = new StylusPoint(pX, pY);
            var collection = new StylusPointCollection
            {
                stylusPoint
            };
            return new GeoStroke(collection, drawingAttributesExt);
        }
    }
}
