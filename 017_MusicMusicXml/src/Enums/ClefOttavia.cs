namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 谱号的八度移位.
    /// </summary>
    public enum ClefOttavia
    {
        /// <summary>
        /// An octave change other than ±1 or ±2 imports as Regular.
        /// </summary>
        Regular,
        _8va,
        _8vb,
        _15ma,
        _15mb
    }
}
