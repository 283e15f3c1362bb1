/*
 * Defines the abstract base for the whiteboard's writing tools. InitTool receives the InkCanvasExt
 * and the drawing attributes and enables the tool. Mouse, touch, stylus and manipulation input
 * goes to the virtual handlers, and ReleaseTool detaches the tool from the canvas. Every handler
 * here is empty, so a subclass overrides only the input it reacts to. ResetTool and ReleaseAction
 * are empty hooks that subclasses use to switch their action back on or off.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Whiteboard2.Core;
using Whiteboard2.Core.Renderer;
using DrawingAttributes = System.Windows.Ink.DrawingAttributes;

namespace Whiteboard2.WritingTools;

public abstract class WritingToolBase
{
    public virtual InkCanvasEditingMode GetInkCanvasMode => InkCanvasEditingMode.None;
    /// <summary>
    /// This field caches the list behind ParamHelpersName. Subclass getters fill it lazily, and
    /// ReleaseTool resets it to null.
    /// </summary>
    protected List<string>? LstParamHelpersName;

    public InkCanvasExt HostInkCanvas { get; set; }
    public StylusPlugInEx PlugIn { get; protected set; }
    public virtual bool Enable { get; protected set; }
    public virtual List<string> ParamHelpersName
    {
        get
        {
            LstParamHelpersName ??= [];

            return LstParamHelpersName;
        }
    }
    public DrawingAttributesExt DrawingAttributes { get; private set; }

    #region InitTool & ReleaseTool

    /// <summary>
    /// Enable is set to true on each initialization, so a newly initialized tool starts active.
    /// </summary>
    public virtual void InitTool(InkCanvasExt host, DrawingAttributesExt? drawingAttributes)
    {
        HostInkCanvas = host;
        DrawingAttributes = drawingAttributes;
        Enable = true;
    }
    public virtual void ResetTool()
    {

    }
    public virtual void ReleaseAction()
    {

    }
    public virtual void ReleaseTool()
    {
        // HostInkCanvas becomes null here, so overrides that still use the canvas must do so
        // before calling this base method.
        HostInkCanvas = null;
        // The list is cleared and the cached field dropped, so the next read of ParamHelpersName
        // builds a new list.
        if (ParamHelpersName != null)
        {
            ParamHelpersName.Clear();
            LstParamHelpersName = null;
        }
    }
    #endregion

    #region Event Handler (Mouse Stylus)
    public virtual void OnMouseDown(MouseButtonEventArgs e)
    {
        
    }
    public virtual void OnMouseMove(MouseEventArgs e)
    {
        
    }
    public virtual void OnMouseUp(MouseButtonEventArgs e)
    {
        
    }

    public virtual void OnMouseWheel(MouseWheelEventArgs e)
    {
        
    }

    public virtual void OnTouchDown(TouchEventArgs e)
    {
        
    }

    public virtual void OnTouchMove(TouchEventArgs e)
    {
        
    }

    public virtual void OnTouchUp(TouchEventArgs e)
    {
        
    }

    public virtual void OnStylusDown(StylusDownEventArgs e)
    {
        
    }
    public virtual void OnStylusMove(StylusEventArgs e)
    {
        
    }
    public virtual void OnStylusUp(StylusEventArgs e)
    {
        
    }

    public virtual void OnManipulationStarted(ManipulationStartedEventArgs e)
    {
        
    }

    public virtual void OnManipulationDelta(ManipulationDeltaEventArgs e)
    {
        
    }

    public virtual void OnManipulationCompleted(ManipulationCompletedEventArgs e)
    {
        
    }
    #endregion
}
