/*
 * Paints a dotted pitch grid and a live pitch trace into a WriteableBitmap through GDI+, with a
 * WPF edge line and a round marker laid over it as child elements. Setting IsTracking to true
 * calls Redrawing(true), which queues a render. OnRender rebuilds the bitmap when its size no
 * longer matches Width and Height, and repaints the grid while _redraw is set. Each AddTrackPoint
 * call stores x and pitch in _position, moves the edge line and calls DrawingBack(true), which
 * hands the point to Track to draw a segment from _prevPoint. The _redraw flag is shared by
 * OnRenderSizeChanged, OnRender, Redrawing and DrawingBack, and _prevPoint carries over between
 * calls so consecutive points join up.
 */
using MimeNo.MusicalForm.Utils;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace MimeNo.MusicalForm.Controls;

/// <summary>
/// 音轨画布
/// </summary>
public class TrackCanvas : Canvas
{
    public Tuple<int, int> VoiceRange { get; set; }

    /// <summary>
    /// 是否正在跟踪绘制音轨
    /// </summary>
    public bool IsTracking
    {
        get
        {
            return _isTracking;
        }
        set
        {
            _isTracking = value;
            // Turning tracking on queues a full grid repaint, and a grid repaint starts with
            // Clear, so the previous trace is wiped.
            if (_isTracking)
            {
                Redrawing(true);
            }
            else
            {
                // Turning tracking off moves the edge line and the marker to -10, just past the
                // left edge, on the dispatcher thread; the trace already painted into the bitmap
                // stays.
                Action action = () =>
                {
                    this.Line.X1 = -10;
                    this.Line.X2 = -10;
                    _ellip.SetValue(Canvas.LeftProperty, -10.0);
                    _ellip.SetValue(Canvas.TopProperty, -10.0);
                };
                Dispatcher.BeginInvoke(action);
            }
        }
    }
    private bool _isTracking;
    private WriteableBitmap _writeableBitmap;

    /// <summary>
    /// Starts true so the first render paints the grid. DrawingBack clears it once the grid is
    /// painted; size changes, bitmap recreation and Redrawing(true) set it again.
    /// </summary>
    private bool _redraw = true;
    /// <summary>
    /// Replaced only when PanelBrush is a SolidColorBrush; otherwise the previous value,
    /// transparent at first, is painted over the white clear.
    /// </summary>
    public System.Drawing.SolidBrush BackGround = new System.Drawing.SolidBrush(System.Drawing.Color.Transparent);/// 整体背景颜色

    /// <summary>
    /// Marker for the latest tracked point. It is 12 pixels wide, so Track subtracts 6 from Left to
    /// center it on x.
    /// </summary>
    private Ellipse _ellip = new Ellipse()
    {
        Fill = System.Windows.Media.Brushes.White,
        Stroke = System.Windows.Media.Brushes.Red,
        Width = 12,
        Height = 12,
        StrokeThickness = 1.5,
    };
    public Line Line = new Line()//音轨裁剪边缘线
    {
        Y1 = 0,
        Y2 = ControlsConstant.CanvasHeight,
        Fill = System.Windows.Media.Brushes.Gold,
        Stroke = System.Windows.Media.Brushes.Gold,
        StrokeThickness = 2,
    };

    /// <summary>
    /// 音轨跟踪线
    /// </summary>
    private PointF _prevPoint = new PointF(0, 0);
    /// <summary>
    /// Holds x, then pitch, from the latest AddTrackPoint so that DrawingBack can pass them to
    /// Track.
    /// </summary>
    private double[] _position = new double[2];

    /// <summary>
    /// 画笔
    /// </summary>
    private System.Drawing.Pen _pen = new System.Drawing.Pen(System.Drawing.Color.Gray);
    /// <summary>
    /// Fills the grid dots that _pen outlines.
    /// </summary>
    private System.Drawing.Brush _brush = new SolidBrush(System.Drawing.Color.Gray);
    /// <summary>
    /// 跟踪画笔
    /// </summary>
    private System.Drawing.Pen _penx = new System.Drawing.Pen(System.Drawing.Color.Gold, 6);

    /// <summary>
    /// The line and the marker are children, so WPF draws them above the bitmap that OnRender
    /// paints; both start at -10, off the left edge, until a point arrives.
    /// </summary>
    public TrackCanvas()
    {
        this.Children.Add(this.Line);
        this.Children.Add(this._ellip);
        this.Line.Visibility = Visibility.Visible;
        this.Line.X1 = -10;
        this.Line.X2 = -10;
        this._ellip.SetValue(Canvas.LeftProperty, -10.0);
        this._ellip.SetValue(Canvas.TopProperty, -10.0);
    }

    /// <summary>
    /// Only flags a grid repaint; OnRender decides whether to rebuild the bitmap by comparing it
    /// with Width and Height, not with the render size.
    /// </summary>
    protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
    {
        this._redraw = true;
        base.OnRenderSizeChanged(sizeInfo);
    }

    /// <summary>
    /// Shows the grid and the tracked pitch line; the bitmap is made again whenever Width or
    /// Height has changed, and the grid is repainted when a redraw is flagged.
    /// </summary>
    protected override void OnRender(DrawingContext dc)
    {
        base.OnRender(dc);
        // Width and Height must be set explicitly. When either is NaN (auto) or below one pixel,
        // nothing is painted and no bitmap is created, so AddTrackPoint does nothing either.
        if (double.IsNaN(this.Width) || double.IsNaN(this.Height) || this.Width < 1 || this.Height < 1)
        {
            return;
        }
        if (this._writeableBitmap == null || this._writeableBitmap.PixelWidth != (int)this.Width || this._writeableBitmap.PixelHeight != (int)this.Height)
        {
            // Bgr24 has the same byte order as GDI+ Format24bppRgb, which DrawingBack relies on.
            this._writeableBitmap = new WriteableBitmap((int)this.Width, (int)this.Height, 96, 96, PixelFormats.Bgr24, null);
            this._redraw = true;
        }
        if (this._redraw)
        {
            this.DrawingBack(false);
        }
        dc.DrawImage(this._writeableBitmap, new Rect(0, 0, this.Width, this.Height));
    }

    #region [Interface]
    /// <summary>
    /// 跟踪绘制一个音高点: x in pixels, pitch as a MIDI note value. The edge line moves to x.
    /// </summary>
    public void AddTrackPoint(double x, double pitch)
    {
        // Points are dropped while tracking is off, and before the first render has created the
        // bitmap.
        if (!this._isTracking || this._writeableBitmap == null)
        {
            return;
        }
        this._position[0] = x;
        this._position[1] = pitch;
        this.Line.X1 = x;
        this.Line.X2 = x;
        // Without a pending grid repaint, DrawingBack(true) adds the new segment to the existing
        // pixels, so the trace builds up until the next grid repaint clears it.
        this.DrawingBack(true);
    }

    public void Redrawing(bool isRedraw)
    {
        // true makes the next render repaint the grid and erase the trace; false only shows the
        // current bitmap again.
        this._redraw = isRedraw;
        Action action = () =>
        {
            this.InvalidateVisual();
        };
        // BeginInvoke queues InvalidateVisual on the control's dispatcher and returns before the
        // render happens.
        this.Dispatcher.BeginInvoke(action);
    }
    #endregion

    /// <summary>
    /// 画布背景渐变色
    /// </summary>
    public System.Windows.Media.Brush PanelBrush
    {
        get { return (System.Windows.Media.Brush)GetValue(PanelBrushProperty); }
        set { SetValue(PanelBrushProperty, value); }
    }
    public static readonly DependencyProperty PanelBrushProperty =
        DependencyProperty.Register("PanelBrush", typeof(System.Windows.Media.Brush), typeof(TrackCanvas), new PropertyMetadata(System.Windows.Media.Brushes.White));

    private void DrawingBack(bool drawTrack)//背景网格
    {
        // Lock must come before BackBuffer is used. The GDI+ Bitmap below wraps that same memory
        // with the WPF stride, so every GDI+ call writes straight into the WPF pixels.
        this._writeableBitmap.Lock();//_writeableBitmap(核心)            
        using (Bitmap image = new Bitmap((int)this.Width, //Bitmap核心，创建一个和窗体大小一样的位图
            (int)this.Height,
            this._writeableBitmap.BackBufferStride,
            System.Drawing.Imaging.PixelFormat.Format24bppRgb, this._writeableBitmap.BackBuffer))//创录制一个24位RGB颜色位图
        {
            using (Graphics dc = System.Drawing.Graphics.FromImage(image))//dc(核心)
            {
                dc.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                dc.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed;//"CompositingQuality.HighSpeed"合成模式的快速渲染后置合成
                if (_redraw)
                {
                    //背景色
                    if (this.PanelBrush is SolidColorBrush)
                    {
                        SolidColorBrush brush = (this.PanelBrush as SolidColorBrush);
                        System.Windows.Media.Color cr = brush.Color;
                        BackGround = new SolidBrush(System.Drawing.Color.FromArgb(cr.A, cr.R, cr.G, cr.B));
                    }
                    //默认背景
                    dc.Clear(System.Drawing.Color.FromArgb(255, 255, 255, 255));
                    dc.FillRectangle(BackGround, new RectangleF(0, 0, (float)this.Width, (float)this.Height));
                    //Track Grid 几列
                    var count = (int)(this.Width / (ControlsConstant.BeatCountPerBar * ControlsConstant.ModWidth * 2));//节拍总数
                    var n = ControlsConstant.NoteCount + 1;//几行
                    var dx = ControlsConstant.ModWidth * ControlsConstant.BeatCountPerBar * 2;//列间距
                    for (int i = 0; i < count; i++)
                    {
                        double xs = (i + 1) * dx;
                        // Runs NoteCount+1 times, from y=0 to y=NoteCount*ModHeight, so a dot sits
                        // on every row boundary.
                        for (int j = 0; j < n; j++)
                        {
                            var y = (float)(j * ControlsConstant.ModHeight);//行y坐标
                            var rect = new RectangleF((float)xs - 1.5f, y - 1.5f, 3, 3);//每个小黑点
                            dc.DrawEllipse(this._pen, rect);
                            dc.FillEllipse(this._brush, rect);
                        }
                    }
                    this._redraw = false;
                }
                if (drawTrack)
                {
                    this.Track(this._position[0], this._position[1], dc);
                }
                dc.Flush();
            }
        }
        // Marks the whole surface dirty; Unlock then releases the buffer so WPF picks up the
        // changes on its next render.
        this._writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, (int)this.Width, (int)this.Height));//向此 System.Windows.Media.Imaging.WriteableBitmap 对象添加脏条纹，用于渲染。
        this._writeableBitmap.Unlock();
    }


    /// <summary>
    /// 跟踪pitch
    /// </summary>
    private void Track(double x, double pitch, Graphics gs)//x点x,y点pitch
    {
        // A zero or negative x or pitch draws nothing and leaves _prevPoint unchanged, so the next
        // valid point joins the last valid one.
        if (x > 0 && pitch > 0)
        {
            // A higher pitch gives a smaller y. A pitch equal to NoteEnd lands at y = ModHeight,
            // and each semitone lower moves one ModHeight further down.
            var y = (ControlsConstant.NoteEnd - pitch + 1) * ControlsConstant.ModHeight;
            var dx = Math.Abs(x - _prevPoint.X);
            var dy = Math.Abs(y - _prevPoint.Y);
            // Invoke runs the marker move on the marker's dispatcher thread and waits for it
            // before the line is drawn.
            _ellip.Dispatcher.Invoke(() =>
            {
                _ellip.SetValue(Canvas.TopProperty, y - 3);
                _ellip.SetValue(Canvas.LeftProperty, x - 6);
            });
            // A segment is drawn only when the step is under 20 pixels across and under six rows
            // high; a bigger jump leaves a gap, and the next stretch starts from this point.
            if (dx < 20 && dy < 6 * ControlsConstant.ModHeight)
            {
                gs.DrawLine(this._penx, this._prevPoint.X, this._prevPoint.Y, (float)x, (float)y);
            }
            _prevPoint.X = (float)x;
            _prevPoint.Y = (float)y;
        }
    }
}
