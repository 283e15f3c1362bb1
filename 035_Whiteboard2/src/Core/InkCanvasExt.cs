/*
 * Extends the ink canvas so that one writing tool at a time drives all editing. The tool's stylus
 * plug-in is added to StylusPlugIns and drawn as one extra visual child, and the point lists it
 * finishes become strokes added through Page. Every input override calls the base handler first
 * and then the tool. Changing Page or WritingTool releases the tool and initialises it again
 * against the new strokes or plug-in. Touch input also feeds a gesture that releases the tool's
 * action when the gesture starts and resets the tool when it ends.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using Whiteboard2.Core.Renderer;
using Whiteboard2.Core.Selection;
using Whiteboard2.Stroke;
using Whiteboard2.WritingTools;

namespace Whiteboard2.Core
{
    /// <summary>
    /// 书写画布: shows one page's strokes, hosts the current writing tool and hands every mouse,
    /// touch, stylus and manipulation event to it. Ink from the tool's plug-in becomes strokes of
    /// the page.
    /// </summary>
    public class InkCanvasExt : InkCanvas
    {
        private readonly StrokeExtFactory _strokeFactory = new StrokeExtFactory();
        private SelectingAdorner _selectingAdorner;
        private SelectService _selectService;

        public InkCanvasExt()
        {
            // Editing starts at None and is set from the tool's GetInkCanvasMode when a tool is
            // assigned, so the base canvas collects no ink of its own before then.
            EditingMode = InkCanvasEditingMode.None;
            // A transparent brush, unlike a null background, lets empty areas of the canvas
            // receive hit tests and therefore input.
            Background = Brushes.Transparent;
            // The null-conditional calls ignore gesture events while no tool is set.
            TouchGesture.Activated += (s, e) => WritingTool?.ReleaseAction();
            TouchGesture.Completed += (s, e) => WritingTool?.ResetTool();
        }

        /// <summary>
        /// Pen attributes handed to every tool.
        /// </summary>
        public DrawingAttributesExt DrawingAttributesExt { get; } = new DrawingAttributesExt();

        public SimpleTouchGesture TouchGesture { get; } = new SimpleTouchGesture();

        public AdornerLayer AdornerLayer => AdornerLayer.GetAdornerLayer(this);

        /// <summary>
        /// Both helpers are created on first use and kept for the canvas's lifetime; a page change
        /// only clears the select service and does not replace it.
        /// </summary>
        public SelectingAdorner SelectingAdorner => _selectingAdorner ??= new SelectingAdorner(this);

        public SelectService SelectService => _selectService ??= new SelectService(this);

        /// <summary>
        /// The current tool's plug-in, placed in StylusPlugIns.
        /// </summary>
        public StylusPlugInEx UsingPlugIn { get; private set; }

        #region Page

        public static readonly DependencyProperty PageProperty =
            DependencyProperty.Register("Page", typeof(Page), typeof(InkCanvasExt), new PropertyMetadata(null, OnPageChanged));

        /// <summary>
        /// The page shown; its Strokes is this canvas's Strokes.
        /// </summary>
        public Page Page
        {
            get => (Page)GetValue(PageProperty);
            set => SetValue(PageProperty, value);
        }

        private static void OnPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ink = (InkCanvasExt)d;
            // The field is read instead of the SelectService property, so a page change does not
            // create the service just to clear it.
            ink._selectService?.Clear();
            var tool = ink.WritingTool;
            // Tools hold handlers on the stroke collection, so they are released and set again.
            tool?.ReleaseTool();
            // With no page, an empty collection is used so Strokes is never null; the tool is
            // re-initialised only after Strokes is replaced, so its handlers attach to the new
            // collection.
            ink.Strokes = e.NewValue is Page page ? page.Strokes : new StrokeCollection();
            tool?.InitTool(ink, ink.DrawingAttributesExt);
        }

        #endregion

        #region WritingTool

        public static readonly DependencyProperty WritingToolProperty =
            DependencyProperty.Register("WritingTool", typeof(WritingToolBase), typeof(InkCanvasExt), new PropertyMetadata(null, OnWritingToolChanged));

        public WritingToolBase WritingTool
        {
            get => (WritingToolBase)GetValue(WritingToolProperty);
            set => SetValue(WritingToolProperty, value);
        }

        private static void OnWritingToolChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var ink = (InkCanvasExt)d;
            // The old tool is released only if it was initialised against a canvas, shown by a
            // non-null HostInkCanvas.
            if (e.OldValue is WritingToolBase oldTool && oldTool.HostInkCanvas != null)
            {
                oldTool.ReleaseTool();
            }
            // The old plug-in is always detached before any new one is attached, so StylusPlugIns
            // holds at most one plug-in and the visual child count adds at most one.
            ink.SetPlugIn(null);
            if (e.NewValue is WritingToolBase newTool)
            {
                ink.SetPlugIn(newTool.PlugIn);
                newTool.InitTool(ink, ink.DrawingAttributesExt);
                ink.EditingMode = newTool.GetInkCanvasMode;
            }
            else
            {
                ink.EditingMode = InkCanvasEditingMode.None;
            }
        }

        private void SetPlugIn(StylusPlugInEx plugIn)
        {
            // The handler is removed before the plug-in leaves StylusPlugIns, so a detached
            // plug-in no longer adds strokes to this canvas.
            if (UsingPlugIn != null)
            {
                UsingPlugIn.StrokesBuffered -= UsingPlugIn_StrokesBuffered;
                StylusPlugIns.Remove(UsingPlugIn);
                RemoveVisualChild(UsingPlugIn.RootVisual);
            }
            UsingPlugIn = plugIn;
            if (plugIn != null)
            {
                // The plug-in gets the canvas's own attributes object, so pen changes made here
                // show in live ink at once.
                plugIn.DrawingAttributes = DrawingAttributesExt;
                StylusPlugIns.Add(plugIn);
                AddVisualChild(plugIn.RootVisual);
                plugIn.StrokesBuffered += UsingPlugIn_StrokesBuffered;
            }
        }

        /// <summary>
        /// Turns the plug-in's finished point lists into strokes of the page.
        /// </summary>
        private void UsingPlugIn_StrokesBuffered(object sender, EventArgs e)
        {
            var plugIn = (StylusPlugInEx)sender;
            // Each event drains the whole queue; when no page is set, the dequeued points are
            // dropped rather than kept for a later page.
            while (plugIn.StrokesBuffer.TryDequeue(out var points))
            {
                if (Page == null)
                {
                    continue;
                }
                // Each stroke gets its own clone of the attributes, so later changes to the shared
                // pen settings are not applied to strokes already drawn.
                var stroke = _strokeFactory.Create(DrawingAttributesExt.Clone(), points);
                stroke.StrokeType = "WbCore_MT.FunTypePencil";
                Page.AddStroke(stroke);
            }
        }

        /// <summary>
        /// The plug-in's visual is counted after the base children; for example, with 3 base
        /// children the count is 4, and GetVisualChild(3) returns RootVisual.
        /// </summary>
        protected override int VisualChildrenCount => base.VisualChildrenCount + (UsingPlugIn != null ? 1 : 0);

        protected override Visual GetVisualChild(int index)
        {
            return index < base.VisualChildrenCount ? base.GetVisualChild(index) : UsingPlugIn.RootVisual;
        }

        #endregion

        /// <summary>
        /// Maps strokes and elements from one rectangle to another and turns them by angle, about
        /// centre when given, else about the centre of the target. Elements whose top-left is given
        /// are placed there.
        /// </summary>
        public void ResizeRotateStrokesUiElements(StrokeCollection strokes, UIElement[] elements, Rect rectFrom, Rect rectTo,
            Point? centre, double angle, Point[] centres, Point[] leftTops)
        {
            // With a centre, the rectangle mapping is built with angle 0 and the rotation is added
            // afterwards about that centre; without one, GetTransformToRect applies the angle
            // itself. Angles of magnitude up to 0.0001 are treated as no rotation.
            var matrix = rectFrom.GetTransformToRect(rectTo, centre.HasValue ? 0 : angle);
            if (centre.HasValue && Math.Abs(angle) > 0.0001)
            {
                matrix.RotateAt(angle, centre.Value.X, centre.Value.Y);
            }
            // Passing false leaves the stylus tip shape untransformed, so stroke widths are not
            // scaled along with the points.
            strokes?.Transform(matrix, false);
            if (elements == null)
            {
                return;
            }
            for (var i = 0; i < elements.Length; i++)
            {
                // Elements beyond the end of leftTops, or all elements when leftTops is null, have
                // their current Canvas top-left mapped through the matrix. Elements are only moved
                // this way, never scaled or rotated.
                var pt = leftTops != null && i < leftTops.Length
                    ? leftTops[i]
                    : matrix.Transform(new Point(GetLeft(elements[i]), GetTop(elements[i])));
                SetLeft(elements[i], pt.X);
                SetTop(elements[i], pt.Y);
            }
        }

        #region Input, handed to the tool

        /// <summary>
        /// Each override lets the base canvas handle the event first and then passes it to the
        /// current tool, if there is one.
        /// </summary>
        protected override void OnMouseDown(MouseButtonEventArgs e) { base.OnMouseDown(e); WritingTool?.OnMouseDown(e); }

        protected override void OnMouseMove(MouseEventArgs e) { base.OnMouseMove(e); WritingTool?.OnMouseMove(e); }

        protected override void OnMouseUp(MouseButtonEventArgs e) { base.OnMouseUp(e); WritingTool?.OnMouseUp(e); }

        protected override void OnMouseWheel(MouseWheelEventArgs e) { base.OnMouseWheel(e); WritingTool?.OnMouseWheel(e); }

        // The gesture takes window points: the pan and zoom it drives move and scale this canvas,
        // so its own points would shift under the fingers.
        protected override void OnTouchDown(TouchEventArgs e)
        {
            base.OnTouchDown(e);
            TouchGesture.OnTouchDown(e, e.GetTouchPoint(null));
            WritingTool?.OnTouchDown(e);
        }

        protected override void OnTouchMove(TouchEventArgs e)
        {
            base.OnTouchMove(e);
            TouchGesture.OnTouchMove(e, e.GetTouchPoint(null));
            WritingTool?.OnTouchMove(e);
        }

        protected override void OnTouchUp(TouchEventArgs e)
        {
            base.OnTouchUp(e);
            // On touch up the tool sees the event before the gesture does, the reverse of the
            // order used for touch down and move.
            WritingTool?.OnTouchUp(e);
            TouchGesture.OnTouchUp(e);
        }

        protected override void OnStylusDown(StylusDownEventArgs e) { base.OnStylusDown(e); WritingTool?.OnStylusDown(e); }

        protected override void OnStylusMove(StylusEventArgs e) { base.OnStylusMove(e); WritingTool?.OnStylusMove(e); }

        protected override void OnStylusUp(StylusEventArgs e) { base.OnStylusUp(e); WritingTool?.OnStylusUp(e); }

        protected override void OnManipulationStarted(ManipulationStartedEventArgs e) { base.OnManipulationStarted(e); WritingTool?.OnManipulationStarted(e); }

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e) { base.OnManipulationDelta(e); WritingTool?.OnManipulationDelta(e); }

        protected override void OnManipulationCompleted(ManipulationCompletedEventArgs e) { base.OnManipulationCompleted(e); WritingTool?.OnManipulationCompleted(e); }

        #endregion
    }
}
