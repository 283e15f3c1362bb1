namespace Whiteboard2.Core
{
    /// <summary>
    /// 页面背景类型; saved by name as the page's BgType attribute.
    /// </summary>
    public enum BackGroundTypes
    {
        None,
        PureColor,
        Image
    }

    /// <summary>
    /// 背景图片的布局方式
    /// </summary>
    public enum BackGroundLayoutTypes
    {
        Adaptive,
        Original,
        Tile,
        Stretch
    }
}
