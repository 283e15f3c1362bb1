namespace Music.MusicXml.Model
{
    /// <summary>
    /// 变音记号. The value is the digit written in note codes such as "4C2" (2 = sharp, 3 = flat,
    /// 4 = double sharp, 5 = double flat), so the numbers must stay as they are.
    /// </summary>
    public enum AccidentalType
    {
        None = 0,
        Natural = 1,
        Sharp = 2,
        Flat = 3,
        DoubleSharp = 4,
        DoubleFlat = 5,
        Recover = 6
    }
}
