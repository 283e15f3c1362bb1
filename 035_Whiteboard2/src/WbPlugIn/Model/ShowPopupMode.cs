/*
 * Which mouse action makes a popup open: click, hover or enter.
 */
namespace Whiteboard2.WbPlugIn.Model
{
    /// <summary>
    /// 弹出方式
    /// </summary>
    public enum ShowPopupMode
    {
        WhenMouseClick,
        WhenMouseHover,
        WhenMouseEnter
    }
}
