using System;
using System.Collections.Concurrent;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;

namespace Whiteboard2.Core.Renderer
{
    /// <summary>
    /// Base of the plug-ins a writing tool places in the canvas's StylusPlugIns. It renders live
    /// ink on the stylus thread (its RootVisual is hosted by InkCanvasExt) and keeps finished
    /// strokes in StrokesBuffer until the host takes them on the UI thread.
    /// </summary>
    public abstract class StylusPlugInEx : DynamicRenderer
    {
        /// <summary>
        /// Point lists of finished strokes not yet added to the page.
        /// </summary>
        public ConcurrentQueue<StylusPointCollection> StrokesBuffer { get; } = new ConcurrentQueue<StylusPointCollection>();

        /// <summary>
        /// Raised on the UI thread after a stroke was put in StrokesBuffer.
        /// </summary>
        public event EventHandler StrokesBuffered;

        protected void OnStrokesBuffered()
        {
            StrokesBuffered?.Invoke(this, EventArgs.Empty);
        }
    }
}
