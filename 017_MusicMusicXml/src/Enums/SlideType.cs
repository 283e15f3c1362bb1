namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 滑音.
    /// </summary>
    public enum SlideType
    {
        None
    }
}
