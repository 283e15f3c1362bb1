namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 指法.
    /// </summary>
    public enum Fingers
    {
        Unknown
    }
}
