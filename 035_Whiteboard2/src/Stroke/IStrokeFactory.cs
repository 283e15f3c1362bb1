using System.Windows;
using System.Windows.Input;
using System.Xml;
using Whiteboard2.Core;

namespace Whiteboard2.Stroke
{
    /// <summary>
    /// Builds one stroke class, from its saved XML or from drawing input.
    /// </summary>
    public interface IStrokeFactory
    {
        StrokeExt Create(XmlElement xe);

        StrokeExt Create(DrawingAttributesExt drawingAttributesExt, StylusPointCollection points);

        StrokeExt Create(DrawingAttributesExt drawingAttributesExt, Point ptStart);

        StrokeExt Create(DrawingAttributesExt drawingAttributesExt, double pX, double pY);
    }
}
