namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 调式: 大调或小调.
    /// </summary>
    public enum KeySignatureType
    {
        Major,
        Minor
    }
}
