/*
 * Holds the layout settings for drawing a score onto a WPF canvas: fixed base sizes, z-order
 * values, and values derived from the time signature and the shortest note in the bars. Most sizes
 * have a base form and a Scaled form that multiplies it by Scale. The time-signature values read
 * only the first bar, so Bars must hold at least one bar before any of them is read.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Music.MusicXml.Model;
using Music.MusicXml.Utils;

namespace Music.ImageScore.Drawing;

public class DrawingParameters
{
    private double _scale = 1;

    public DrawingParameters(Canvas targetCanvas, List<Bar> bars,
        IReadOnlyList<ImageBrush> noteImageBrushes)
    {
        TargetCanvas = targetCanvas;
        Bars = bars;
        NoteImageBrushes = noteImageBrushes;
        // Flattens every beat of every voice in every bar, so the shortest-note check below sees
        // the whole score at once.
        var beats = Bars.SelectMany(t => t.Voices).SelectMany(t => t.Beats).ToList();
        // Any beat whose duration value is 32 or more raises the subdivision grid to 32; otherwise
        // it stays at 16.
        MinDuration = beats.Exists(beat => (int)beat.Duration >= 32) ? 32 : 16;
    }

    /// <summary>
    /// Left 0, top 80, right 80, bottom 0, before scaling.
    /// </summary>
    public Thickness RowMargin { get; } = new(0, 80, 80, 0);

    public double PerBarWidth { get; set; } = 350;

    public bool IsShowBarIdButton { get; set; } = true;
    public List<Beat> RhythmPatternsFirstBeat { get; } = [];

    public double NoteLineSpacing { get; } = 75;
    public double LineStokeThick { get; } = 7;
    public double PathStokeThick { get; } = 30;
    public double TextHeight { get; } = 80;
    public double FontSize { get; } = 30;
    public double BarIdFontSize { get; } = 50;
    public double NoteDotRadius { get; } = 5;
    public int BackgroundHorizonLineZIndex { get; set; } = 10;
    public int NoteZIndex { get; set; } = 20;
    public int PitchLineZIndex { get; set; } = 19;

    public int LoopFlagZIndex { get; set; } = 80;
    public int DragRectZIndex { get; set; } = 90;
    public int ToneNumberZIndex { get; set; } = 100;
    public int ToneNumberDotZIndex { get; set; } = 110;

    public Canvas TargetCanvas { get; }

    public List<Bar> Bars { get; }

    public IReadOnlyList<ImageBrush> NoteImageBrushes { get; }

    public double Scale
    {
        get => _scale;
        // ScaledRowMargin is recomputed only here; until Scale is assigned it stays an all-zero
        // Thickness, because the field initializer sets _scale without running this setter.
        set
        {
            _scale = value;
            ScaledRowMargin = new Thickness(RowMargin.Left * Scale, RowMargin.Top * Scale, RowMargin.Right * Scale,
                RowMargin.Bottom * Scale);
        }
    }

    /// <summary>
    /// Example: with the title shown, 0 + 75 + 75 = 150; without it, 0 + 0 + 75 = 75.
    /// </summary>
    public double NoteLineStartX => RowMargin.Left + NoteLineTitleWidth + NoteLineSpacing;
    public double ScaledNoteLineStartX => NoteLineStartX * Scale;

    public Thickness ScaledRowMargin { get; private set; }
    /// <summary>
    /// Example: 350 per bar times 8 bars gives 2800.
    /// </summary>
    public double LineMaxLength => PerBarWidth * Bars.Count;

    /// <summary>
    /// Example: 350 / 4 beats = 87.5 per beat, and with four tick lines per beat
    /// PerBeatTickLineWidth is 21.875.
    /// </summary>
    public double PerBeatWidth => PerBarWidth / TimeSignatureNumerator;
    public double PerBeatTickLineWidth => PerBeatWidth / PerBeatTickLineCount;
    public bool IsShowTickLine { get; }
    public bool IsShowLyric { get; }

    /// <summary>
    ///     缩放后的音符行距
    /// </summary>
    public double ScaledNoteLineSpacing => NoteLineSpacing * Scale;

    /// <summary>
    /// Unscaled height is 80.
    /// </summary>
    public double ScaledTextHeight => TextHeight * Scale;

    /// <summary>
    ///     音符线标题的宽度
    /// </summary>
    public double NoteLineTitleWidth => CanShowNoteLineTitle ? 75 : 0;

    /// <summary>
    ///     缩放后的音符线标题的宽度
    /// </summary>
    public double ScaledNoteLineTitleWidth => CanShowNoteLineTitle ? NoteLineTitleWidth * Scale : 0;

    /// <summary>
    /// Read from Bars[0] only, so an empty Bars list throws here.
    /// </summary>
    public int TimeSignatureNumerator => Bars[0].MasterBar.TimeSignatureNumerator;
    public int TimeSignatureDenominator => Bars[0].MasterBar.TimeSignatureDenominator;
    /// <summary>
    /// With MinDuration 16, MinDurationTime below is 4/16 of QuarterTimeInTick;
    /// PerBeatTickLineCount uses integer division, so 16 with denominator 4 gives 4, and 32 with
    /// denominator 8 also gives 4.
    /// </summary>
    public int MinDuration { get; }

    /// <summary>
    ///     表示最短时值的单位时值
    /// </summary>
    public double MinDurationTime => 4.0 / MinDuration * Utils.QuarterTimeInTick;

    /// <summary>
    ///     每拍中的小刻度线的数量
    /// </summary>
    public int PerBeatTickLineCount => MinDuration / TimeSignatureDenominator;

    /// <summary>
    ///     表示每拍的时值
    /// </summary>
    public double PerBeatTime => 4.0 / TimeSignatureDenominator * Utils.QuarterTimeInTick;

    /// <summary>
    ///     缩放后的音符圆点半径
    /// </summary>
    public double ScaledNoteDotRadius => NoteDotRadius * Scale;

    /// <summary>
    /// Defaults to 0, below every other z-index value in this class.
    /// </summary>
    public int BackgroundVerticalLineZIndex { get; set; }
    public double BarBottomY { get; set; }

    /// <summary>
    ///     需要绘制的小节的总数
    /// </summary>
    public int CountOfBarsNeedToDraw { get; set; }

    /// <summary>
    /// When false, NoteLineTitleWidth is 0 and note lines start 75 units right of the left margin
    /// instead of 150.
    /// </summary>
    public bool CanShowNoteLineTitle { get; set; }
}
