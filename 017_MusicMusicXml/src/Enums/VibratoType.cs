namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 颤音.
    /// </summary>
    public enum VibratoType
    {
        None
    }
}
