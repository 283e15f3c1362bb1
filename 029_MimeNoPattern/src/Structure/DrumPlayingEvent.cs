/*
 * A plain bundle of four fields passed to PlayingRoutedEventHandler listeners.
 */
namespace MimeNo.Pattern.Structure
{
    public struct DrumPlayingEvent
    {
        public int NoteCount;
        public int NoteStep;
        public double Position;
        public double PositionRate;
    }
}
