/*
 * Point-erase tool that lets the InkCanvas erase by point. While active, it watches the host's
 * stroke collection and keeps two sets: strokes added and strokes removed since the last touch or
 * mouse release. Point erasing replaces a stroke with its remaining pieces, which arrives as both
 * removals and additions. A touch up, or a mouse up from a real mouse, empties both sets, and
 * ReleaseTool unsubscribes and drops them.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using Whiteboard2.Core;

namespace Whiteboard2.WritingTools
{
    /// <summary>
    /// 按点擦除工具
    /// </summary>
    public class ToolEraserByPoint : WritingToolBase
    {
        public override InkCanvasEditingMode GetInkCanvasMode => InkCanvasEditingMode.EraseByPoint;

        private System.Lazy<StrokeCollection> _lazyAddStrokes
            = new System.Lazy<StrokeCollection>(() => new StrokeCollection());

        private System.Lazy<StrokeCollection> _lazyDelStrokes
            = new System.Lazy<StrokeCollection>(() => new StrokeCollection());

        public override void InitTool(InkCanvasExt host, DrawingAttributesExt drawingAttributes)
        {
            base.InitTool(host, drawingAttributes);
            // Removing the handler before adding it keeps a single subscription if InitTool runs
            // again on the same host.
            host.Strokes.StrokesChanged -= Strokes_StrokesChanged;
            host.Strokes.StrokesChanged += Strokes_StrokesChanged;
        }

        public override void ReleaseTool()
        {
            HostInkCanvas.Strokes.StrokesChanged -= Strokes_StrokesChanged;
            _lazyAddStrokes.Value.Clear();
            _lazyDelStrokes.Value.Clear();
            _lazyAddStrokes = null;
            _lazyDelStrokes = null;
            base.ReleaseTool();
        }

        public override void OnTouchDown(System.Windows.Input.TouchEventArgs e)
        {
        }

        public override void OnTouchUp(System.Windows.Input.TouchEventArgs e)
        {
            RecordEraseAction();
        }

        public override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            // A null StylusDevice means a real mouse. Mouse events promoted from stylus or touch
            // are skipped, since touch is handled at touch up.
            if (e.StylusDevice==null)
            {
                RecordEraseAction();
            }
            base.OnMouseUp(e);
        }

        private void Strokes_StrokesChanged(object sender, System.Windows.Ink.StrokeCollectionChangedEventArgs e)
        {
            // A stroke is never kept in both sets; its latest change decides. Erasing the middle
            // of stroke A gives deleted {A} and added {A1, A2}. Erasing A1 next gives added {A2}
            // and deleted {A, A1}.
            foreach (var stroke in e.Removed)
            {
                if (_lazyAddStrokes.Value.Contains(stroke))
                {
                    _lazyAddStrokes.Value.Remove(stroke);
                }
                if (!_lazyDelStrokes.Value.Contains(stroke))
                {
                    _lazyDelStrokes.Value.Add(stroke);
                }
            }
            foreach (var stroke in e.Added)
            {
                if (_lazyDelStrokes.Value.Contains(stroke))
                {
                    _lazyDelStrokes.Value.Remove(stroke);
                }
                if (!_lazyAddStrokes.Value.Contains(stroke))
                {
                    _lazyAddStrokes.Value.Add(stroke);
                }
            }
        }

        private void RecordEraseAction()
        {
            _lazyAddStrokes.Value.Clear();
            _lazyDelStrokes.Value.Clear();
        }
    }
}
