namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 泛音.
    /// </summary>
    public enum HarmonicType
    {
        None
    }
}
