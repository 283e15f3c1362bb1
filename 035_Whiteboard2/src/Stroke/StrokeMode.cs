namespace Whiteboard2.Stroke
{
    /// <summary>
    /// 笔画类型. Absolute marks a stroke whose points are already absolute, so the page does not
    /// re-apply its transform when adding it.
    /// </summary>
    public enum StrokeMode
    {
        Writing,
        Geo,
        Text,
        Absolute
    }
}
