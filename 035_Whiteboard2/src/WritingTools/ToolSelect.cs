/*
 * Implements a writing tool that selects strokes and child elements when the user drags a
 * rectangle with the mouse or a single touch contact. A press starts the canvas's SelectingAdorner
 * and records the device in _usingDevice. Moves from that same device update the rectangle's end
 * point, and its release ends the drag. The adorner then raises RectConfirmed, and the handler
 * passes any non-empty rectangle to SelectService. ReleaseAction disables the tool and cancels a
 * drag in progress, and ResetTool enables it again.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Whiteboard2.Core;
using Whiteboard2.Core.Renderer;
using Whiteboard2.Core.Selection;

namespace Whiteboard2.WritingTools;

public class ToolSelect : WritingToolBase
{
    public ToolSelect()
    {
        PlugIn = new EmptyPlugIn();
    }

    public override List<string> ParamHelpersName
    {
        get
        {
            LstParamHelpersName ??=
            [
                "Select"
            ];
            return LstParamHelpersName;
        }
    }

    /// <summary>
    /// Holds the device driving the current drag, and is null when no drag is in progress. Only one
    /// device can drive a rectangle at a time, and moves or releases from other devices are
    /// ignored.
    /// </summary>
    private InputDevice? _usingDevice;

    public override void InitTool(InkCanvasExt host, DrawingAttributesExt? drawingAttributes)
    {
        base.InitTool(host, drawingAttributes);
        // The handler is subscribed here and removed in ReleaseTool, so pairing InitTool with
        // ReleaseTool keeps a single subscription.
        HostInkCanvas.SelectingAdorner.RectConfirmed += SelectingAdorner_RectConfirmed;
    }
    public override void ReleaseTool()
    {
        HostInkCanvas.SelectService.Clear();
        HostInkCanvas.SelectingAdorner.RectConfirmed -= SelectingAdorner_RectConfirmed;
        // base.ReleaseTool sets HostInkCanvas to null, so the canvas cleanup above has to run
        // before it.
        base.ReleaseTool();
    }

    public override void OnMouseDown(MouseButtonEventArgs e)
    {
        // Mouse events with a StylusDevice come from a pen or touch and are skipped here, so touch
        // input is handled only by the touch handlers.
        if (e.StylusDevice == null && e.LeftButton == MouseButtonState.Pressed
            && Enable && !HostInkCanvas.SelectingAdorner.IsRunning && _usingDevice == null)
        {
            HostInkCanvas.SelectingAdorner.Enable(e.GetPosition(HostInkCanvas));
            _usingDevice = e.Device;
            // Capturing the mouse keeps move and up events coming to the canvas after the pointer
            // leaves it, so the drag can still finish.
            HostInkCanvas.CaptureMouse();
        }
        base.OnMouseDown(e);
    }

    public override void OnMouseMove(MouseEventArgs e)
    {
        if (e.StylusDevice == null && _usingDevice == e.Device)
        {
            HostInkCanvas.SelectingAdorner.UpdateEndPoint(e.GetPosition(HostInkCanvas));
        }

        base.OnMouseMove(e);
    }

    public override void OnMouseUp(MouseButtonEventArgs e)
    {
        if (e.StylusDevice == null && _usingDevice == e.Device)
        {
            HostInkCanvas.SelectingAdorner.End(e.GetPosition(HostInkCanvas));
            _usingDevice = null;
            HostInkCanvas.ReleaseMouseCapture();
        }
        base.OnMouseUp(e);
    }



    public override void OnTouchDown(TouchEventArgs e)
    {
        if (Enable && !HostInkCanvas.SelectingAdorner.IsRunning && _usingDevice == null)
        {
            HostInkCanvas.SelectingAdorner.Enable(e.GetTouchPoint(HostInkCanvas).Position);
            HostInkCanvas.CaptureTouch(e.TouchDevice);
            _usingDevice = e.TouchDevice;
        }
    }

    public override void OnTouchMove(TouchEventArgs e)
    {
        if (_usingDevice == e.TouchDevice)
        {
            HostInkCanvas.SelectingAdorner.UpdateEndPoint(e.GetTouchPoint(HostInkCanvas).Position);
        }
        base.OnTouchMove(e);
    }
    public override void OnTouchUp(TouchEventArgs e)
    {
        // Touch capture is released for every lifted contact, before the check for whether that
        // contact was driving the drag.
        HostInkCanvas.ReleaseTouchCapture(e.TouchDevice);
        if (_usingDevice == e.TouchDevice)
        {
            HostInkCanvas.SelectingAdorner.End(e.GetTouchPoint(HostInkCanvas).Position);
            _usingDevice = null;
        }
        base.OnTouchUp(e);
    }

    public override void ReleaseAction()
    {
        Enable = false;
        _usingDevice = null;
        if (HostInkCanvas.SelectingAdorner.IsEnabled)
        {
            HostInkCanvas.SelectingAdorner.Disable();
        }
        base.ReleaseAction();
    }
    public override void ResetTool()
    {
        Enable = true;
        base.ResetTool();
    }

    private void SelectingAdorner_RectConfirmed(object? sender, RectEventArgs e)
    {
        // An empty rectangle leads to no Select call.
        if (e.Rect != Rect.Empty)
        {
            HostInkCanvas.SelectService.Select(e.Rect, HostInkCanvas.Strokes, HostInkCanvas.Children);
        }
    }
}
