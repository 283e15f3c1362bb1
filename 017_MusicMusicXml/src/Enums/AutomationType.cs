namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 自动控制类型.
    /// </summary>
    public enum AutomationType
    {
        Tempo
    }
}
