namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 重音.
    /// </summary>
    public enum AccentuationType
    {
        None
    }
}
