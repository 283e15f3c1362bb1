/*
 * Ties a drawn note's center point, size factor and note-line index to its Note, its Beat and the
 * canvas that holds it.
 */
using System.Windows;
using System.Windows.Controls;
using Music.MusicXml.Enums;
using Music.MusicXml.Model;

namespace Music.ImageScore.Drawing;

public class NoteSummary
{
    public NoteSummary(Point centerPoint, double sizeRate, int lineIndex, Note note, Beat beat,
        Canvas parentCanvas)
    {
        CenterPoint = centerPoint;
        SizeRate = sizeRate;
        LineIndex = lineIndex;
        Note = note;
        ParentCanvas = parentCanvas;
        Beat = beat;
    }

    public Beat Beat { get; }

    public Note Note { get; }
    public Canvas ParentCanvas { get; }
    /// <summary>
    /// CenterPoint and LineIndex can change after construction, while SizeRate stays fixed.
    /// </summary>
    public Point CenterPoint { get; set; }
    /// <summary>
    /// Follows the beat rather than the note, so every summary on a rest beat reports a rest.
    /// </summary>
    public bool IsRest => Beat.IsRest;

    public bool IsShowCrown { get; set; }

    public double SizeRate { get; }
    public int LineIndex { get; set; }
}
