using Music.MusicXml.Model;

namespace Music.ImageScore.Commands
{
    /// <summary>
    /// Holds a track's PlayUnit and the PlayNotesHandler that sounds it, joined to one MidiComponent.
    /// </summary>
    public class PlayUnitControl
    {
        public PlayUnitControl(Track track, MidiComponent midiComponent)
        {
            PlayNotesHandler = new PlayNotesHandler(midiComponent);
            PlayUnit = new PlayUnit(track, PlayNotesHandler);
        }

        public PlayUnit PlayUnit { get; }

        public PlayNotesHandler PlayNotesHandler { get; }
    }
}
