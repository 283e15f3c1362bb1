namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 反复记号.
    /// </summary>
    public enum SimileMark
    {
        None
    }
}
