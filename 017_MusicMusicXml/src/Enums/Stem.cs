namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 符干方向. None (0) writes no stem element.
    /// </summary>
    public enum Stem
    {
        None,
        Up,
        Down,
        Double
    }
}
