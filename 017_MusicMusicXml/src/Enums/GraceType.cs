namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 倚音. NONE (0) is a normal note.
    /// </summary>
    public enum GraceType
    {
        NONE,
        BeforeBeat
    }
}
