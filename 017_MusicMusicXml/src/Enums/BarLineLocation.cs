namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 小节线位置. None (0) means no location is written.
    /// </summary>
    public enum BarLineLocation
    {
        None,
        Left,
        Right
    }
}
