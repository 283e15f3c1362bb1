namespace Whiteboard2.Stroke.Geo
{
    /// <summary>
    /// 线型, saved as its int value. Type01 plain, Type02 arrow at the end, Type03 arrow at the
    /// start, Type04 arrows at both ends, Type05 dashed, Type06 wave.
    /// </summary>
    public enum LineType
    {
        TypeNone = 0,
        Type01 = 1,
        Type02 = 2,
        Type03 = 3,
        Type04 = 4,
        Type05 = 5,
        Type06 = 6
    }
}
