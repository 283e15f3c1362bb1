namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 力度, from ppp = 0 to fff = 7 (the MIDI velocity is computed from the value).
    /// </summary>
    public enum DynamicValue
    {
        Ppp,
        Pp,
        P,
        Mp,
        Mf,
        F,
        Ff,
        Fff
    }
}
