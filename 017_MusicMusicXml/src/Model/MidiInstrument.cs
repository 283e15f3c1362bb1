/*
 * Holds MIDI playback settings for one instrument: an Id, an unpitched number, channel and program
 * (both starting at 1), and volume and pan.
 */
namespace Music.MusicXml.Model
{
    public class MidiInstrument
    {
        public MidiInstrument()
        {
        }

        public MidiInstrument(string id, int unpitched)
        {
            Id = id;
            Unpitched = unpitched;

        }
        public string Id { get; set; }

        public int Unpitched { get; set; }

        public int Channel { get; set; } = 1;

        public int Program { get; set; } = 1;

        public double Volume { get; set; }

        public double Pan { get; set; }
    }
}
