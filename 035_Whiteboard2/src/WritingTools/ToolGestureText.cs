namespace Whiteboard2.WritingTools
{
    /// <summary>
    /// 文字（手势触发）
    /// </summary>
    public class ToolGestureText
    {
    }
}
