using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace MimeNo.MusicalForm.Utils;

/// <summary>
/// Sizes shared by the pitch display controls: the note rows (one per semitone, NoteStart at the
/// bottom) and the beat columns, set from the score being sung.
/// </summary>
public static class ControlsConstant
{
    /// <summary>
    /// Lowest MIDI note shown (C2).
    /// </summary>
    public const int NoteStart = 36;

    /// <summary>
    /// Number of note rows.
    /// </summary>
    public const int NoteCount = 60;

    /// <summary>
    /// Highest MIDI note shown.
    /// </summary>
    public const int NoteEnd = NoteStart + NoteCount - 1;

    /// <summary>
    /// Height of a note row in pixels.
    /// </summary>
    public const double ModHeight = 20;

    public const double CanvasHeight = NoteCount * ModHeight;

    public static int BeatCountPerBar { get; set; } = 4;

    /// <summary>
    /// Half the width of a beat in pixels.
    /// </summary>
    public static double ModWidth { get; set; } = 50;

    public static double MidiFormWidth { get; set; } = 1440;

    /// <summary>
    /// Ticks of one beat.
    /// </summary>
    public static double BeatLength { get; set; } = 960;

    /// <summary>
    /// Note colours by pitch class, C first.
    /// </summary>
    public static readonly Brush[] NoteBrush = CreateNoteBrushes();

    /// <summary>
    /// TriangleKey: the mark drawn on a spoken (x head) note.
    /// </summary>
    public static readonly Dictionary<string, Brush> ResourceList = new Dictionary<string, Brush>
    {
        { "TriangleKey", CreateTriangleBrush() }
    };

    private static Brush[] CreateNoteBrushes()
    {
        var brushes = new Brush[12];
        for (var i = 0; i < brushes.Length; i++)
        {
            var brush = new SolidColorBrush(Color.FromArgb(200, (byte)(255 - i * 15), (byte)(90 + i * 12), (byte)(40 + i * 17)));
            brush.Freeze();
            brushes[i] = brush;
        }

        return brushes;
    }

    private static Brush CreateTriangleBrush()
    {
        var image = new DrawingImage(new GeometryDrawing(Brushes.Black, null, Geometry.Parse("M8,0 L16,16 L0,16 Z")));
        var brush = new ImageBrush(image);
        brush.Freeze();
        return brush;
    }
}
