namespace Music.MusicXml.Model
{
    /// <summary>
    /// Sound of a percussion note. The importer stores the General MIDI percussion key (from the
    /// part's &lt;midi-unpitched&gt;, which counts from 1) in Note.Element; Variation, the way the
    /// instrument is struck, does not change the key.
    /// </summary>
    public static class PercussionMapper
    {
        public static int MidiFromElementVariation(Note note)
        {
            return note.Element;
        }
    }
}
