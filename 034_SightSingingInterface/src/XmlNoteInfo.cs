/*
 * Expected note read from the score: id, time span, note number and names; unlike SingNoteInfo it
 * has no reset method.
 */
namespace SightSingingInterface;

public class XmlNoteInfo
{
    public int Id { get; set; }

    public long StartTime { get; set; }

    public long EndTime { get; set; }

    /// <summary>
    /// Computed as EndTime minus StartTime, e.g. 1500 and 2000 give 500.
    /// </summary>
    public long NoteLength => EndTime - StartTime;

    public int NoteNumber { get; set; }

    public string NoteName { get; set; }

    public string NoteIntervalName { get; set; }
}
