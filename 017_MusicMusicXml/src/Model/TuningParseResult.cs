/*
 * Holds a parsed tuning note; RealValue is Octave * 12 + NoteValue, so octave 4, value 2 gives 50.
 */
namespace Music.MusicXml.Model
{
    internal class TuningParseResult
    {
        public string Note { get; set; }
        public int Octave { get; set; }
        public int NoteValue { get; set; }
        public int RealValue => Octave * 12 + NoteValue;
    }
}
