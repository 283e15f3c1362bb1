/*
 * Stroke-erase tool that lets the InkCanvas erase whole strokes and turns each erase action into
 * one undo command. While active, it watches the host's stroke collection and keeps sets of
 * strokes added and removed during the action. The sets are emptied when an action starts and
 * again after recording when it ends. Touch actions end at touch up, pen actions at stylus up and
 * real mouse actions at mouse up, so each device's action is recorded once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Ink;
using Whiteboard2.Core;
using Whiteboard2.Core.UndoRedo;

namespace Whiteboard2.WritingTools
{
    /// <summary>
    /// 按笔画擦除工具
    /// </summary>
    public class ToolEraserByStroke : WritingToolBase
    {
        public override InkCanvasEditingMode GetInkCanvasMode => InkCanvasEditingMode.EraseByStroke;

        private StrokeCollection _lazyAddStrokes = new StrokeCollection();

        private StrokeCollection _lazyDelStrokes = new StrokeCollection();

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
            _lazyAddStrokes.Clear();
            _lazyDelStrokes.Clear();
            base.ReleaseTool();
        }

        public override void OnTouchDown(System.Windows.Input.TouchEventArgs e)
        {
        }

        /// <summary>
        /// An action starts with empty sets, so changes made between actions, such as by undo,
        /// are not taken for erasing. Stylus and touch start with a stylus down.
        /// </summary>
        public override void OnStylusDown(System.Windows.Input.StylusDownEventArgs e)
        {
            _lazyAddStrokes.Clear();
            _lazyDelStrokes.Clear();
        }

        public override void OnMouseDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            // Mouse events promoted from stylus or touch carry a StylusDevice, and those actions
            // were already started in OnStylusDown.
            if (e.StylusDevice == null)
            {
                _lazyAddStrokes.Clear();
                _lazyDelStrokes.Clear();
            }
            base.OnMouseDown(e);
        }

        public override void OnTouchUp(System.Windows.Input.TouchEventArgs e)
        {
            RecordEraseAction();
        }

        /// <summary>
        /// A pen raises no touch events, so its action ends at stylus up.
        /// </summary>
        public override void OnStylusUp(System.Windows.Input.StylusEventArgs e)
        {
            if (e.StylusDevice.TabletDevice?.Type == System.Windows.Input.TabletDeviceType.Stylus)
            {
                RecordEraseAction();
            }
        }

        public override void OnMouseUp(System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.StylusDevice==null)
            {
                RecordEraseAction();
            }
            base.OnMouseUp(e);
        }

        private void Strokes_StrokesChanged(object sender, StrokeCollectionChangedEventArgs e)
        {
            // A stroke is never in both sets; its last change wins, so a stroke removed during the
            // action ends up only in the deleted set.
            foreach (var stroke in e.Removed)
            {
                if (_lazyAddStrokes.Contains(stroke))
                {
                    _lazyAddStrokes.Remove(stroke);
                }
                if (!_lazyDelStrokes.Contains(stroke))
                {
                    _lazyDelStrokes.Add(stroke);
                }
            }
            foreach (var stroke in e.Added)
            {
                if (_lazyDelStrokes.Contains(stroke))
                {
                    _lazyDelStrokes.Remove(stroke);
                }
                if (!_lazyAddStrokes.Contains(stroke))
                {
                    _lazyAddStrokes.Add(stroke);
                }
            }
        }

        /// <summary>
        /// Ends one erase action: what it removed becomes one undo step.
        /// </summary>
        private void RecordEraseAction()
        {
            // An action that changed nothing adds no undo command. The command is built only when
            // the page exists, but both sets are emptied either way.
            if (_lazyAddStrokes.Count > 0 || _lazyDelStrokes.Count > 0)
            {
                HostInkCanvas.Page?.AddUndoCommand(new StrokesAndUiElementsAddedOrRemoved(HostInkCanvas.Page.UndoRedoService,
                    GetInkCanvasMode, _lazyAddStrokes, _lazyDelStrokes));
            }
            _lazyAddStrokes?.Clear();
            _lazyDelStrokes?.Clear();
        }

        public override List<string> ParamHelpersName
        {
            get
            {
                // The list is built on first read and cached in LstParamHelpersName.
                return LstParamHelpersName ?? (LstParamHelpersName =
                    new List<string>() { "EraserSize" });
            }
        }
    }
}
