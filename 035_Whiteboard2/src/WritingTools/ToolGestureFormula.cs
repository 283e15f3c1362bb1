namespace Whiteboard2.WritingTools
{
    /// <summary>
    /// 公式（手势触发）
    /// </summary>
    public class ToolGestureFormula
    {
    }
}
