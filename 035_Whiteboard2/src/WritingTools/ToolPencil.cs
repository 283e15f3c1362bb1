/*
 * Pen tool that draws through a PenPlugIn created for each instance, with the InkCanvas editing
 * mode set to None. InitTool fixes the pen shape. Touch input is captured to the canvas for the
 * length of each touch and marked handled on move. ReleaseAction disables the host's plug-in, and
 * ResetTool re-enables it and restores the editing mode.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using Whiteboard2.Core;
using Whiteboard2.Core.Renderer;

namespace Whiteboard2.WritingTools
{
    /// <summary>
    /// 笔工具
    /// </summary>
    public class ToolPencil : WritingToolBase
    {
        public ToolPencil()
        {
            PlugIn = new PenPlugIn();
        }

        public override InkCanvasEditingMode GetInkCanvasMode => InkCanvasEditingMode.None;

        public override List<string> ParamHelpersName => LstParamHelpersName ??
                                                         (LstParamHelpersName = new List<string>()
                                                             { "PenColor" });

        public override void InitTool(InkCanvasExt host, DrawingAttributesExt drawingAttributes)
        {
            base.InitTool(host, drawingAttributes);
            DrawingAttributes.StylusTip = StylusTip.Ellipse;
            DrawingAttributes.StylusTipTransform = System.Windows.Media.Matrix.Identity;
            DrawingAttributes.FitToCurve = true;
            DrawingAttributes.StrokeSizeZoom = 1;
            DrawingAttributes.IsHighlighter = false;
        }

        public override void OnStylusUp(StylusEventArgs e)
        {
            // Stylus capture is released only once the plug-in's stroke buffer is empty.
            if (HostInkCanvas.UsingPlugIn.StrokesBuffer.Count == 0)
            {
                HostInkCanvas.ReleaseStylusCapture();
            }
        }

        public override void OnTouchDown(TouchEventArgs e)
        {
            // Capture keeps this touch's moves and release on the canvas even outside its bounds.
            HostInkCanvas.CaptureTouch(e.TouchDevice);
        }

        public override void OnTouchMove(TouchEventArgs e)
        {
            // Marking moves handled stops them from travelling further up the element tree.
            e.Handled = true;
        }

        public override void OnTouchUp(TouchEventArgs e)
        {
            HostInkCanvas.ReleaseTouchCapture(e.TouchDevice);
        }

        public override void ReleaseAction()
        {
            HostInkCanvas.UsingPlugIn.Enabled = false;
        }

        public override void ResetTool()
        {
            HostInkCanvas.UsingPlugIn.Enabled = true;
            HostInkCanvas.EditingMode = GetInkCanvasMode;
            base.ResetTool();
        }
    }
}
