using System.Windows;

namespace Music.Staff.Model;

/// <summary>
/// 节拍位置
/// </summary>
/// <param name="imageIndex">图片索引</param>
/// <param name="barIndex">小节索引</param>
/// <param name="startTime">开始时间</param>
/// <param name="endTime">相对显示结束时间</param>
/// <param name="rect">小节区域</param>
internal class BeatPosition
    (int imageIndex, int barIndex, int startTime, int endTime, Rect rect)
{
    /// <summary>
    /// 图片编号
    /// </summary>
    public int ImageIndex { get; set; } = imageIndex;

    /// <summary>
    /// 小节编号
    /// </summary>
    public int BarIndex { get; set; } = barIndex;

    /// <summary>
    /// 开始时间
    /// </summary>
    public int StartTime { get; set; } = startTime;

    /// <summary>
    /// 相对显示结束时间
    /// </summary>
    public int EndTime { get; set; } = endTime;

    /// <summary>
    /// 小节区域
    /// </summary>
    public Rect Rect { get; set; } = rect;

    public override string ToString()
    {
        // The label for EndTime differs from the other Chinese labels; the text is only for
        // display and debugging, so nothing parses it.
        return $"图片编号:{ImageIndex} 小节编号:{BarIndex} 开始时间:{StartTime} AbsoluteDisplayEndTime:{EndTime} Rect{Rect}";
    }
}
