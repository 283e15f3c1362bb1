/*
 * Mutable state kept while a score is drawn and edited: lookups from bars and beats to their
 * canvas objects, the list of note lines, and flags for selection and loop markers. Its members
 * are filled and read by drawing code; only NoteLineCount is computed here.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using Music.MusicXml.Model;

namespace Music.ImageScore.Drawing;

public class DrawingStatus
{
    public int FirstBarTimeLengthInTick;
    public Border SelectNoteRect;

    public DrawingParameters DrawingParameters { get; set; }

    public Path StartFlag { get; set; }

    public Path EndFlag { get; set; }

    public bool IsNoteSelect { get; set; }

    public List<Path> RowPathsList { get; } = [];

    public List<Label> LineHeadLabels { get; } = [];

    public List<Ellipse> LineHeadDotEllipses { get; } = [];

    /// <summary>
    /// One entry per beat, grouping the beat's summary, border and accidental image.
    /// </summary>
    public Dictionary<Beat, BeatVisualData> BeatsVisualObjectsDictionary { get; } = [];

    public readonly List<NoteLineInfo> NoteLinesInfoList = [];

    /// <summary>
    /// Derived from NoteLinesInfoList, so it follows lines as they are added or removed.
    /// </summary>
    public int NoteLineCount => NoteLinesInfoList.Count;

    /// <summary>
    /// Has its own default of 16, separate from DrawingParameters.MinDuration; nothing in this
    /// class keeps the two equal.
    /// </summary>
    public int MinDuration { get; set; } = 16;

    public readonly Dictionary<Bar, BarBound> BarBoundsDictionary = [];
    public readonly Dictionary<Bar, ToggleButton> BarIdButtonDictionary = [];

    public double PerBeatTickLineWidth { get; set; }

    public double TimeOffset { get; set; }

    public double LineLength { get; set; }

    public class BeatVisualData
    {
        public NoteSummary NoteSummary { get; set; }

        public NoteBorder NoteBorder { get; set; }

        public BeatAccidentalInfo BeatAccidentalInfo { get; set; }
    }
}
