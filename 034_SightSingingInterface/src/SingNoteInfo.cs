/*
 * One detected sung note: its time span, pitch identity and per-note category scores.
 */
using Music.MusicXml.Model;

namespace SightSingingInterface;

public class SingNoteInfo
{
    public int Id { get; set; }
    public long StartTime { get; set; }

    public long EndTime { get; set; }

    /// <summary>
    /// Derived on each read, so it becomes 0 after ClearScore and the note then stops counting
    /// toward NoteNumScore.
    /// </summary>
    public long NoteLength => EndTime - StartTime;

    public int NoteNumber { get; set; }

    public string NoteName { get; set; }

    public string NoteIntervalName { get; set; }

    public int Octave { get; set; }

    public char Step { get; set; }

    public NoteAccidentalMode AccidentalMode { get; set; }

    public double PitchScore { get; set; }

    public double DurationScore { get; set; }

    public double IntervalScore { get; set; }

    public double BreathSmoothScore { get; set; }

    public double TempoSmoothScore { get; set; }

    /// <summary>
    /// Resets everything except Id, so the note keeps its identity; strings become empty rather
    /// than null, and AccidentalMode returns to the enum's zero value.
    /// </summary>
    public void ClearScore()
    {
        StartTime = 0;
        EndTime = 0;
        NoteNumber = 0;
        NoteName = string.Empty;
        NoteIntervalName = string.Empty;
        Octave = 0;
        Step = '\0';
        AccidentalMode = 0;
        PitchScore = 0;
        DurationScore = 0;
        IntervalScore = 0;
        BreathSmoothScore = 0;
        TempoSmoothScore = 0;
    }
}
