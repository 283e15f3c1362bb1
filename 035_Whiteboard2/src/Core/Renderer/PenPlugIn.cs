using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;

namespace Whiteboard2.Core.Renderer
{
    /// <summary>
    /// Pen plug-in: draws the ink live and collects the points of each stylus, mouse or touch
    /// device from down to up; each finished point list goes to StrokesBuffer.
    /// </summary>
    public class PenPlugIn : StylusPlugInEx
    {
        /// <summary>
        /// Points being collected, by stylus device; used on the stylus thread only.
        /// </summary>
        private readonly Dictionary<int, StylusPointCollection> _collecting = new Dictionary<int, StylusPointCollection>();

        protected override void OnStylusDown(RawStylusInput rawStylusInput)
        {
            base.OnStylusDown(rawStylusInput);
            _collecting[rawStylusInput.StylusDeviceId] = rawStylusInput.GetStylusPoints();
        }

        protected override void OnStylusMove(RawStylusInput rawStylusInput)
        {
            base.OnStylusMove(rawStylusInput);
            if (_collecting.TryGetValue(rawStylusInput.StylusDeviceId, out var points))
            {
                points.Add(rawStylusInput.GetStylusPoints());
            }
        }

        protected override void OnStylusUp(RawStylusInput rawStylusInput)
        {
            base.OnStylusUp(rawStylusInput);
            if (_collecting.TryGetValue(rawStylusInput.StylusDeviceId, out var points))
            {
                _collecting.Remove(rawStylusInput.StylusDeviceId);
                points.Add(rawStylusInput.GetStylusPoints());
                if (points.Count > 0)
                {
                    StrokesBuffer.Enqueue(points);
                    Element?.Dispatcher.BeginInvoke(new Action(OnStrokesBuffered));
                }
            }
        }
    }
}
