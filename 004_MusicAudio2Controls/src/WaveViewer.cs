/*
 * Draws a time-domain waveform of recorded audio into a bitmap, with a time axis along the bottom.
 * After Loaded, a background task polls WaveDataQueue while IsRecording is true. Each block it
 * dequeues is plotted just after all previously stored values and then appended to _allWaveData,
 * under that list's SyncRoot lock. Changes to size, RecordSampleRate, ChannelCount or TimeLength
 * recompute WidthPerPoint and call RedrawAll, which clears the sheet and replots every stored
 * value from the left edge. A CurGuid change empties the stored data first. Bitmap drawing is
 * serialized by DrawingBitmapLock, and NewestPoint carries the last plotted point so each block's
 * line continues from the previous one.
 */
#nullable enable
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Brush = System.Drawing.Brush;
using Brushes = System.Drawing.Brushes;
using Color = System.Drawing.Color;
using Image = System.Windows.Controls.Image;
using Pen = System.Drawing.Pen;
using Point = System.Drawing.Point;

namespace Music.Audio2.Controls;

[TemplatePart(Name = "PART_Image", Type = typeof(Image))]
public class WaveViewer : DrawingControlBase
{

    /// <summary>
    /// The value is mirrored into _isRecording because the background loop reads it off the UI
    /// thread, where calling GetValue on a DependencyObject is not allowed.
    /// </summary>
    public static readonly DependencyProperty IsRecordingProperty = DependencyProperty.Register(
        "IsRecording", typeof(bool), typeof(WaveViewer), new PropertyMetadata(default(bool),IsRecordingPropertyChanged));
    private bool _isRecording;

    public bool IsRecording
    {
        get => (bool)GetValue(IsRecordingProperty);
        set => SetValue(IsRecordingProperty, value);
    }

    private static void IsRecordingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is WaveViewer self)
        {
            if (e.NewValue is bool b)
            {
                self._isRecording = b;
            }
        }
    }

    public static readonly DependencyProperty CurGuidProperty = DependencyProperty.Register(
        "CurGuid", typeof(Guid), typeof(WaveViewer), new PropertyMetadata(default(Guid),CurGuidPropertyChanged));

    public Guid CurGuid
    {
        get => (Guid)GetValue(CurGuidProperty);
        set => SetValue(CurGuidProperty, value);
    }

    /// <summary>
    /// Any CurGuid change discards every stored value. The redraw runs only once the control is
    /// loaded, because the drawing bitmap is prepared in the Loaded handler.
    /// </summary>
    private static void CurGuidPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is WaveViewer self)
        {
            lock (((ICollection)self._allWaveData).SyncRoot)
            {
                self._allWaveData.Clear();
            }

            if (self.IsLoaded)
            {
                self.RedrawAll();
            }
        }
    }

    public static readonly DependencyProperty WaveDataQueueProperty = DependencyProperty.Register(
        "WaveDataQueue", typeof(ConcurrentQueue<float[]>), typeof(WaveViewer), new PropertyMetadata(default(ConcurrentQueue<float[]>),WaveDataQueuePropertyChanged));
    /// <summary>
    /// This is the copy the background loop reads. It changes only when a non-null queue is
    /// assigned, so assigning null leaves the previously cached queue in place.
    /// </summary>
    private ConcurrentQueue<float[]> _waveDataQueue = null!;

    public ConcurrentQueue<float[]>? WaveDataQueue
    {
        get => (ConcurrentQueue<float[]>)GetValue(WaveDataQueueProperty);
        set => SetValue(WaveDataQueueProperty, value);
    }

    private static void WaveDataQueuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is WaveViewer self)
        {
            if (e.NewValue is ConcurrentQueue<float[]> waveDataQueue)
            {
                self._waveDataQueue = waveDataQueue;
            }
        }
    }

    /// <summary>
    /// Together with ChannelCount and TimeLength, this sets how many stored values span the full
    /// width; see UpdateWidthPerPoint.
    /// </summary>
    public static readonly DependencyProperty RecordSampleRateProperty = DependencyProperty.Register(
        "RecordSampleRate", typeof(int), typeof(WaveViewer),
        new PropertyMetadata(0,RecordSampleRatePropertyChanged));

    public int RecordSampleRate
    {
        get => (int)GetValue(RecordSampleRateProperty);
        set => SetValue(RecordSampleRateProperty, value);
    }

    private static void RecordSampleRatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not WaveViewer self)
        {
            return;
        }

        if (self.IsLoaded)
        {
            self.UpdateWidthPerPoint();
            self.RedrawAll();
        }
    }

    public static readonly DependencyProperty ChannelCountProperty = DependencyProperty.Register(
        "ChannelCount", typeof(int), typeof(WaveViewer),
        new PropertyMetadata(1, ChannelCountPropertyChanged));

    public int ChannelCount
    {
        get => (int)GetValue(ChannelCountProperty);
        set => SetValue(ChannelCountProperty, value);
    }

    private static void ChannelCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not WaveViewer self)
        {
            return;
        }

        if (self.IsLoaded)
        {
            self.UpdateWidthPerPoint();
            self.RedrawAll();
        }
    }

    public static readonly DependencyProperty TimeLengthProperty = DependencyProperty.Register(
        "TimeLength", typeof(TimeSpan), typeof(WaveViewer),
        new PropertyMetadata(TimeLengthChanged));

    public TimeSpan TimeLength
    {
        get => (TimeSpan)GetValue(TimeLengthProperty);
        set => SetValue(TimeLengthProperty, value);
    }

    private static void TimeLengthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not WaveViewer self)
        {
            return;
        }

        if (self.IsLoaded)
        {
            self.UpdateWidthPerPoint();
            self.RedrawAll();
        }
    }

    
    /// <summary>
    /// The callback fires only when a brush is assigned, so the default brush never reaches it and
    /// WavePen keeps its field initializer until then.
    /// </summary>
    public static readonly DependencyProperty WaveBrushProperty = DependencyProperty.Register(
        "WaveBrush", typeof(SolidColorBrush), typeof(WaveViewer),
        new PropertyMetadata(new SolidColorBrush(System.Windows.Media.Color.FromRgb(75,243,167)), WaveColorPropertyChanged));

    public SolidColorBrush WaveBrush
    {
        get => (SolidColorBrush)GetValue(WaveBrushProperty);
        set => SetValue(WaveBrushProperty, value);
    }

    private static void WaveColorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not WaveViewer view || e.NewValue is not SolidColorBrush brush)
            return;
        var strokeColor = Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
        // The replacement pen uses the default width of 1, not the 0.01 of the initial pen.
        view.WavePen = new Pen(strokeColor);
    }

    /// <summary>
    /// The default is null, so _gridPen stays WhiteSmoke until a brush is set.
    /// </summary>
    public static readonly DependencyProperty GridBrushProperty = DependencyProperty.Register(
        "GridBrush", typeof(SolidColorBrush), typeof(WaveViewer), new PropertyMetadata(default(SolidColorBrush), GridBrushPropertyChanged));

    public SolidColorBrush GridBrush
    {
        get => (SolidColorBrush)GetValue(GridBrushProperty);
        set => SetValue(GridBrushProperty, value);
    }

    private static void GridBrushPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not WaveViewer view || e.NewValue is not SolidColorBrush brush)
            return;
        var strokeColor = Color.FromArgb(brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
        view._gridPen = new Pen(strokeColor);
    }

    protected double WidthPerPoint { get; set; }

    private void UpdateWidthPerPoint()
    {
        // Invoke runs the calculation synchronously on the UI thread, so WidthPerPoint is already
        // updated when the caller's following RedrawAll runs.
        Dispatcher?.Invoke(() =>
        {
            // Pixels per stored value: width divided by the number of values that fit in
            // TimeLength. For a width of 800, 44100 Hz, 10 s and 2 channels this gives 800 /
            // 882000. A zero rate or length yields infinity, which DrawWaveData rejects.
            WidthPerPoint = ActualWidth / (RecordSampleRate * TimeLength.TotalSeconds * ChannelCount);
        });
    }

    /// <summary>
    /// 用于时域显示的更新方法，用于同步 <see cref="_waveVerticalCenterY"/> 的值
    /// </summary>
    private void UpdateWaveVerticalCenterY()
    {
        // The bottom 15 pixels are reserved for the time axis, and the centre is half of what
        // remains. For example, a height of 215 gives a centre of 100, a wave area from 0 to 200,
        // and an axis strip from 200 to 215.
        _waveVerticalCenterY = ((int)ActualHeight-15) / 2f;
    }


    /// <summary>
    /// 存储已经绘制过的波形数据
    /// </summary>
    private readonly List<float[]> _allWaveData = new();

    /// <summary>
    /// 波形画笔
    /// </summary>
    protected Pen WavePen = new(Color.FromArgb(75,243,167), 0.01f);

    /// <summary>
    /// 水平/垂直中心线画笔
    /// </summary>
    private Pen _gridPen = Pens.WhiteSmoke;
    /// <summary>
    /// 文本绘制字体
    /// </summary>
    private readonly Font _textFont = new("Microsoft YaHei", 8f);
    /// <summary>
    /// 文本绘制画刷
    /// </summary>
    private readonly Brush _textBrush = Brushes.WhiteSmoke;

    /// <summary>
    /// 波形垂直中心 Y 值
    /// </summary>
    private float _waveVerticalCenterY;

    /// <summary>
    /// 最新绘制到的坐标点
    /// </summary>
    protected Point NewestPoint;

    static WaveViewer()
    {
        // Points the control at its default style, whose template must supply PART_Image.
        DefaultStyleKeyProperty.OverrideMetadata(typeof(WaveViewer), new FrameworkPropertyMetadata(typeof(WaveViewer)));
    }

    public WaveViewer()
    {
        Loaded+=WaveViewer_OnLoaded;
        SizeChanged+=WaveViewer_OnSizeChanged;
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        Image = GetTemplateChild("PART_Image") as Image;
        if (Image == null)
        {
            throw new ApplicationException("无效的 WaveViewer 样式,样式中未包必须的含元素 PART_Image");
        }
    }

    /// <summary>
    /// The vertical centre and horizontal scale are set before the bitmap is rebuilt and redrawn,
    /// because the redraw uses both. IsUnloaded is cleared before the loop starts so that the loop
    /// does not exit immediately.
    /// </summary>
    private void WaveViewer_OnLoaded(object sender, RoutedEventArgs e)
    {
        UpdateWaveVerticalCenterY();
        UpdateWidthPerPoint();

        ReloadDrawingBitmap();
        RedrawAll();

        IsUnloaded = false;
        StartBackgroundDrawing();
    }

    private void WaveViewer_OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Events before Loaded are ignored because the Loaded handler performs the same steps.
        if (!IsLoaded || (!e.HeightChanged && !e.WidthChanged))
            return;

        UpdateWaveVerticalCenterY();
        UpdateWidthPerPoint();

        ReloadDrawingBitmap();
        RedrawAll();
    }

    private void StartBackgroundDrawing()
    {
        // The loop sleeps 10 ms whenever recording is off or the queue is empty. Blocks queued
        // while recording is off stay in the queue until recording resumes.
        Task.Run(() =>
        {
            while (!IsUnloaded)
            {
                if (!_isRecording || _waveDataQueue == null || !_waveDataQueue.TryDequeue(out var waveData))
                {
                    Thread.Sleep(10);
                    continue;
                }

                //本方法是在后台线程
                //所以要控制线程安全
                lock (((ICollection)_allWaveData).SyncRoot)
                {
                    // startX is the number of values already stored, so the block continues where
                    // the previous one ended. Drawing and storing share one lock, so RedrawAll and
                    // the CurGuid handler see the block either fully handled or not at all.
                    DrawWaveData(waveData, _allWaveData.Sum(v => v.Length));
                    _allWaveData.Add(waveData);
                }
            }
        });
    }

    private void RedrawAll()
    {
        // ClearImage also moves NewestPoint back to the left end of the centre line, so the replot
        // starts at x = 0.
        ClearImage();

        float[] allData;
        lock (((ICollection)_allWaveData).SyncRoot)
        {
            // The blocks are flattened into one array so the list lock is held only for the copy,
            // not during drawing.
            allData = _allWaveData.SelectMany(v => v).ToArray();
        }

        
        DrawWaveData(allData, 0);
    }

    private void ClearImage()
    {
        lock (DrawingBitmapLock)
        {
            NewestPoint = new Point(0, (int)_waveVerticalCenterY);
            DrawSheet(DrawingBitmap.Graphics, DrawingBitmap.WriteableBitmap.PixelWidth, DrawingBitmap.WriteableBitmap.PixelHeight);
            DrawingBitmap.Refresh();
        }
    }

    /// <summary>
    /// Clears the whole bitmap, and when TimeLength is effectively zero stops there, leaving no
    /// grid or axis.
    /// </summary>
    protected virtual void DrawSheet(Graphics graphics, int width, int height)
    {
        graphics.Clear(Color.Transparent);

        var seconds = TimeLength.TotalSeconds;
        if(Math.Abs(seconds)< 0.0001)
        {
            return;
        }

        graphics.DrawLine(_gridPen, 0, _waveVerticalCenterY, width, _waveVerticalCenterY);
        // The line at twice the centre marks the bottom of the wave area, where a value of -1
        // lands. It is drawn with WavePen.
        graphics.DrawLine(WavePen, 0, 2 * _waveVerticalCenterY, width, 2 * _waveVerticalCenterY);
        // Fills the reserved axis strip below the wave area.
        graphics.FillRectangle(Brushes.Gray, 0, _waveVerticalCenterY*2,width,height- 2 * _waveVerticalCenterY);
        var perSecondWidth = width / (seconds);
        // One tick is drawn per whole second, and a trailing fractional second still gets one. For
        // 12 seconds, ticks fall at 0 through 11; those at 0, 5 and 10 are longer and labelled.
        for (int i = 0; i < seconds; i++)
        {
            var x = (float)(i * perSecondWidth);
            if (i % 5 == 0)
            {
                graphics.DrawLine(_gridPen, x, _waveVerticalCenterY*2, x, height - 8);
                // Labels after the first are shifted 10 pixels left to sit under their tick; the
                // label at 0 stays at the left edge.
                if (i != 0)
                    x -= 10;
                graphics.DrawString(TimeSpan.FromSeconds(i).ToString(@"m\:ss"), _textFont, _textBrush, x,height-15);
            }
            else
            {
                graphics.DrawLine(_gridPen, x, _waveVerticalCenterY*2, x, height - 12);
            }
        }
    }

    /// <summary>
    /// Maps value index i to x = (i + startX) * WidthPerPoint and value v to y = centre - v *
    /// centre. With a centre of 100, v = 1 gives 0, v = 0.5 gives 50, and v = -1 gives 200.
    /// </summary>
    protected virtual void DrawWaveData(IReadOnlyList<float> waveData, int startX)
    {
        // This test also covers a zero rate, length or channel count, since those make
        // WidthPerPoint infinite.
        if (waveData == null || !waveData.Any() || double.IsInfinity(WidthPerPoint) || WidthPerPoint <= 0)
            return;
        var points = new Point[waveData.Count];
        for (int i = 0; i < waveData.Count; i++)
        {
            points[i] = new Point((int)((i + startX) * WidthPerPoint),
                (int)(_waveVerticalCenterY - waveData[i] * _waveVerticalCenterY));
        }

        // Many values can share one pixel column; at 800 / 882000 pixels per value, about 1100 do.
        // Keeping only the lowest and highest Y per column preserves the visible envelope. GroupBy
        // keeps first-seen key order, so the columns stay left to right.
        var pointsFinal = points
            .GroupBy(p => p.X).ToList() //先按X分组
            .SelectMany(pg =>
            {
                var pointsG = pg.OrderBy(p => p.Y).ToList(); //然后按Y排序
                if (pointsG.Count >= 2)
                    return new List<Point> { pointsG.First(), pointsG.Last() }; //按Y排序后,首个点为Y最小点，末个点为Y最大点，其余点抛弃
                if (pointsG.Count == 1)
                    return new List<Point> { pointsG.First() };
                return pointsG;
            }).ToList();
        if (!pointsFinal.Any())
            return;

        lock (DrawingBitmapLock)
        {
            // Prepending the last drawn point joins this block to the previous one.
            pointsFinal.Insert(0,NewestPoint);
            for (int i = 0; i < pointsFinal.Count - 1; i++)
            {
                var p1 = pointsFinal[i];
                var p2 = pointsFinal[i + 1];
                //如果线段起点位于 0 或者 _waveVerticalCenterY * 2 处则绘制该线为红色
                var pen = Math.Abs(p1.Y - _waveVerticalCenterY * 2) < 0.1f || p1.Y == 0 ? Pens.Red : WavePen;
                DrawingBitmap.Graphics.DrawLine(pen, p1, p2);
            }
            DrawingBitmap.Refresh();

            // Remembered so the next call, or the next block from the loop, continues from here.
            NewestPoint = pointsFinal.Last();
        }
    }
}
