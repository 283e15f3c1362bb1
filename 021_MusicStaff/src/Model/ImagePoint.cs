using System.Windows;

namespace Music.Staff.Model;

/// <summary>
/// 图片范围
/// </summary>
/// <param name="leftTop">左上</param>
/// <param name="rightBottom">右下</param>
/// <param name="imageMaxX">视频最大宽度</param>
internal class ImagePoint(Point leftTop, Point rightBottom, double imageMaxX)
{
    /// <summary>
    /// LeftTop and RightBottom mark the corners of the image range, and ImageMaxX is carried
    /// alongside them as a separate bound.
    /// </summary>
    public Point LeftTop { get; set; } = leftTop;
    public Point RightBottom { get; set; } = rightBottom;
    public double ImageMaxX { get; set; } = imageMaxX;
}
