/*
 * Shows a preview of one shape template by wrapping it in a two-point GeoStroke, drawing that
 * stroke in OnRender, and centring the control in its parent.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Whiteboard2.Core;

namespace Whiteboard2.Stroke.Geo
{
    using System.Windows.Controls;

    public class GeoViewer : Control
    {
        public GeoStroke Stroke { get; private set; }
        public GeoViewer(OneShape s, DrawingAttributesExt attr)
        {
            // The default corners give a 31 by 31 box, which is used when no explicit size is set.
            var stylusPoints = new StylusPointCollection
            {
                new StylusPoint(0.0, 0.0),
                new StylusPoint(31.0, 31.0)
            };
            Stroke = new GeoStroke(stylusPoints, attr)
            {
                ShapeTemplate = s
            };
            HorizontalAlignment = HorizontalAlignment.Center;
            VerticalAlignment = VerticalAlignment.Center;
        }
        protected override void OnRender(DrawingContext dc)
        {
            if (Stroke != null)
            {
                // With an explicit Width and Height, the background is filled and the end point
                // moves to (Width, Height), so the shape fills the whole control.
                if (!double.IsNaN(Height) && !double.IsNaN(Width))
                {
                    dc.DrawRectangle(Background, null, new Rect(0.0, 0.0, Width, Height));
                    Stroke.SetEndPoint(new StylusPoint(Width, Height));
                }
                Stroke.Draw(dc);
            }
            base.OnRender(dc);
        }
    }
}
