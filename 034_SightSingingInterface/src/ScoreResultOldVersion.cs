/*
 * Holds one performance's result: the sung notes alongside the expected notes, per-category and
 * total scores, a level and three warning flags. ClearScore wipes each sung note and the category
 * totals but keeps both lists, while NoteNumScore is recomputed from the two lists on every read.
 */
using System.Collections.Generic;
using System.Linq;
using Music.MusicXml.Model;

namespace SightSingingInterface;

public class ScoreResultOldVersion
{
    public List<string> WarringMessageList { get; set; } = [];
    public List<SingNoteInfo> SingNote { get; set; }
    public List<XmlNoteInfo> StandardNote { get; set; }

    public double TotalScore { get; set; }

    public ScoreLevel ScoreLevel { get; set; }

    /// <summary>
    /// SingNote must be non-null or ForEach throws; warning messages, ScoreLevel, StandardNote and
    /// the three flags are left untouched.
    /// </summary>
    public void ClearScore()
    {
        SingNote.ForEach(v => v.ClearScore());

        PitchScore = 0;
        IntervalScore = 0;
        DurationScore = 0;
        BreathSmoothScore = 0;
        TempoSmoothScore = 0;
        TotalScore = 0;
    }

    /// <summary>
    /// Percentage of expected notes that have a sung note of positive length, e.g. 8 such notes
    /// over 10 expected gives 80; an empty StandardNote yields 0 instead of dividing by zero.
    /// </summary>
    public double NoteNumScore => StandardNote.Count == 0
        ? 0
        : SingNote.Count(v => v.NoteLength > 0) / (double)StandardNote.Count * 100;


    public double PitchScore { get; set; }

    public double IntervalScore { get; set; }

    public double DurationScore { get; set; }

    public double BreathSmoothScore { get; set; }
    public double TempoSmoothScore { get; set; }


    public bool IsShowPitchWaring { get; set; }
    public bool IsShowRhythmWaring { get; set; }
    public bool IsShowNoiseWaring { get; set; }

}

public enum ScoreLevel
{
    Warning,
    Encouragement,
    Laud
}
