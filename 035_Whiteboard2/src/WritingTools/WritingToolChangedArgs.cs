/*
 * Carries event data for a switch between writing tools: the old and new tool types, either
 * possibly null, and a Handled flag that starts false.
 */
using System;

namespace Whiteboard2.WritingTools;

public class WritingToolChangedArgs : EventArgs
{
    public bool Handled { get; set; }
    public Type? OldToolType { get; private set; }
    public Type? NewToolType { get; private set; }

    public WritingToolChangedArgs(Type? o, Type? n)
    {
        Handled = false;
        OldToolType = o;
        NewToolType = n;
    }
}
