namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 时值. Each value is the note's denominator (Quarter = 4), so it can be cast to and from a
    /// time signature's denominator. The S names are aliases with the same values.
    /// </summary>
    public enum Duration
    {
        Whole = 1,
        Half = 2,
        Quarter = 4,
        Eighth = 8,
        Sixteenth = 16,
        ThirtySecond = 32,
        SixtyFourth = 64,

        S1 = Whole,
        S2 = Half,
        S4 = Quarter,
        S8 = Eighth,
        S16 = Sixteenth,
        S32 = ThirtySecond
    }
}
