/*
 * Displays a OneShape as a WPF element by drawing every cell of its ShapeCellList with the bound
 * DrawingAttributesExt. Both dependency properties call InvalidateVisual on change. The presenter
 * also listens to AttributeChanged on the current attributes object, so edits inside that object
 * redraw it too.
 */
using System.Windows;
using System.Windows.Ink;
using System.Windows.Media;
using Whiteboard2.Core;

namespace Whiteboard2.Stroke.Geo
{
    public class GeoPresenter : FrameworkElement
    {
        public static readonly DependencyProperty GeoProperty = DependencyProperty.Register(nameof(Geo), typeof(OneShape), typeof(GeoPresenter), new PropertyMetadata(null, GeoPropertyChangedCallback));
        private static void GeoPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as GeoPresenter)?.InvalidateVisual();
        }
        public OneShape Geo
        {
            get => (OneShape)GetValue(GeoProperty);
            set => SetValue(GeoProperty, value);
        }
        public DrawingAttributesExt DrawingAttributes
        {
            get => (DrawingAttributesExt)GetValue(DrawingAttributesProperty);
            set => SetValue(DrawingAttributesProperty, value);
        }
        public static readonly DependencyProperty DrawingAttributesProperty = DependencyProperty.Register(nameof(DrawingAttributes), typeof(DrawingAttributesExt), typeof(GeoPresenter), new PropertyMetadata(DrawingAttributesPropertyChangedCallback));
        /// <summary>
        /// Moves the AttributeChanged subscription from the old attributes object to the new one,
        /// so a replaced object no longer redraws this presenter.
        /// </summary>
        private static void DrawingAttributesPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not GeoPresenter geoPresenter)
            {
                return;
            }
            if (e.OldValue != null)
            {
                var da = e.OldValue as DrawingAttributesExt;
                geoPresenter.UnInitDrawingAttributesEvent(da);
            }
            if (e.NewValue != null)
            {
                var da = e.NewValue as DrawingAttributesExt;
                geoPresenter.InitDrawingAttributesEvent(da);
            }
            geoPresenter.InvalidateVisual();
        }
        private void Da_AttributeChanged(object sender, PropertyDataChangedEventArgs e) => InvalidateVisual();
        private void InitDrawingAttributesEvent(DrawingAttributesExt da) => da.AttributeChanged += Da_AttributeChanged;
        private void UnInitDrawingAttributesEvent(DrawingAttributesExt da) => da.AttributeChanged -= Da_AttributeChanged;
        /// <summary>
        /// Gives the element a size of at least 20 by 20 even when no other size is set.
        /// </summary>
        public GeoPresenter()
        {
            MinWidth = 20.0;
            MinHeight = 20.0;
        }
        protected override void OnRender(DrawingContext dc)
        {
            if (double.IsNaN(ActualWidth) || double.IsNaN(ActualHeight))
            {
                return;
            }
            // Nothing is drawn when the element is narrower than the pen width.
            if (Geo != null && DrawingAttributes != null && ActualWidth >= DrawingAttributes.Width)
            {
                foreach (var shapeCellBase in Geo.ShapeCellList)
                {
                    // Each cell is drawn in the box inset by half the pen width and height, so the
                    // stroke's outer edge stays inside the element. For example, ActualWidth 100
                    // and ActualHeight 60 with Width and Height 4 give corners (2,2) and (98,58).
                    shapeCellBase.Draw(DrawingAttributes, dc, new Point(DrawingAttributes.Width / 2.0, DrawingAttributes.Height / 2.0), new Point(ActualWidth - (DrawingAttributes.Width / 2.0), ActualHeight - (DrawingAttributes.Height / 2.0)));
                }
            }
            base.OnRender(dc);
        }
    }
}
