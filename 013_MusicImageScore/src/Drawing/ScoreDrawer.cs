/*
 * Builds a WPF graphic score on a Canvas. Each scale degree in a track's pitch range becomes a
 * coloured horizontal line, and each beat becomes a sized note shape on its line, at an X
 * proportional to its tick position. InitDrawingStatus runs first and fills a DrawingStatus with
 * the first bar's length, the pickup offset and the top-down list of note lines. DrawBars then
 * clears the canvas and draws line titles, bar and tick lines, bar buttons, accidentals and
 * lyrics, collecting one NoteSummary per beat, and draws the pitch contour paths and note shapes
 * from those summaries. DrawingStatus is the shared state: its dictionaries map bars to bounds and
 * beats to their visuals, and SetStartFlagByBar, SetEndFlagByBar and UpdatePitchPath read or
 * replace what DrawBars stored there.
 */
using Music.ImageScore;
using Music.ImageScore.Commands;
using BaseExtensions;
using Music.Common;
using Music.Common.Utils;
using Music.Logger2;
using Music.MusicXml.Enums;
using Music.MusicXml.FeatureExtract;
using Music.MusicXml.GdiRender.Rendering;
using Music.MusicXml.Model;
using Music.MusicXml.Objects.MediaObjects;
using Music.MusicXml.Utils;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Bar = Music.MusicXml.Model.Bar;
using Duration = Music.MusicXml.Enums.Duration;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;

namespace Music.ImageScore.Drawing
{
    /// <summary>
    /// All members are static, and drawing state lives in the DrawingStatus and DrawingParameters
    /// passed in, not in the class.
    /// </summary>
    public static class ScoreDrawer
    {
        /// <summary>
        /// 绘制指定音符图形的缩放比例集合。
        /// </summary>
        private static List<DurationSize> LstDurationSize
        {
            get
            {
                // Each access builds a fresh list. Entries match on both Duration and dot count,
                // so a dotted eighth (S8, 1 dot) gets 1.2. The order matters because
                // GetBeatSizeRate falls back to index 4, the undotted quarter at 1.3.
                return new List<DurationSize>
                {
                    new DurationSize(Duration.S1,0,1.7),
                    new DurationSize(Duration.S2,0,1.5),
                    new DurationSize(Duration.S2,1,1.6),
                    new DurationSize(Duration.S2,2,1.65),
                    new DurationSize(Duration.S4,0,1.3),
                    new DurationSize(Duration.S4,1,1.4),
                    new DurationSize(Duration.S4,2,1.45),
                    new DurationSize(Duration.S8,0,1.1),
                    new DurationSize(Duration.S8,1,1.2),
                    new DurationSize(Duration.S8,2,1.25),
                    new DurationSize(Duration.S16,0,1),
                    new DurationSize(Duration.S16,1,1.1),
                    new DurationSize(Duration.S16,2,1.15),
                    new DurationSize(Duration.S32,0,0.8)
                };
            }
        }

        /// <summary>
        /// Letter names ascending from C; a letter's index here is the same index used in
        /// KeyBaseTones.
        /// </summary>
        public static readonly Char[] Steps = { 'C', 'D', 'E', 'F', 'G', 'A', 'B' };
        /// <summary>
        /// Semitone offsets of the seven major-scale degrees from the tonic, e.g. the fifth degree
        /// sits 7 semitones up. GetNoteLinesInfoList uses it to test whether a pitch falls on a
        /// degree, and GetNoteLineIndex uses the gap between neighbouring entries (1 or 2) as the
        /// semitone distance between neighbouring letters.
        /// </summary>
        public static readonly Int32[] KeyBaseTones = { 0, 2, 4, 5, 7, 9, 11 };
        /// <summary>
        /// Maps a semitone offset 0–11 above the tonic to a numbered degree 1–7; offsets between
        /// degrees take the number of the degree below, e.g. offset 6 maps to 4.
        /// </summary>
        private static readonly Int32[] ToneLineNumber = { 1, 1, 2, 2, 3, 4, 4, 5, 5, 6, 6, 7 };

        /// <summary>
        /// 选中音符矩形框的画刷。
        /// </summary>
        public static readonly SolidColorBrush RectStrokeBrush = new SolidColorBrush(Color.FromRgb(233, 84, 77));

        private static readonly BitmapImage DiamondCrown = new BitmapImage(new Uri("pack://application:,,,/Music.ImageScore;component/Resources/Adorn/DiamondCrown.png"));
        private static readonly BitmapImage GoldCrown = new BitmapImage(new Uri("pack://application:,,,/Music.ImageScore;component/Resources/Adorn/GoldCrown.png"));
        private static readonly BitmapImage SilverCrown = new BitmapImage(new Uri("pack://application:,,,/Music.ImageScore;component/Resources/Adorn/SilverCrown.png"));
        private static readonly BitmapImage Hat = new BitmapImage(new Uri("pack://application:,,,/Music.ImageScore;component/Resources/Adorn/Hat.png"));

        /// <summary>
        /// Crown images for rhythm-pattern first beats, loaded from pack URIs when the class
        /// initialises; AddNotes picks one by the beat's duration.
        /// </summary>
        private static readonly BitmapImage Crown1 = new BitmapImage(new Uri("pack://application:,,,/Music.ImageScore;component/Resources/Adorn/1.png"));
        private static readonly BitmapImage Crown2 = new BitmapImage(new Uri("pack://application:,,,/Music.ImageScore;component/Resources/Adorn/2.png"));
        private static readonly BitmapImage Crown3 = new BitmapImage(new Uri("pack://application:,,,/Music.ImageScore;component/Resources/Adorn/3.png"));
        private static readonly BitmapImage Crown4 = new BitmapImage(new Uri("pack://application:,,,/Music.ImageScore;component/Resources/Adorn/4.png"));
        private static readonly BitmapImage Crown5 = new BitmapImage(new Uri("pack://application:,,,/Music.ImageScore;component/Resources/Adorn/5.png"));

        /// <summary>
        /// 获取绘制简谱所需的全部信息（音符高度列表）的对象。
        /// </summary>
        /// <param name="track"></param>
        /// <param name="maxNoteValue">要绘制的图形的最高音符，-1 为自动获取。</param>
        /// <param name="minNoteValue">要绘制的图形的最低音符，-1 为自动获取。</param>
        public static DrawingStatus InitDrawingStatus(Track track, Int32 maxNoteValue = -1, Int32 minNoteValue = -1)
        {
            // The steps run in this order because the pickup offset is derived from the first
            // bar's full length; the note lines then cover maxNoteValue down to minNoteValue once
            // any -1 bound is resolved from the track.
            DrawingStatus ds = new DrawingStatus();
            ds.FirstBarTimeLengthInTick = GetFirstBarTimeLengthInTick(track);
            ds.TimeOffset = GetPlayTimeOffsetInTick(track, ds.FirstBarTimeLengthInTick);

            var ret = GetMaxAndMinNoteValue(track, maxNoteValue, minNoteValue);
            maxNoteValue = ret.maxNoteValue;
            minNoteValue = ret.minNoteValue;
            ds.NoteLinesInfoList.AddRange(GetNoteLinesInfoList(track, maxNoteValue, minNoteValue));
            return ds;
        }

        /// <summary>
        ///  获取给定曲谱第一个声部中的最高音和最低音。
        /// </summary>
        /// <param name="track"></param>
        /// <param name="maxNoteValue">给定的最高音符值，为-1自动计算。</param>
        /// <param name="minNoteValue">给定的最低音符值，为-1自动计算。</param>
        public static (int maxNoteValue, int minNoteValue) GetMaxAndMinNoteValue(Track track, Int32 maxNoteValue = -1, Int32 minNoteValue = -1)
        {
            // Only the first staff is searched, across all its bars and voices, and rests are
            // dropped so they never widen the range.
            var beats = track.Staffs.First().Bars.SelectMany(t => t.Voices).SelectMany(t => t.Beats).Where(beat => !beat.IsRest).ToList();

            // 计算最高最低音
            if (beats.Any())
            {
                // A caller-supplied bound (anything other than -1) is kept as is. Only -1 is
                // computed, from each beat's MaxNote and MinNote compared by RealValue.
                if (maxNoteValue == -1)
                {
                    maxNoteValue = beats.Select((beat) => { return beat.MaxNote; }).Max((note) => note.RealValue);
                }
                if (minNoteValue == -1)
                {
                    minNoteValue = beats.Select((beat) => { return beat.MinNote; }).Min((note) => note.RealValue);
                }
            }
            else
            {
                // An explicit bound is still honoured when the staff has no notes.
                if (maxNoteValue == -1)
                {
                    maxNoteValue = 0;//如果没有音符，则最高音和最低音都为0
                }
                if (minNoteValue == -1)
                {
                    minNoteValue = 0;
                }
            }

            return (maxNoteValue, minNoteValue);
        }

        /// <summary>
        /// 获取给定曲目的图形最高音符到最低音符之间所有的音符线的高度列表（从上往下）。
        /// </summary>
        /// <param name="track"></param>
        /// <param name="maxNoteValue">要绘制的图形的最高音符。</param>
        /// <param name="minNoteValue">要绘制的图形的最低音符。</param>
        public static IEnumerable<NoteLineInfo> GetNoteLinesInfoList(Track track, Int32 maxNoteValue, Int32 minNoteValue)
        {
            List<NoteLineInfo> list = new List<NoteLineInfo>();
            // The key signature comes from the first bar of the first staff, cast to KeySigType.
            // It fixes the tonic for the whole line list, so key changes in later bars do not
            // affect it.
            var keySigType = (KeySigType)track.Staffs.First().Bars[0].MasterBar.KeySignature;

            // 1. 得到主音
            int mainToneValue = ToneModeExt.KeySigStartNoteStep[keySigType].Value;

            // 2. 判断最小音和最大音是否是在常规音调里（即1 2 3...末尾音），如果不在，就延伸到包围它的一个比它高度大或等的音调。
            int maxRelativeTone = (maxNoteValue - mainToneValue) % 12;
            int minRelativeTone = (minNoteValue - mainToneValue) % 12;
            // C# % keeps the dividend's sign, so a pitch below the tonic gives a negative
            // remainder; adding 12 brings both values into 0–11, e.g. -3 becomes 9.
            if (maxRelativeTone < 0)
            {
                maxRelativeTone += 12;
            }
            if (minRelativeTone < 0)
            {
                minRelativeTone += 12;
            }

            // A bound that lies between two degrees is widened outward to the next degree, up for
            // the top and down for the bottom: relative 6 becomes 7 at the top or 5 at the bottom.
            // The loop below therefore starts and ends on a degree.
            maxNoteValue = KeyBaseTones.Contains(maxRelativeTone) ? maxNoteValue : maxNoteValue + 1;
            minNoteValue = KeyBaseTones.Contains(minRelativeTone) ? minNoteValue : minNoteValue - 1;

            // 3. 确定最大音对应的音名
            int bigToneIndex = KeyBaseTones.ToList().FindIndex(t => t >= maxRelativeTone);
            // bigToneIndex is found with the unwidened maxRelativeTone, so it is the degree at or
            // above it, which matches the widened top. Adding the tonic letter's index gives the
            // top line's letter, e.g. tonic letter D (index 1) and top degree index 4 give
            // Steps[5], 'A'.
            var mainToneSymbol = ToneModeExt.KeySigStartNoteStep[keySigType].Step;
            int mainToneSymbolIndex = Steps.ToList().IndexOf(mainToneSymbol);
            int toneSymbolIndex = (bigToneIndex + mainToneSymbolIndex) % 7;

            // 4. 从大往下遍历所有音符，直到小于最小音
            for (int noteValue = maxNoteValue; noteValue >= minNoteValue; noteValue--)
            {
                // Octave dots come from the signed offset to the tonic: 0–11 gives 0, 12–23 gives
                // 1, -1 to -12 gives -1 and -13 gives -2, so each octave runs from a tonic up
                // through the eleven semitones above it.
                int mainToneOffset = noteValue - mainToneValue;
                int dotsValue = 0;

                if (mainToneOffset < 0)
                {
                    //多个八度，一个点
                    dotsValue = mainToneOffset % 12 == 0
                        ? Math.Abs(mainToneOffset / 12) * -1
                        : (Math.Abs(mainToneOffset / 12) + 1) * -1;
                }
                else
                {
                    dotsValue = mainToneOffset / 12;
                }

                // The offset is then folded into 0–11 to index ToneLineNumber.
                while (mainToneOffset < 0)
                {
                    mainToneOffset += 12;
                }

                int toneRelativeIndex = mainToneOffset % 12;
                int jianPuNum = ToneLineNumber[toneRelativeIndex];

                list.Add(new NoteLineInfo(noteValue, Steps[toneSymbolIndex], jianPuNum, dotsValue));

                // Every degree except the first (offset 0) and the fourth (offset 5) has a
                // semitone between it and the degree below, and the extra decrement skips it.
                // Tracing down from offset 11 gives lines at 11, 9, 7, 5, 4, 2 and 0, seven lines
                // per octave.
                if (toneRelativeIndex != 5 && toneRelativeIndex != 0)
                {
                    noteValue--;
                }

                // The letter steps down once per line, wrapping from C (index 0) to B.
                if (toneSymbolIndex == 0)
                {
                    toneSymbolIndex = 6;
                }
                else
                {
                    toneSymbolIndex--;
                }
            }

            //5.计算每行音符线出现最多的点值
            var maxDot = list.Select(v => v.Dots).GroupBy(t => t).Select(t => new { num = t.Key, cnt = t.Count() }).OrderByDescending(t => t.cnt).Select(t => t.num).FirstOrDefault();

            // maxDot is the most frequent dot count. On a tie, the count appearing first in the
            // top-down list wins, since GroupBy keeps first-appearance order and OrderByDescending
            // is stable; an empty list yields 0 through FirstOrDefault.
            if (maxDot == 0)
            {
                return list;
            }
            //6. 让数据只显示从有点到没点的过度
            foreach (var noteLineInfo in list)
            {
                // Shifting every line by the common value makes the most used octave dotless, e.g.
                // dot counts 1, 1, 1, 0 become 0, 0, 0, -1.
                noteLineInfo.Dots -= maxDot;
            }

            return list;
        }

        /// <summary>
        /// Returns the full length of the first bar from its time signature, or -1 when there is no
        /// track or no staff. A denominator of 2 gives two quarters per beat; otherwise a quarter
        /// is divided by denominator / 4, so 3/4 gives 3 quarters and 6/8 gives 6 half-quarters.
        /// </summary>
        private static Int32 GetFirstBarTimeLengthInTick(Track track)
        {
            if (track == null || track.Staffs.Count == 0)
            {
                return -1;
            }

            Bar bar = track.Staffs[0].Bars[0];

            Int32 numerator = bar.MasterBar.TimeSignatureNumerator;
            Int32 denominator = bar.MasterBar.TimeSignatureDenominator;

            Int32 oneBeatTickLength = denominator == 2 ? Utils.QuarterTimeInTick * 2 : Utils.QuarterTimeInTick / (denominator >> 2);
            Int32 beatCount = numerator;
            return beatCount * oneBeatTickLength;
        }

        /// <summary>
        /// Returns how many ticks the first voice of the first bar falls short of the bar's full
        /// length, e.g. a 4/4 bar holding a single quarter note gives three quarters.
        /// DrawBeatsInBar uses a non-zero result to push the first bar's notes right, so a pickup
        /// ends at the bar line.
        /// </summary>
        private static Int32 GetPlayTimeOffsetInTick(Track track, Int32 firstBarTimeLengthInTick)
        {
            //防止第一个小节数据不全
            var theBeatSum = track.Staffs[0].Bars[0].Voices[0].Beats.Sum(b => b.CalculateDuration());
            return firstBarTimeLengthInTick - theBeatSum;
        }


        /// <summary>
        /// Redraws everything from scratch. The canvas width must be set before DrawRow because
        /// DrawRowBackground derives the note-line length from it, while the height stays 0 until
        /// the end. Pitch paths and note shapes are drawn only after all beats are laid out, since
        /// both read the NoteSummary list that DrawRow fills.
        /// </summary>
        public static void DrawBars(DrawingParameters drawingParameters, DrawingStatus drawingStatus)
        {
            drawingStatus.DrawingParameters = drawingParameters;
            drawingStatus.MinDuration = drawingParameters.MinDuration;
            drawingStatus.PerBeatTickLineWidth = drawingParameters.PerBeatTickLineWidth;

            // Everything on the canvas is removed, so flags and selection rectangles added earlier
            // by SetStartFlagByBar, SetEndFlagByBar or AddRectangle have to be added again
            // afterwards.
            drawingParameters.TargetCanvas.Children.Clear();

            drawingParameters.TargetCanvas.Height = 0;
            // Example: 10 bars at a PerBarWidth of 200, left and right margins of 20, a title
            // width of 60 and a line spacing of 40 give 2000 + 40 + 60 + 40 = 2140.
            drawingParameters.TargetCanvas.Width = drawingParameters.Bars.Count * drawingParameters.PerBarWidth + drawingParameters.ScaledRowMargin.Left + drawingParameters.ScaledRowMargin.Right + drawingParameters.ScaledNoteLineTitleWidth + drawingParameters.ScaledNoteLineSpacing;
            // DrawBarInRow and DrawBeat fill these two with Add, which throws on a key already
            // present, so they are emptied first.
            drawingStatus.BeatsVisualObjectsDictionary.Clear();
            drawingStatus.BarBoundsDictionary.Clear();
            DrawRow(drawingParameters, drawingStatus);

            // One NoteSummary per beat, taken from the dictionary that DrawBeat filled.
            var pathList = drawingStatus.BeatsVisualObjectsDictionary.Values.Select(v => v.NoteSummary).ToList();
            UpdatePitchPath(drawingParameters.TargetCanvas, drawingParameters.PathStokeThick, drawingParameters.Scale, pathList, drawingStatus, drawingParameters.PitchLineZIndex);
            AddNotes(drawingParameters.TargetCanvas, pathList, drawingParameters.ScaledNoteLineSpacing, drawingParameters.ScaledNoteLineSpacing, drawingParameters.NoteImageBrushes, drawingParameters.RhythmPatternsFirstBeat, drawingStatus, drawingParameters.NoteZIndex);
            drawingParameters.TargetCanvas.Height = drawingParameters.ScaledRowMargin.Top + drawingParameters.ScaledRowMargin.Bottom + drawingParameters.ScaledNoteLineSpacing * drawingStatus.NoteLineCount;
        }
        /// <summary>
        /// 绘制制定行中的所有小节的图形。
        /// </summary>
        /// <param name="drawingParameters"></param>
        /// <param name="drawingStatus"></param>
        private static void DrawRow(DrawingParameters drawingParameters, DrawingStatus drawingStatus)
        {
            DrawRowBackground(drawingParameters, drawingStatus);

            // The bar bottom is the top margin plus one spacing per note line; DrawBars adds the
            // bottom margin to the same sum for the final canvas height.
            Double barBottomY = drawingParameters.ScaledRowMargin.Top + drawingStatus.NoteLineCount * drawingParameters.ScaledNoteLineSpacing;
            drawingParameters.BarBottomY = barBottomY;

            // Every bar in Bars is drawn, so DrawBarVerticalLine treats the last of them as the
            // final bar.
            drawingParameters.CountOfBarsNeedToDraw = drawingParameters.Bars.Count;

            foreach (Bar bar in drawingParameters.Bars)
            {
                DrawBarInRow(drawingParameters, drawingStatus, bar);
            }
        }

        /// <summary>
        /// 绘制背景
        /// </summary>
        /// <param name="drawingParameters"></param>
        /// <param name="drawingStatus"></param>
        private static void DrawRowBackground(DrawingParameters drawingParameters, DrawingStatus drawingStatus)
        {
            for (Int32 i = 0; i < drawingStatus.NoteLinesInfoList.Count; i++)
            {
                //loop all noteLines
                Double noteLineY = drawingParameters.ScaledRowMargin.Top + (i + 0.5) * drawingParameters.ScaledNoteLineSpacing;
                drawingStatus.NoteLinesInfoList[i].Y = noteLineY;
                if (drawingParameters.CanShowNoteLineTitle)
                {
                    // The title shows the degree's sing name from Constant.LazyLstSingNames,
                    // indexed by JianPuNumber - 1, and is centred vertically on the line.
                    Label labelJianPuNum = AddToneNumber(drawingParameters.TargetCanvas, drawingParameters.FontSize, drawingParameters.Scale, Constant.LazyLstSingNames.Value[drawingStatus.NoteLinesInfoList[i].JianPuNumber - 1], drawingParameters.ScaledRowMargin.Left, noteLineY - drawingParameters.ScaledTextHeight / 2, drawingParameters.ScaledNoteLineTitleWidth, drawingParameters.ScaledTextHeight, drawingStatus.NoteLinesInfoList[i].JianPuNumber, drawingParameters.ToneNumberZIndex);
                    drawingStatus.LineHeadLabels.Add(labelJianPuNum);
                    // Dots are centred in the title column. Positive counts stack upward from half
                    // a font size above the line, and negative counts stack downward from half a
                    // font size below it, one dot diameter apart.
                    Double dotX = drawingParameters.ScaledRowMargin.Left + drawingParameters.ScaledNoteLineTitleWidth / 2 - drawingParameters.ScaledNoteDotRadius / 2;
                    for (Int32 dot = 0; dot < Math.Abs(drawingStatus.NoteLinesInfoList[i].Dots); dot++)
                    {
                        Double dotY;//八度点的纵坐标
                        if (drawingStatus.NoteLinesInfoList[i].Dots > 0)
                        {
                            dotY = noteLineY - drawingParameters.FontSize / 2 - (dot + 1) * drawingParameters.ScaledNoteDotRadius;
                        }
                        else
                        {
                            dotY = noteLineY + drawingParameters.FontSize / 2 + dot * drawingParameters.ScaledNoteDotRadius;
                        }

                        Ellipse ellipse = AddDot(drawingParameters.TargetCanvas, dotX, dotY, drawingParameters.ScaledNoteDotRadius, drawingParameters.ScaledNoteDotRadius, drawingStatus.NoteLinesInfoList[i].JianPuNumber, drawingParameters.ToneNumberDotZIndex);
                        drawingStatus.LineHeadDotEllipses.Add(ellipse);
                    }
                }

                // LineLength runs from the note-line start to the canvas width less the right
                // margin, plus half a stroke; it comes out the same for every line.
                drawingStatus.LineLength = drawingParameters.TargetCanvas.Width - drawingParameters.ScaledRowMargin.Right + drawingParameters.LineStokeThick / 2 - drawingParameters.ScaledNoteLineStartX;
                AddHorizonLine(drawingParameters.TargetCanvas, drawingParameters.Scale, drawingParameters.LineStokeThick, drawingParameters.ScaledNoteLineStartX, drawingParameters.ScaledNoteLineStartX + drawingStatus.LineLength, noteLineY, drawingStatus.NoteLinesInfoList[i].JianPuNumber, drawingParameters.BackgroundHorizonLineZIndex);
            }
        }

        /// <summary>
        /// 绘制行内小节线。
        /// </summary>
        /// <param name="drawingParameters"></param>
        /// <param name="drawingStatus"></param>
        /// <param name="bar"></param>
        private static void DrawBarInRow(DrawingParameters drawingParameters, DrawingStatus drawingStatus, Bar bar)
        {
            // The bar's slot is its position in Bars, and each slot is PerBarWidth wide from the
            // note-line start.
            var barIndexInCurRow = drawingParameters.Bars.IndexOf(bar);

            Double barStartX = drawingParameters.ScaledNoteLineStartX + barIndexInCurRow * drawingParameters.PerBarWidth;
            Double barEndX = barStartX + drawingParameters.PerBarWidth;
            var point1 = new Point(barStartX, drawingParameters.ScaledRowMargin.Top);
            var point2 = new Point(barEndX, drawingParameters.BarBottomY);
            // The bound spans from the top margin to the bar bottom; SetStartFlagByBar and
            // SetEndFlagByBar read its left and right X.
            drawingStatus.BarBoundsDictionary.Add(bar, new BarBound(point1, point2, bar));

            /* 添加小节id号按钮。 */
            var barBtn = AddBarIdButton(drawingParameters, bar, (barStartX + barEndX) / 2, (drawingParameters.ScaledRowMargin.Top - drawingParameters.ScaledTextHeight) * 0.5);
            // The button sits centred over the bar, halfway down the top margin. It is created and
            // stored in BarIdButtonDictionary whether or not it is shown; IsShowBarIdButton only
            // sets its visibility.
            barBtn.Visibility = drawingParameters.IsShowBarIdButton? Visibility.Visible: Visibility.Collapsed;
            drawingStatus.BarIdButtonDictionary[bar] = barBtn;

            /* 绘制小节垂直线。 */
            DrawBarVerticalLine(drawingParameters, drawingStatus, barStartX, barIndexInCurRow, barIndexInCurRow, barEndX);

            /* 小节内部其他部分。 */
            DrawBeatsInBar(drawingParameters, drawingStatus, drawingParameters.Bars[barIndexInCurRow], barIndexInCurRow, barIndexInCurRow);
        }


        /// <summary>
        /// 绘制小节垂直线。
        /// </summary>
        /// <param name="barsDrawingParameters"></param>
        /// <param name="drawingStatus"></param>
        /// <param name="lineX"></param>
        /// <param name="barIndex"></param>
        /// <param name="barIndexInCurRow"></param>
        /// <param name="barEndX"></param>
        private static void DrawBarVerticalLine(DrawingParameters barsDrawingParameters, DrawingStatus drawingStatus, Double lineX, Int32 barIndex, Int32 barIndexInCurRow, Double barEndX)
        {
            // With no note lines there is no Y range to draw between, and First() below would
            // throw.
            if (!drawingStatus.NoteLinesInfoList.Any())
            {
                return;
            }

            // PerBeatTickLineCount lines per beat over TimeSignatureNumerator beats, each
            // PerBeatTickLineWidth apart. With 4 beats and 2 lines per beat, i = 0 is the bar
            // line, i = 2, 4 and 6 are beat lines, and i = 1, 3, 5 and 7 are subdivision lines.
            for (Int32 i = 0; i < barsDrawingParameters.PerBeatTickLineCount * barsDrawingParameters.TimeSignatureNumerator; i++)
            {
                //绘制每个小节每个tick线
                if (i == 0)
                {
                    // barIndex is the bar's slot in the row. AddVerticalLine draws a bar line for
                    // every slot except 0, leaving the first bar's left edge without one.
                    AddVerticalLine(barsDrawingParameters.TargetCanvas, barsDrawingParameters.Scale, barsDrawingParameters.Bars.Count, barsDrawingParameters.LineStokeThick, barsDrawingParameters.ScaledNoteLineSpacing, drawingStatus.NoteLineCount, barsDrawingParameters.IsShowTickLine, lineX, drawingStatus.NoteLinesInfoList.First().Y, drawingStatus.NoteLinesInfoList.Last().Y, drawingStatus, barIndex, true, true, false, barsDrawingParameters.BackgroundVerticalLineZIndex);
                }
                else if (i % barsDrawingParameters.PerBeatTickLineCount == 0)
                {
                    AddVerticalLine(barsDrawingParameters.TargetCanvas, barsDrawingParameters.Scale, barsDrawingParameters.Bars.Count, barsDrawingParameters.LineStokeThick, barsDrawingParameters.ScaledNoteLineSpacing, drawingStatus.NoteLineCount, barsDrawingParameters.IsShowTickLine, lineX, drawingStatus.NoteLinesInfoList.First().Y, drawingStatus.NoteLinesInfoList.Last().Y, drawingStatus, barIndex, true, false, true, barsDrawingParameters.BackgroundVerticalLineZIndex);
                }
                else
                {
                    AddVerticalLine(barsDrawingParameters.TargetCanvas, barsDrawingParameters.Scale, barsDrawingParameters.Bars.Count, barsDrawingParameters.LineStokeThick, barsDrawingParameters.ScaledNoteLineSpacing, drawingStatus.NoteLineCount, barsDrawingParameters.IsShowTickLine, lineX, drawingStatus.NoteLinesInfoList.First().Y, drawingStatus.NoteLinesInfoList.Last().Y, drawingStatus, barIndex, true, false, false, barsDrawingParameters.BackgroundVerticalLineZIndex);
                }

                lineX += barsDrawingParameters.PerBeatTickLineWidth;
            }

            //只画末尾结束线
            if (barIndexInCurRow == barsDrawingParameters.CountOfBarsNeedToDraw - 1)
            {
                AddVerticalLine(barsDrawingParameters.TargetCanvas, barsDrawingParameters.Scale, barsDrawingParameters.Bars.Count, barsDrawingParameters.LineStokeThick, barsDrawingParameters.ScaledNoteLineSpacing, drawingStatus.NoteLineCount, barsDrawingParameters.IsShowTickLine, barEndX, drawingStatus.NoteLinesInfoList.First().Y, drawingStatus.NoteLinesInfoList.Last().Y, drawingStatus, 0, false, false, false, barsDrawingParameters.BackgroundVerticalLineZIndex);
            }
        }

        /// <summary>
        /// 绘制小节内部所有拍子图形。
        /// </summary>
        /// <param name="drawingParameters"></param>
        /// <param name="drawingStatus"></param>
        /// <param name="bar"></param>
        /// <param name="barIndex"></param>
        /// <param name="barIndexInCurRow"></param>
        private static void DrawBeatsInBar(DrawingParameters drawingParameters, DrawingStatus drawingStatus, Bar bar, Int32 barIndex, Int32 barIndexInCurRow)
        {
            // Only the first voice is drawn.
            List<Beat> beatsList = bar.Voices[0].Beats.ToList();

            NotePoint notePoint = new NotePoint();
            // A first bar whose beats fill less than the bar starts later by the missing ticks
            // converted to width; three missing beats at a PerBeatWidth of 50 move the start 150
            // right.
            if (barIndex == 0 && Math.Abs(drawingStatus.TimeOffset) > 0.0001)
            {
                //仅第一个Bar这样计算。
                notePoint.NoteX = drawingParameters.ScaledNoteLineStartX + drawingParameters.PerBeatWidth * (drawingStatus.TimeOffset / drawingParameters.PerBeatTime);
            }
            else
            {
                notePoint.NoteX = drawingParameters.ScaledNoteLineStartX + barIndexInCurRow * drawingParameters.PerBarWidth;
            }
            // notePoint is one object shared by all beats of the bar, and DrawBeat advances its X
            // from beat to beat, so beats must be drawn in order.
            for (Int32 i = 0; i < beatsList.Count; i++)
            {
                DrawBeat(drawingParameters, drawingStatus, beatsList[i], i, notePoint);
            }
        }

        /// <summary>
        /// 绘制拍子图形。
        /// </summary>
        /// <param name="drawingParameters"></param>
        /// <param name="drawingStatus"></param>
        /// <param name="beat"></param>
        /// <param name="beatIndexInBar"></param>
        /// <param name="notePoint"></param>
        private static void DrawBeat(DrawingParameters drawingParameters, DrawingStatus drawingStatus, Beat beat, Int32 beatIndexInBar, NotePoint notePoint)
        {
            // Add throws if the beat already has an entry, so each beat can be drawn only once per
            // DrawBars. DrawNoteAccidental relies on this entry having just been added.
            drawingStatus.BeatsVisualObjectsDictionary.Add(beat, new DrawingStatus.BeatVisualData());
            Double sizeRate = GetBeatSizeRate(beat);
            // Example: with a PerBeatWidth of 60 and a PerBeatTime of 480, a previous beat of 240
            // ticks moves X 30 to the right.
            if (beatIndexInBar != 0)
            {
                //每次调用，增加上一个节拍的长度
                notePoint.NoteX += beat.PreviousBeat.CalculateDuration() * (drawingParameters.PerBeatWidth / drawingParameters.PerBeatTime);
            }

            Int32 lineIndex = -1;
            Note note = null;
            if (beat.IsRest)
            {
                // Rests get no line and sit halfway between the top and bottom note lines, with
                // lineIndex left at -1 and note left null.
                notePoint.NoteY = (drawingStatus.NoteLinesInfoList.First().Y + drawingStatus.NoteLinesInfoList.Last().Y) / 2;
            }
            else
            {
                // Only the first note of a chord is placed, and GetNoteLineIndex may respell that
                // Note object in place while choosing its line.
                note = beat.Notes.First();
                lineIndex = GetNoteLineIndex(drawingStatus.NoteLinesInfoList, note);//查出符合当前音符高度的音符线
                notePoint.NoteY = drawingStatus.NoteLinesInfoList[lineIndex].Y;
                // A line one semitone below the note gives a sharp and a line one semitone above
                // gives a flat; any other difference draws no accidental.
                if (drawingStatus.NoteLinesInfoList[lineIndex].RealValue + 1 == note.RealValue)
                {
                    //增加升号
                    DrawNoteAccidental(drawingParameters, drawingStatus, true, sizeRate, notePoint);
                }
                else if (drawingStatus.NoteLinesInfoList[lineIndex].RealValue - 1 == note.RealValue)
                {
                    //增加降号
                    DrawNoteAccidental(drawingParameters, drawingStatus, false, sizeRate, notePoint);
                }
            }

            // IsShowCrown marks where UpdatePitchPath starts a new contour segment.
            bool isShowCrown = drawingParameters.RhythmPatternsFirstBeat.Contains(beat);
            NoteSummary noteSummary = new NoteSummary(new Point(notePoint.NoteX, notePoint.NoteY), sizeRate, lineIndex, note, beat, drawingParameters.TargetCanvas)
            {
                IsShowCrown = isShowCrown
            };
            drawingStatus.BeatsVisualObjectsDictionary[beat].NoteSummary = noteSummary;

            DrawBeatLyric(drawingParameters, drawingStatus, beat, notePoint.NoteX);
        }

        /// <summary>
        /// Returns the note-shape scale for the beat's duration and dot count from LstDurationSize.
        /// An unlisted pair, such as a dotted whole note or a dotted 32nd, is reported through
        /// OnlineLogger and falls back to the undotted-quarter rate of 1.3 instead of failing.
        /// </summary>
        public static Double GetBeatSizeRate(Beat beat)
        {
            var durationSize = LstDurationSize.FirstOrDefault(durationSize => beat.Duration == durationSize.Duration && beat.Dots == durationSize.CountOfDot);

            if (durationSize == null)
            {
                OnlineLogger.Default.TryAddErrorLogAsync("图形普异常", "图形普异常,没有找到正确的缩放比例", $"beat.Duration:{beat.Duration} beat.Dots:{beat.Dots}", "MimeNo", Thread.CurrentThread.ManagedThreadId).IgnoreCompletion();
                durationSize = LstDurationSize[4];
            }

            return durationSize.SizeRate;
        }

        /// <summary>
        /// Returns the index of the line a note is drawn on. It first looks for a line with the
        /// same letter within two semitones. A note two semitones from its letter's line is then
        /// respelled on the passed Note itself, changing Step, Alter and, across B and C, Octave,
        /// and moved one row. Example: E double-flat on an E line becomes D with Alter -2 + 2 = 0,
        /// one row down.
        /// </summary>
        public static int GetNoteLineIndex(List<NoteLineInfo> noteLinesInfoList, Note note)
        {
            //先找出符合当前音符高度的音符线
            int lineIndex = noteLinesInfoList.FindIndex(noteLineInfo => noteLineInfo.Step == note.Step && noteLineInfo.RealValue - 2 <= note.RealValue && noteLineInfo.RealValue + 2 >= note.RealValue);
            // A B note takes the C line a semitone above only when no B line is near it.
            if (lineIndex == -1)
                lineIndex = noteLinesInfoList.FindIndex(noteLineInfo => noteLineInfo.RealValue - 1 == note.RealValue && noteLineInfo.Step == 'C' && note.Step == 'B');
            if (noteLinesInfoList[lineIndex].RealValue - 2 == note.RealValue)
            {
                //相差全音，增加升号
                int step = Steps.ToList().FindIndex(s => s == note.Step);
                // C has no letter below it in Steps, so it wraps to B of the octave below, a
                // semitone lower, e.g. C double-flat becomes B-flat.
                if (step == 0)
                {
                    note.Step = 'B';
                    note.Octave -= 1;
                    note.Alter += 1;
                }
                else
                {
                    //当前相差0.5个全音，找到前面的键，音高减少0.5；
                    note.Step = Steps[step - 1];
                    // Neighbouring letters are 2 semitones apart except E–F and B–C, and Alter
                    // grows by that gap so the pitch stays the same.
                    note.Alter += KeyBaseTones[step] - KeyBaseTones[step - 1];
                }
                // Rows run from high to low, so the letter below is the next row down.
                lineIndex++;
            }
            else if (noteLinesInfoList[lineIndex].RealValue + 2 == note.RealValue)
            {
                //相差全音，增加降号
                int step = Steps.ToList().FindIndex(s => s == note.Step);
                // B has no letter above it, so it wraps to C of the octave above, e.g. B
                // double-sharp becomes C-sharp.
                if (step == 6)
                {
                    note.Step = 'C';
                    note.Octave += 1;
                    note.Alter -= 1;
                }
                else
                {
                    //当前相差0.5个全音，找到后面的键，音高减少0.5；
                    note.Step = Steps[step + 1];
                    // Alter shrinks by the gap to the next letter, e.g. E double-sharp becomes
                    // F-sharp.
                    note.Alter -= KeyBaseTones[step + 1] - KeyBaseTones[step];
                }
                // The letter above is the next row up.
                lineIndex--;
            }
            return lineIndex;
        }

        /// <summary>
        /// The accidental is the line spacing times the beat's size rate on each side. It is offset
        /// left by half its width plus about 0.354 of its width (half the width times sin 45°),
        /// above the note for a sharp and below for a flat. Example: a spacing of 40 and a rate of
        /// 1.3 give a 52-wide image whose left edge is about 44.4 left of the note centre.
        /// </summary>
        private static void DrawNoteAccidental(DrawingParameters rowDrawingParameters, DrawingStatus drawingStatus, Boolean isAddSharp, Double sizeRate, NotePoint notePoint)
        {
            Double newWidth = rowDrawingParameters.ScaledNoteLineSpacing * sizeRate;
            Double newHeight = rowDrawingParameters.ScaledNoteLineSpacing * sizeRate;
            Double widthAndHight = newWidth / 2 * Math.Sin(45 * Math.PI / 180);
            if (isAddSharp)
            {
                //增加升号
                Image accidental = AddAccidentalShapes(rowDrawingParameters.TargetCanvas, notePoint.NoteX - widthAndHight - newWidth / 2, notePoint.NoteY - newHeight - widthAndHight, newWidth, newHeight, true);
                // The image is attached to the Last() entry of BeatsVisualObjectsDictionary, not
                // looked up by beat; DrawBeat adds the current beat's entry just before calling
                // here.
                drawingStatus.BeatsVisualObjectsDictionary.Last().Value.BeatAccidentalInfo = new BeatAccidentalInfo(accidental, true);
            }
            else
            {
                Image accidental = AddAccidentalShapes(rowDrawingParameters.TargetCanvas, notePoint.NoteX - widthAndHight - newWidth / 2, notePoint.NoteY + widthAndHight, newWidth, newHeight, false);
                drawingStatus.BeatsVisualObjectsDictionary.Last().Value.BeatAccidentalInfo = new BeatAccidentalInfo(accidental, false);
            }
        }


        /// <summary>
        /// Each lyric line of the beat gets a text box one text height square, with its left edge
        /// at the beat's X, stacked one text height apart below the note lines. Nothing is drawn
        /// when lyrics are off or the beat has none.
        /// </summary>
        private static void DrawBeatLyric(DrawingParameters drawingParameters, DrawingStatus drawingStatus, Beat beat, Double beatX)
        {
            if (!drawingParameters.IsShowLyric)
            {
                return;
            }

            if (beat.MusicXmlLyrics == null || beat.MusicXmlLyrics.Count <= 0)
            {
                return;
            }

            Int32 lyricLineCount = beat.MusicXmlLyrics.Count;
            for (Int32 lyricIndex = 0; lyricIndex < lyricLineCount; lyricIndex++)
            {
                //对小节中每个拍上的每个音符线上音符的歌词单位循环
                AddText(drawingParameters.TargetCanvas, drawingParameters.FontSize, drawingParameters.Scale, beat.MusicXmlLyrics[lyricIndex].Text, beatX, drawingParameters.ScaledRowMargin.Top + drawingParameters.ScaledNoteLineSpacing * drawingStatus.NoteLineCount + drawingParameters.ScaledTextHeight * lyricIndex, drawingParameters.ScaledTextHeight, drawingParameters.ScaledTextHeight);
            }
        }


        /// <summary>
        /// 添加小节号按钮。
        /// </summary>
        /// <param name="drawingParameters"></param>
        /// <param name="bar"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        private static ToggleButton AddBarIdButton(DrawingParameters drawingParameters, Bar bar, Double x, Double y)
        {
            // The label is the bar's 1-based IndexInStaff and the DataContext is the Bar. The
            // button is centred on x and takes its look from the BarIdToggleButtonStyle resource
            // through a resource reference.
            ToggleButton toggleButton = new ToggleButton
            {
                Content = (bar.IndexInStaff + 1),
                DataContext = bar,
                BorderThickness = new Thickness(0),
                Width = 120 * drawingParameters.Scale,
                Height = drawingParameters.ScaledTextHeight,
                FontSize = drawingParameters.BarIdFontSize*drawingParameters.Scale
            };
            toggleButton.SetResourceReference(FrameworkElement.StyleProperty, "BarIdToggleButtonStyle");

            Canvas.SetLeft(toggleButton, x - toggleButton.Width / 2);
            Canvas.SetTop(toggleButton, y);
            drawingParameters.TargetCanvas.Children.Add(toggleButton);

            return toggleButton;

        }

        /// <summary>
        /// 绘制文字。
        /// </summary>
        /// <param name="targetCanvas"></param>
        /// <param name="fontSize"></param>
        /// <param name="scale"></param>
        /// <param name="content"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        private static void AddText(Canvas targetCanvas, Double fontSize, Double scale, String content, Double x, Double y, Double width, Double height)
        {
            // A NaN font size falls back to 30, and text is drawn at 80% of the font size times
            // scale, e.g. 25 at scale 2 gives 40.
            TextBlock textBlock = new TextBlock
            {
                FontSize = (Double.IsNaN(fontSize) ? 30 : fontSize) * 0.8 * scale,
                Width = width,
                Height = height,
                TextAlignment = TextAlignment.Center,
                Text = content
            };
            Canvas.SetLeft(textBlock, x);
            Canvas.SetTop(textBlock, y);
            targetCanvas.Children.Add(textBlock);
        }

        /// <summary>
        /// 绘制音调。
        /// </summary>
        /// <param name="targetCanvas"></param>
        /// <param name="fontSize"></param>
        /// <param name="scale"></param>
        /// <param name="content"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="jianPuNum"></param>
        /// <param name="zIndex"></param>
        private static Label AddToneNumber(Canvas targetCanvas, Double fontSize, Double scale, String content, Double x, Double y, Double width, Double height, Int32 jianPuNum = 0, Int32 zIndex = 0)
        {
            Label labelJianPuNum = new Label();
            // A jianPuNum of 0 gives black text; 1 and up pick the colour at jianPuNum - 1 in
            // RenderingParameter.LazyLstNoteColors. A NaN font size falls back to 25.
            SolidColorBrush solidColorBrush = (jianPuNum == 0 ? Brushes.Black : new SolidColorBrush(RenderingParameter.LazyLstNoteColors.Value[jianPuNum - 1]));
            labelJianPuNum.Foreground = solidColorBrush;
            // A new BitmapImage for the number background is created on every call.
            labelJianPuNum.Background = new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Music.ImageScore;component/Resources/numberbg.png")));
            labelJianPuNum.FontSize = (Double.IsNaN(fontSize) ? 25 : fontSize) * scale;
            labelJianPuNum.Width = width;
            labelJianPuNum.Height = height;
            labelJianPuNum.Content = content;
            labelJianPuNum.VerticalContentAlignment = VerticalAlignment.Center;
            labelJianPuNum.HorizontalContentAlignment = HorizontalAlignment.Center;
            Canvas.SetLeft(labelJianPuNum, x);
            Canvas.SetTop(labelJianPuNum, y);
            Panel.SetZIndex(labelJianPuNum, zIndex);
            targetCanvas.Children.Add(labelJianPuNum);

            return labelJianPuNum;
        }

        /// <summary>
        /// 绘制八度点。
        /// </summary>
        /// <param name="targetCanvas"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="jianPuNum"></param>
        /// <param name="zIndex"></param>
        private static Ellipse AddDot(Canvas targetCanvas, Double x, Double y, Double width, Double height, Int32 jianPuNum, Int32 zIndex = 0)
        {
            Ellipse ellipse = new Ellipse();
            // The colour index is jianPuNum - 1, so jianPuNum must be at least 1; title dots are
            // tinted like their line.
            SolidColorBrush solidColorBrush = new SolidColorBrush(RenderingParameter.LazyLstNoteColors.Value[jianPuNum - 1]);
            ellipse.Width = width;
            ellipse.Height = height;
            ellipse.Fill = solidColorBrush;
            Canvas.SetLeft(ellipse, x);
            Canvas.SetTop(ellipse, y);
            targetCanvas.Children.Add(ellipse);
            Panel.SetZIndex(ellipse, zIndex);
            return ellipse;
        }

        /// <summary>
        /// 添加音符线。
        /// </summary>
        /// <param name="targetCanvas"></param>
        /// <param name="scale"></param>
        /// <param name="lineStokeThick"></param>
        /// <param name="x1"></param>
        /// <param name="x2"></param>
        /// <param name="y"></param>
        /// <param name="jianPuNum"></param>
        /// <param name="zIndex"></param>
        private static void AddHorizonLine(Canvas targetCanvas, Double scale, Double lineStokeThick, Double x1, Double x2, Double y, Int32 jianPuNum, Int32 zIndex = 0)
        {
            // A solid horizontal line in the degree's colour, lineStokeThick × scale thick,
            // rendered through a BitmapCache.
            Line line = new Line
            {
                X1 = x1,
                X2 = x2,
                Y1 = y,
                Y2 = y,
                StrokeDashCap = PenLineCap.Round,
                StrokeStartLineCap = PenLineCap.Round,
                CacheMode = new BitmapCache()
            };
            SolidColorBrush solidColorBrush = new SolidColorBrush(RenderingParameter.LazyLstNoteColors.Value[jianPuNum - 1]);
            line.Stroke = solidColorBrush;
            line.Fill = null;
            line.StrokeThickness = lineStokeThick * scale;

            Panel.SetZIndex(line, zIndex);

            targetCanvas.Children.Add(line);
        }

        /// <summary>
        /// 绘制小节线。
        /// </summary>
        /// <param name="targetCanvas"></param>
        /// <param name="scale"></param>
        /// <param name="barCountPerRow"></param>
        /// <param name="lineStokeThick"></param>
        /// <param name="lineSpacing"></param>
        /// <param name="noteLineNum"></param>
        /// <param name="isShowTickLine"></param>
        /// <param name="x"></param>
        /// <param name="y1"></param>
        /// <param name="y2"></param>
        /// <param name="drawingStatus"></param>
        /// <param name="barIndex"></param>
        /// <param name="isTickLine"></param>
        /// <param name="isBarTickLine"></param>
        /// <param name="isBeatTickLine"></param>
        /// <param name="zIndex"></param>
        private static void AddVerticalLine(Canvas targetCanvas, Double scale, Int32 barCountPerRow, Double lineStokeThick, Double lineSpacing, Int32 noteLineNum, Boolean isShowTickLine, Double x, Double y1, Double y2, DrawingStatus drawingStatus, Int32 barIndex = 0, Boolean isTickLine = false, Boolean isBarTickLine = false, Boolean isBeatTickLine = false, Int32 zIndex = 0)
        {
            if (isTickLine)
            {
                if (isBarTickLine)
                {
                    if (barIndex % barCountPerRow != 0)
                    {
                        //实心的。
                        Line line = AddLine(targetCanvas, scale, lineStokeThick, x, y1, y2, zIndex);
                        line.StrokeThickness = lineStokeThick * scale / 4 * 1.5;

                        Double ellipseWidth = 8;
                        Double ellipseLength = lineStokeThick + ellipseWidth;

                        for (Int32 i = 0; i < noteLineNum; i++)
                        {
                            Int32 jianPuNumber = drawingStatus.NoteLinesInfoList[i].JianPuNumber;
                            SolidColorBrush brush = new SolidColorBrush(RenderingParameter.LazyLstNoteColors.Value[jianPuNumber - 1]);

                            Ellipse ellipse = new Ellipse
                            {
                                Width = ellipseLength,
                                Height = ellipseLength,
                                Fill = brush,
                                Stroke = null
                            };

                            Canvas.SetLeft(ellipse, x - ellipseLength / 2);
                            // The circles take the lines to be evenly spaced: the i-th is centred
                            // lineSpacing × i below y1, the first line's Y.
                            Canvas.SetTop(ellipse, y1 - ellipseLength / 2 + lineSpacing * i);
                            targetCanvas.Children.Add(ellipse);
                        }
                    }
                }
                else
                {
                    if (isShowTickLine)
                    {
                        var line = AddLine(targetCanvas, scale, lineStokeThick, x, y1, y2, zIndex);
                        if (!isBeatTickLine)
                        {
                            line.Stroke = Brushes.LightGreen;
                            line.StrokeThickness = lineStokeThick * scale * 0.5;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Dashed vertical line (dash 4, gap 2, in stroke-width units) in a fixed orange, a quarter
        /// of lineStokeThick × scale thick; callers restyle the returned line.
        /// </summary>
        private static Line AddLine(Canvas targetCanvas, Double scale, Double lineStokeThick, Double x, Double y1, Double y2, Int32 zIndex)
        {
            Line line = new Line
            {
                X1 = x,
                X2 = x,
                Y1 = y1,
                Y2 = y2,
                StrokeDashArray = new DoubleCollection(new List<Double> { 4, 2 })
            };
            Brush brush = new SolidColorBrush(Color.FromRgb(255, 155, 25));
            line.Stroke = brush;
            line.Fill = null;
            line.StrokeThickness = lineStokeThick * scale / 4;

            Panel.SetZIndex(line, zIndex);

            targetCanvas.Children.Add(line);
            return line;
        }

        /// <summary>
        /// 绘制音符
        /// </summary>
        /// <param name="targetCanvas"></param>
        /// <param name="noteSummaryList"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="noteImageBrushes"></param>
        /// <param name="rhythmPatternsFirstBeat"></param>
        /// <param name="drawingStatus"></param>
        /// <param name="zIndex"></param>
        private static void AddNotes(Canvas targetCanvas, List<NoteSummary> noteSummaryList, Double width, Double height, IReadOnlyList<ImageBrush> noteImageBrushes, List<Beat> rhythmPatternsFirstBeat, DrawingStatus drawingStatus, Int32 zIndex = 0)
        {
            // Each shape is the given width and height times the summary's SizeRate, centred on
            // CenterPoint; DrawBars passes the line spacing for both, so the shapes are square.
            // The resulting NoteBorder is stored under its beat in BeatsVisualObjectsDictionary,
            // which must already hold that beat.
            foreach (var noteSummary in noteSummaryList)
            {
                var newWidth = width * noteSummary.SizeRate;
                var newHeight = height * noteSummary.SizeRate;
                var x = noteSummary.CenterPoint.X - newWidth / 2;
                var y = noteSummary.CenterPoint.Y - newHeight / 2;

                NoteBorder noteBorder;
                if (noteSummary.IsRest)
                {
                    noteBorder= AddRestNote(targetCanvas, noteImageBrushes, x, y, newWidth, newHeight, noteSummary.CenterPoint, zIndex);
                }
                else
                {
                    noteBorder= AddNote(targetCanvas, noteImageBrushes, drawingStatus, x, y, newWidth, newHeight, noteSummary.CenterPoint,noteSummary.LineIndex, zIndex);
                }

                // Crown by duration: whole Crown1, half Crown2, quarter Crown3, eighth Crown4,
                // anything else Crown5.
                if (rhythmPatternsFirstBeat.Contains(noteSummary.Beat))
                {
                    //当前节奏模式的第一个节拍
                    noteBorder.CrownImageSource = noteSummary.Beat.Duration switch
                    {
                        Duration.S1 => Crown1,
                        Duration.S2 => Crown2,
                        Duration.S4 => Crown3,
                        Duration.S8 => Crown4,
                        _ => Crown5,
                    };
                }
                drawingStatus.BeatsVisualObjectsDictionary[noteSummary.Beat].NoteBorder = noteBorder;
            }
        }

        /// <summary>
        /// Rest shapes get JianPuNumber 0 and take no line index.
        /// </summary>
        public static NoteBorder AddRestNote(Canvas targetCanvas, IReadOnlyList<ImageBrush> noteImageBrushes, Double x, Double y, Double width, Double height, Point centerPoint, Int32 zIndex = 0)
        {
            //音符图形
            NoteBorder note = new NoteBorder
            {
                ImageBrushes = noteImageBrushes,
                Width = width,
                Height = height,
                CenterPoint = centerPoint
            };

            Canvas.SetLeft(note, x);
            Canvas.SetTop(note, y);
            Panel.SetZIndex(note, zIndex);
            note.IsNoteShape = true;
            note.JianPuNumber = 0;

            targetCanvas.Children.Add(note);
            return note;
        }

        /// <summary>
        /// The degree number comes from the note line at lineIndex, which must be a valid index;
        /// rests, whose index is -1, go to AddRestNote instead.
        /// </summary>
        private static NoteBorder AddNote(Canvas targetCanvas, IReadOnlyList<ImageBrush> noteImageBrushes, DrawingStatus drawingStatus, Double x, Double y, Double width, Double height,Point centerPoint, Int32 lineIndex = 0,Int32 zIndex = 0)
        {
            //音调
            Int32 jianPuNum = drawingStatus.NoteLinesInfoList[lineIndex].JianPuNumber;

            //音符图形
            NoteBorder newNote = new NoteBorder
            {
                ImageBrushes = noteImageBrushes,
                IsNoteShape = true,
                Width = width,
                Height = height,
                JianPuNumber = jianPuNum,
                CenterPoint = centerPoint,
            };

            Canvas.SetLeft(newNote, x);
            Canvas.SetTop(newNote, y);

            targetCanvas.Children.Add(newNote);
            Panel.SetZIndex(newNote, zIndex);
            return newNote;
        }

        /// <summary>
        /// Replaces any earlier start flag with a closed blue polygon anchored at the bar's left X.
        /// A pennant runs from the top out to (44, 32) and back to (2, 62), times Scale, then a
        /// pole 2 × Scale wide runs down to the canvas height. It needs a prior DrawBars that
        /// included startBar, since it reads BarBoundsDictionary (the indexer throws for a missing
        /// bar), DrawingParameters.Scale and the final canvas height.
        /// </summary>
        public static void SetStartFlagByBar(Canvas targetCanvas, DrawingStatus drawingStatus, Bar startBar, Int32 zIndex = 0)
        {
            if (drawingStatus.StartFlag != null)
            {
                targetCanvas.Children.Remove(drawingStatus.StartFlag);
                drawingStatus.StartFlag = null;
            }

            Path path1 = new Path();
            var barBounds = drawingStatus.BarBoundsDictionary[startBar];
            Canvas.SetLeft(path1, barBounds.TopLeft.X);
            Canvas.SetTop(path1, 0);
            Panel.SetZIndex(path1, zIndex);
            path1.Fill = Brushes.RoyalBlue;
            path1.Stroke = null;
            path1.StrokeThickness = 0;
            double scale = drawingStatus.DrawingParameters.Scale;
            path1.Data = new PathGeometry(new List<PathFigure>
            {
                new PathFigure
                {
                    IsClosed = true,
                    StartPoint = new Point(0,0),
                    Segments = new PathSegmentCollection
                    {
                        new LineSegment{Point = new Point(44*scale,32*scale)},
                        new LineSegment{Point = new Point(2*scale,62*scale)},
                        new LineSegment{Point = new Point(2*scale,targetCanvas.Height)},
                        new LineSegment{Point = new Point(0,targetCanvas.Height)},
                    }
                }
            });

            drawingStatus.StartFlag = path1;
            targetCanvas.Children.Add(path1);
        }
        /// <summary>
        /// Mirror of SetStartFlagByBar: anchored at the bar's right X, with the pennant pointing
        /// left and the result kept in EndFlag.
        /// </summary>
        public static void SetEndFlagByBar(Canvas targetCanvas, DrawingStatus drawingStatus, Bar endBar, Int32 zIndex = 0)
        {
            if (drawingStatus.EndFlag != null)
            {
                targetCanvas.Children.Remove(drawingStatus.EndFlag);
                drawingStatus.EndFlag = null;
            }

            Path path1 = new Path();
            var barBounds = drawingStatus.BarBoundsDictionary[endBar];
            Canvas.SetLeft(path1, barBounds.BottomRight.X);
            Canvas.SetTop(path1, 0);
            Panel.SetZIndex(path1, zIndex);
            path1.Fill = Brushes.RoyalBlue;
            path1.Stroke = null;
            path1.StrokeThickness = 0;
            double scale = drawingStatus.DrawingParameters.Scale;
            path1.Data = new PathGeometry(new List<PathFigure>
            {
                new PathFigure
                {
                    IsClosed = true,
                    StartPoint = new Point(0,0),
                    Segments = new PathSegmentCollection
                    {
                        new LineSegment{Point = new Point(-44*scale,32*scale)},
                        new LineSegment{Point = new Point(-2*scale,62*scale)},
                        new LineSegment{Point = new Point(-2*scale, targetCanvas.Height)},
                        new LineSegment{Point = new Point(0, targetCanvas.Height)}
                    }
                }
            });

            drawingStatus.EndFlag = path1;
            targetCanvas.Children.Add(path1);
        }

        /// <summary>
        /// Adds a 1-pixel border in RectStrokeBrush at the given box, records it as SelectNoteRect
        /// and sets IsNoteSelect.
        /// </summary>
        public static void AddRectangle(Canvas targetCanvas, DrawingStatus drawingStatus, Double x, Double y, Double width, Double height, Int32 zIndex)
        {
            Border border = new Border
            {
                Width = width,
                Height = height
            };

            Canvas.SetLeft(border, x);
            Canvas.SetTop(border, y);
            Panel.SetZIndex(border, zIndex);
            border.BorderBrush = RectStrokeBrush;
            border.BorderThickness = new Thickness(1);

            drawingStatus.SelectNoteRect = border;
            drawingStatus.IsNoteSelect = true;
            targetCanvas.Children.Add(border);
        }

        /// <summary>
        /// Rebuilds the pitch contour. Paths from the previous call are removed from the canvas and
        /// RowPathsList first, so calls replace rather than stack. Centre points are joined into
        /// markup such as "M 70 110 L 120 150". Points before the first crown beat are dropped when
        /// the builder is cleared, and with no crown beat at all no path is drawn.
        /// </summary>
        public static void UpdatePitchPath(Canvas targetCanvas, Double pathStokeThick, Double scale, List<NoteSummary> noteSummaryList, DrawingStatus drawingStatus, Int32 zIndex = 0)
        {
            drawingStatus.RowPathsList.ForEach(targetCanvas.Children.Remove);
            drawingStatus.RowPathsList.Clear();

            Path path1 = null;
            StringBuilder sb = new StringBuilder();
            foreach (var noteSummary in noteSummaryList)
            {

                // Each rhythm-pattern first beat starts a new path, so the contour breaks between
                // patterns. A finished path is added when the next break is reached, and the last
                // one after the last summary.
                if (noteSummary.IsShowCrown)
                {
                    AddPath();
                    sb.Clear();
                    path1 = new Path
                    {
                        Stroke = PathBrush,
                        StrokeThickness = pathStokeThick * scale
                    };
                    sb.Append("M ");
                }
                else
                {
                    sb.Append("L ");
                }

                sb.Append(noteSummary.CenterPoint.X + " ");
                sb.Append(noteSummary.CenterPoint.Y + " ");
            }
            AddPath();

            // Closes the current run: if a Path is open, it parses the collected markup into it
            // and adds it to the canvas and to RowPathsList.
            void AddPath()
            {
                if (path1 != null)
                {
                    path1.Data = Geometry.Parse(sb.ToString());

                    Panel.SetZIndex(path1, zIndex);

                    targetCanvas.Children.Add(path1);
                    drawingStatus.RowPathsList.Add(path1);
                }
            }
        }

        /// <summary>
        /// 音高路径的描边颜色。
        /// </summary>
        private static readonly SolidColorBrush PathBrush = new SolidColorBrush(Color.FromArgb(50, 170, 0, 228));

        /// <summary>
        /// Loads Sharp.png or flat.png through a relative Uri, stretched to the box. The image is
        /// added hidden, with its Z index fixed at 20.
        /// </summary>
        private static Image AddAccidentalShapes(Canvas targetCanvas, Double x, Double y, Double width, Double height, Boolean isSharp)
        {
            Image image = new Image();
            BitmapImage bitmapImage = new BitmapImage();
            bitmapImage.BeginInit();
            if (isSharp)
            {
                bitmapImage.UriSource = new Uri(@"Resources/Sharp.png", UriKind.Relative);
            }
            else
            {
                bitmapImage.UriSource = new Uri(@"Resources/flat.png", UriKind.Relative);
            }

            bitmapImage.EndInit();
            image.Stretch = Stretch.Fill;
            image.Width = width;
            image.Height = height;
            image.Source = bitmapImage;
            image.Visibility = Visibility.Hidden;

            Canvas.SetLeft(image, x);
            Canvas.SetTop(image, y);
            Panel.SetZIndex(image, 20);
            targetCanvas.Children.Add(image);
            return image;
        }
    }
}
