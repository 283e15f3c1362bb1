/*
 * A mutable record for one entry of a flattened note list, holding its id, bar position, pitch
 * value, display start and end times, lyric and a head-type flag.
 */
namespace Music.MusicXml.Import
{
    public class NoteSummary
    {
        public NoteSummary(int noteId, int barIndex, int realValue, long absoluteDisplayStartTime, long absoluteDisplayEndTime, string lyricText, bool isX)
        {
            NoteId = noteId;
            BarIndex = barIndex;
            RealValue = realValue;
            AbsoluteDisplayStartTime = absoluteDisplayStartTime;
            AbsoluteDisplayEndTime = absoluteDisplayEndTime;
            LyricText = lyricText;
            IsX = isX;
        }

        public int NoteId { get; set; }
        public int BarIndex { get; set; }
        public int RealValue { get; set; }
        public long AbsoluteDisplayStartTime { get; set; }
        public long AbsoluteDisplayEndTime { get; set; }
        public string LyricText { get; set; }
        public bool IsX { get; set; }
        /// <summary>
        /// The constructor does not set this, so it stays null unless the caller assigns it, as
        /// happens for rests.
        /// </summary>
        public string NoteName { get; set; }
    }
}
