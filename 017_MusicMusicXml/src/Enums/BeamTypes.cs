/*
 * Beam states; the importer maps unrecognised beam text to None.
 */
namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 符杠类型.
    /// </summary>
    public enum BeamTypes
    {
        None,
        Begin,
        Continue,
        End
    }
}
