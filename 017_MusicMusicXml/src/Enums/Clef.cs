namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 谱号.
    /// </summary>
    public enum Clef
    {
        /// <summary>
        /// Also the import value for any clef sign not listed.
        /// </summary>
        G2,
        F4,
        C3,
        C4,
        /// <summary>
        /// Read from the percussion sign.
        /// </summary>
        Neutral
    }
}
