namespace Music.MusicXml.Model
{
    /// <summary>
    /// 音符上的变音记号. Default (0) is a note without a written accidental.
    /// </summary>
    public enum NoteAccidentalMode
    {
        Default = 0,
        ForceSharp,
        ForceFlat,
        ForceNatural,
        DoubleSharp,
        FlatFlat,
        SharpSharp,
        NaturalSharp,
        NaturalFlat,
        QuarterFlat,
        QuarterSharp,
        ThreeQuartersFlat,
        ThreeQuartersSharp,
        Natural,
        Recover,
        SharpForce,
        FlatForce,
        DoubleSharpForce,
        DoubleFlatForce
    }
}
