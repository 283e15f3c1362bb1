/*
 * Draws a reference track of MIDI notes as colored rounded rectangles with labels, over a dotted
 * grid. On each render, OnRender fills a WriteableBitmap with the background color and the grid
 * dots through GDI+, draws that bitmap, and then draws the notes on top with the WPF
 * DrawingContext. Time maps to x as ticks times ModWidth*2/BeatLength. Pitch maps to a row counted
 * up from the bottom, moved by _voiceShift. Setting SampleMidiNoteList to a different list resizes
 * the control from the last note's EndTime, and the property callback raises
 * SampleMidiNoteChanged. BeatCountPerStaff, VoiceType and the note list set _redraw, which makes
 * the next render rebuild the bitmap before that render clears the flag.
 */
using System;
using BaseExtensions;
using MimeNo.MusicalForm.Model;
using MimeNo.MusicalForm.Utils;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MimeNo.MusicalForm.Controls;    

/// <summary>
/// 音符绘制
/// </summary>
public class WavePitchForm : Canvas
{
    public int BeatCountPerStaff//一个音轨几拍
    {
        get { return this._beatCountPerStaff; }
        set
        {
            if (this._beatCountPerStaff != value)
            {
                // InvalidateVisual only queues a render, so storing the value afterwards still
                // reaches it. The grid reads _beatCountPerStaff on each render.
                this._redraw = true;
                this.InvalidateVisual();
            }
            this._beatCountPerStaff = value;
        }
    }
    private int _beatCountPerStaff = 2;
    /// <summary>
    /// Ticks per beat in the time-to-pixel mapping: BeatLength ticks span 2*ModWidth pixels, which
    /// is 80 at the default ModWidth of 40.
    /// </summary>
    public double BeatLength = 960;
    private int _voiceShift;//决定声部半音移位
    public System.Drawing.SolidBrush BackGround = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(255, 250, 250, 250));/// 整体背景颜色
    /// <summary>
    /// When set, OnRender creates a new bitmap sized to the current Width and Height; each render
    /// clears it at the end.
    /// </summary>
    private bool _redraw = true;
    private SolidColorBrush _rectbrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(20, 200, 90, 43));
    /// <summary>
    /// White one-pixel outline drawn around each note rectangle.
    /// </summary>
    private System.Windows.Media.Pen _pen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.White, 1);
    private System.Drawing.Pen _penpitch = new System.Drawing.Pen(System.Drawing.Color.Orange, 1);
    public static readonly DependencyProperty ModHeightProperty = DependencyProperty.Register("ModHeight", typeof(double), typeof(WavePitchForm), new PropertyMetadata(20.0));//左边参考          画布，y轴方向
    public static readonly DependencyProperty ModWidthProperty = DependencyProperty.Register("ModWidth", typeof(double), typeof(WavePitchForm), new PropertyMetadata(40.0));//列距 画布，一小节x轴方向
    public static readonly DependencyProperty VoiceTypeProperty = DependencyProperty.Register("VoiceType", typeof(int), typeof(WavePitchForm), new PropertyMetadata(1));//声部types
    /// <summary>
    /// The change callback raises SampleMidiNoteChanged whenever the stored value changes, whether
    /// it was set through the CLR setter, SetValue or a binding.
    /// </summary>
    public static readonly DependencyProperty SampleMidiNoteListProperty =
            DependencyProperty.Register("SampleMidiNoteList", typeof(List<MidiNote>), typeof(WavePitchForm), new PropertyMetadata(null,
                (d, e) => ((WavePitchForm)d).SampleMidiNoteChanged?.Invoke(d, EventArgs.Empty)));//参考音轨的音符
    /// <summary>
    /// 参考音轨的音符改变
    /// </summary>
    public event EventHandler SampleMidiNoteChanged;
    private const double DefaultWidth = 1200;//窗口大小
    private const double DefaultModWidth = 40;//默认一小节x轴方向40个像素
    private const double DefaultModHeight = 20;//默认y轴方向20个像素

    public WavePitchForm()
    {
        // Height is fixed here from the current ModHeight. A later ModHeight change does not
        // resize the control until SampleMidiNoteList is set to a different list.
        this.Height = ControlsConstant.NoteCount * this.ModHeight;
        this.Width = DefaultWidth;
    }

    #region [Properties]
    public double ModHeight//y轴方向行高
    {
        get { return (double)GetValue(ModHeightProperty); }
        set { SetValue(ModHeightProperty, value); }
    }
    public double ModWidth //x轴方向列宽
    {
        get { return (double)GetValue(ModWidthProperty); }
        set { SetValue(ModWidthProperty, value); }
    }
    public int VoiceType
    {
        get { return (int)GetValue(VoiceTypeProperty); }
        set
        {
            SetValue(VoiceTypeProperty, value);
            // Shifts by whole octaves: each VoiceType step moves every note 12 rows up. Only this
            // CLR setter updates the shift; SetValue or a binding leaves _voiceShift as it was,
            // 0 at start.
            this._voiceShift = value * 12;//决定声部半音移位
            this._redraw = true;
            this.InvalidateVisual();
        }
    }
    public List<MidiNote> SampleMidiNoteList//参考音轨的音符
    {
        get { return (List<MidiNote>)GetValue(SampleMidiNoteListProperty); }
        set
        {
            // Compares references: assigning the same list again skips resizing, but SetValue
            // below still runs.
            if (this.SampleMidiNoteList != value)
            {
                if (value != null && value.Count > 0)
                {
                    // Only the last element's EndTime decides the right edge.
                    var midi = value.Last();
                    if (midi != null)
                    {
                        _redraw = true;
                        // With BeatLength 960, t = EndTime*80/960 = EndTime/12, so an EndTime of
                        // 9600 gives t = 800.
                        var t = midi.EndTime * DefaultModWidth * 2 / BeatLength;//x轴右边界范围
                        if (t < DefaultWidth)//折一行
                        {
                            // Stretches the notes to fill the fixed width: t = 800 gives ModWidth
                            // = 1200/800*40 = 60, with Width kept at 1200.
                            this.ModWidth = (float)(DefaultWidth / t) * DefaultModWidth;//按窗口宽度算出列宽
                            this.Width = DefaultWidth;
                        }
                        else // 折多行
                        {
                            // Longer pieces keep 40-pixel columns and widen the control instead:
                            // an EndTime of 19200 gives t = 1600 and Width 1600.
                            this.Width = t;
                            this.ModWidth = DefaultModWidth;//40
                        }
                    }
                }
                // A null or empty list keeps the current Width and ModWidth, but still resets
                // Height and queues a render.
                this.Height = ControlsConstant.NoteCount * ModHeight;//y轴方向固定
                this.InvalidateVisual();
            }
            this.SetValue(SampleMidiNoteListProperty, value);
        }
    }
    #endregion

    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        base.OnRenderSizeChanged(sizeInfo);
    }

    WriteableBitmap _bitmap;

    /// <summary>
    /// 绘制
    /// </summary>
    protected override void OnRender(DrawingContext dc)
    {
        base.OnRender(dc);
        if (this._bitmap == null || this._redraw)
        {
            // Recreated on redraw so the buffer matches the current Width and Height. Pbgra32 has
            // the same byte order as GDI+ Format32bppPArgb, which the wrapper below relies on; with
            // a transparent Background the track canvas beneath shows through.
            this._bitmap = new WriteableBitmap((int)this.Width, (int)this.Height, 96, 96, System.Windows.Media.PixelFormats.Pbgra32, null);//32bits argb颜色格式，w*h个窗口像素点
        }

        // Lock must come before BackBuffer is used. The GDI+ Bitmap wraps that memory with the WPF
        // stride, so the background and grid are drawn straight into the WPF pixels.
        this._bitmap.Lock();//选用WriteableBitmap主要是想在wpf平台下使用GDI绘图
        using (System.Drawing.Bitmap img = new System.Drawing.Bitmap((int)this.Width, (int)this.Height,
            this._bitmap.BackBufferStride,
            System.Drawing.Imaging.PixelFormat.Format32bppPArgb, this._bitmap.BackBuffer))//img核心
        {
            using (System.Drawing.Graphics gs = System.Drawing.Graphics.FromImage(img))//gs核心
            {
                gs.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                gs.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;
                // When Background is not a SolidColorBrush, null included, BackGround keeps its
                // last color, which is near-white at first.
                if (this.Background is System.Windows.Media.SolidColorBrush)//背景色
                {
                    SolidColorBrush brush = (this.Background as System.Windows.Media.SolidColorBrush);
                    System.Windows.Media.Color cr = brush.Color;
                    this.BackGround = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(cr.A, cr.R, cr.G, cr.B));
                }
                gs.FillRectangle(this.BackGround, new System.Drawing.RectangleF(0, 0, img.Width, img.Height));                
            
                OnDrawLine(gs);//绘制背景网格
                
                gs.Flush();
            }
        }
        this._bitmap.AddDirtyRect(new Int32Rect(0, 0, (int)this.Width, (int)this.Height));
        this._bitmap.Unlock();

        // The bitmap holds only the background and the grid; the notes are drawn after it through
        // the DrawingContext, so they sit on top.
        dc.DrawImage(this._bitmap, new Rect(0, 0, this.Width, this.Height));

        this.DrawNormalPitchBord(this.SampleMidiNoteList, dc);//音符渲染
        if (_redraw)
        {
            _redraw = false;
        }
    }
    /// <summary>
    /// PitchBord
    /// </summary>
    private void DrawNormalPitchBord(List<MidiNote> pitchList, DrawingContext dc)//控件渲染程序
    {
        // With no notes, only the background and the grid appear.
        if (pitchList == null || pitchList.Count == 0)
        {
            return;
        }
        foreach (var note in pitchList)
        {
            // Notes with NoteNumber 0 or below are skipped completely.
            if (note.NoteNumber > 0)
            {
                // The pitch class picks one of the note brushes; for example, NoteNumber 62 gives
                // key 2.
                int key = note.NoteNumber % 12;//音符只有12个
                var x = note.AbsoluteTime * ModWidth * 2 / BeatLength;
                // With no shift, a NoteNumber equal to NoteStart lands on the bottom row,
                // NoteCount-1, and each semitone up is one row higher; NoteStart+2 lands on row
                // NoteCount-3.
                var y = (ControlsConstant.NoteCount - 1 - note.NoteNumber - _voiceShift + ControlsConstant.NoteStart)
                                * ModHeight;
                // Example: NoteLength 480 with ModWidth 40 and BeatLength 960 gives w = 40, half
                // of one beat's 80 pixels.
                var w = note.NoteLength * ModWidth * 2 / BeatLength;
                var rect = new Rect(x, y, w, ModHeight);
                dc.DrawRoundedRectangle(ControlsConstant.NoteBrush[key], _pen, rect, 3, 3);
                if (note.IsX)
                {
                    // Centers a 16×16 image in the rectangle; a note narrower than 16 pixels
                    // places it partly left of x.
                    var t = x + (w - 16) / 2;
                    dc.DrawImage(((ImageBrush)(ControlsConstant.ResourceList["TriangleKey"])).ImageSource, new Rect(t, y + 2, 16, 16));
                }
                else
                {
                    // Centers the text assuming about 8 pixels per character: with w = 60, a
                    // two-letter name starts at x+22, 2 pixels below the row top.
                    var t = x + (w - note.SyllableName.Length * 8) / 2;
                    dc.DrawText(new FormattedText(note.SyllableName, CultureInfo.CurrentCulture, FlowDirection.LeftToRight, new Typeface(new System.Windows.Media.FontFamily("Arial"), FontStyles.Normal, FontWeights.Bold, FontStretches.Normal), 15, System.Windows.Media.Brushes.Black, 96), new System.Windows.Point(t, y + 2));
                }
            }
        }
    }

    /// <summary>
    /// 绘制wave，背景线
    /// </summary>
    /// <param name="dc"></param>
    protected void OnDrawLine(Graphics dc)
    {
        System.Drawing.Color Gridcolor = System.Drawing.Color.FromArgb(255, 192, 192, 192);
        System.Drawing.Pen penb = new System.Drawing.Pen(Gridcolor);
        System.Drawing.Brush brush = new SolidBrush(Gridcolor);

        // Each column spans _beatCountPerStaff beats. The defaults, 2 beats and ModWidth 40, give
        // 160 pixels, so a width of 1200 yields 7 columns at x=160 through 1120, and no dots at
        // x=0.
        var columnCount = (int)(Width / (_beatCountPerStaff * ModWidth * 2));//列数
        for (int i = 0; i < columnCount; i++)
        {
            var p2 = new System.Windows.Point((i + 1) * ModWidth * this._beatCountPerStaff * 2, 5);

            for (int j = 0; j < ControlsConstant.NoteCount + 1; j++)//固定X，逐行变化Y
            {
                var y = (float)(j * ModHeight);
                // A 4×4 dot centered where the column meets each row line; the row loop runs
                // NoteCount+1 times, so both y=0 and the last row boundary get dots.
                var rect = new RectangleF((float)p2.X - 2.0f, y - 2.0f, 4.0f, 4.0f);
                dc.DrawEllipse(penb, rect);
                dc.FillEllipse(brush, rect);
            }
        }
    }
}
