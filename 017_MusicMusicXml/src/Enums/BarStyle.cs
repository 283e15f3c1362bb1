/*
 * Bar-line styles; the importer maps unrecognised bar-style text to None.
 */
namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 小节线样式.
    /// </summary>
    public enum BarStyle
    {
        None,
        Dotted,
        LightLight,
        LightHeavy
    }
}
