namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 歌词音节. None (0) writes no syllabic element.
    /// </summary>
    public enum Syllabic
    {
        None,
        Begin,
        Single,
        Middle,
        End
    }
}
