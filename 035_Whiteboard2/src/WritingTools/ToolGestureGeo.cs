namespace Whiteboard2.WritingTools
{
    /// <summary>
    /// 图形（手势触发）
    /// </summary>
    public class ToolGestureGeo
    {
    }
}
