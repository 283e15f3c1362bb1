namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 方向记号的位置, written lower-cased.
    /// </summary>
    public enum Placement
    {
        Above,
        Below
    }
}
