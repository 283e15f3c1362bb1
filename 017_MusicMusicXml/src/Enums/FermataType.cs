namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 延长记号.
    /// </summary>
    public enum FermataType
    {
        None
    }
}
