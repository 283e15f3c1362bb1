namespace MimeNo.MusicalForm.Model;

/// <summary>
/// One note of the sung track: times in ticks (960 per quarter), pitch as a MIDI note number. The
/// Relative* values are the same note in milliseconds at Tempo, the clock that pitch tracking uses.
/// </summary>
public class MidiNote
{
    private static readonly string[] SharpNames = { "do", "#do", "re", "#re", "mi", "fa", "#fa", "sol", "#sol", "la", "#la", "si" };
    private static readonly string[] FlatNames = { "do", "bre", "re", "bmi", "mi", "fa", "bsol", "sol", "bla", "la", "bsi", "si" };

    public int NoteId { get; set; }

    public int BarIndex { get; set; }

    /// <summary>
    /// Start in ticks.
    /// </summary>
    public int AbsoluteTime { get; set; }

    /// <summary>
    /// End in ticks.
    /// </summary>
    public int EndTime { get; set; }

    /// <summary>
    /// Quarter notes per minute.
    /// </summary>
    public int Tempo { get; set; }

    public string LyricText { get; set; }

    /// <summary>
    /// An x note head: spoken, not sung.
    /// </summary>
    public bool IsX { get; set; }

    /// <summary>
    /// MIDI note number; 0 for a rest.
    /// </summary>
    public int NoteNumber { get; set; }

    /// <summary>
    /// The key has sharps (or none), so black keys are named with a sharp, else with a flat.
    /// </summary>
    public bool IsShengdiao { get; set; }

    /// <summary>
    /// The score of this note in the current take.
    /// </summary>
    public double Score { get; set; }

    /// <summary>
    /// The pitch that the detected pitch is compared with.
    /// </summary>
    public int RelativeNumber => NoteNumber;

    public int NoteLength => EndTime - AbsoluteTime;

    public double RelativeStart => TicksToMillis(AbsoluteTime);

    public double RelativeEnd => TicksToMillis(EndTime);

    /// <summary>
    /// Fixed-do sing name of the pitch; empty for a rest.
    /// </summary>
    public string SyllableName =>
        NoteNumber <= 0 ? string.Empty : (IsShengdiao ? SharpNames : FlatNames)[NoteNumber % 12];

    private double TicksToMillis(int ticks) =>
        Tempo <= 0 ? 0 : ticks * 60000d / (Tempo * (double)Music.MusicXml.Utils.Utils.QuarterTimeInTick);
}
