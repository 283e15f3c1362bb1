using System.Windows.Input.StylusPlugIns;

namespace Whiteboard2.Core.Renderer
{
    /// <summary>
    /// Plug-in of the tools that draw no ink: it neither renders nor collects.
    /// </summary>
    public class EmptyPlugIn : StylusPlugInEx
    {
        protected override void OnStylusDown(RawStylusInput rawStylusInput)
        {
        }

        protected override void OnStylusMove(RawStylusInput rawStylusInput)
        {
        }

        protected override void OnStylusUp(RawStylusInput rawStylusInput)
        {
        }
    }
}
