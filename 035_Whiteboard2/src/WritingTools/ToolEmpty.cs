namespace Whiteboard2.WritingTools
{
    /// <summary>
    /// 空白类，无任何绘制功能。
    /// </summary>
    public class ToolEmpty : WritingToolBase
    {

    }
}
