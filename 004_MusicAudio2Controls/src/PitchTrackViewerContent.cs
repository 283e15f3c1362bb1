/*
 * Draws a pitch track as a line on a bitmap of Width by Height. Pitches are kept in PitchList.
 * AddTrackPoint draws one segment from the previous point to the new one and then stores the
 * pitch, while RedrawAllPitch clears the bitmap and draws all stored pitches as one polyline.
 * Changing Width or Height replaces the bitmap and redraws it. PitchesLength divides the width
 * into that many horizontal steps, so it must be nonzero before any pitch is added or redrawn.
 * Each line drawing locks the bitmap's LockObject and then refreshes the bitmap.
 */
namespace Music.Audio2.Controls
{
    using System;
    using WpfFrame;
    using System.Collections.Generic;
    using System.Linq;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    public class PitchTrackViewerContent : NotificationObject, IDisposable
    {
        #region 要展示的内容

        private WpfFrame.DrawingBitmap drawingBitmap;

        /// <summary>
        /// 位图图片
        /// </summary>
        public WpfFrame.DrawingBitmap DrawingBitmap
        {
            get => drawingBitmap;
            set
            {
                if (Equals(drawingBitmap, value)) return;
                drawingBitmap = value;
                OnPropertyChanged(nameof(DrawingBitmap));
            }
        }

        private int _width;

        /// <summary>
        /// 图片宽度
        /// </summary>
        public int Width
        {
            get => _width;
            set
            {
                if (!_width.Equals(value))
                {
                    _width = value;
                    OnPropertyChanged(nameof(Width));
                    ReloadDrawingBitmap();
                }
            }
        }

        private int _height;

        /// <summary>
        /// 图片高度
        /// </summary>
        public int Height
        {
            get => _height;
            set
            {
                if (!_height.Equals(value))
                {
                    _height = value;
                    OnPropertyChanged(nameof(Height));
                    ReloadDrawingBitmap();
                }
            }
        }

        /// <summary>
        /// Pixels per pitch unit: y is Height minus pitch times PitchHeight. With a Height of 200
        /// and the default of 20, a pitch of 3 lands at y 140. Changing this value does not redraw
        /// by itself.
        /// </summary>
        private int pitchHeight = 20;

        /// <summary>
        /// 每个音频所占据的高度
        /// </summary>
        public int PitchHeight
        {
            get => pitchHeight;
            set
            {
                if (pitchHeight == value) return;
                pitchHeight = value;
                OnPropertyChanged(nameof(PitchHeight));
            }
        }

        /// <summary>
        /// 音轨线的画笔
        /// </summary>
        private Pen TrackLinePen
        {
            get => trackLinePen;
            set
            {
                if (Equals(trackLinePen, value)) return;
                trackLinePen = value;
                OnPropertyChanged(nameof(TrackLinePen));
            }
        }


        #endregion

        #region 数据

        /// <summary>
        /// 操作音频的数量
        /// </summary>
        private int pitchesLength;

        /// <summary>
        /// 操作音频的数量
        /// </summary>
        public int PitchesLength
        {
            get => pitchesLength;
            set
            {
                if (pitchesLength == value) return;
                pitchesLength = value;
                OnPropertyChanged(nameof(PitchesLength));
            }
        }

        /// <summary>
        /// 音高序列
        /// </summary>
        private List<double> PitchList { get; } = new List<double>();

        #endregion

        #region 图像逻辑

        /// <summary>
        /// The old bitmap is disposed before a new one replaces it, and the stored pitches are then
        /// redrawn at the new size.
        /// </summary>
        private void ReloadDrawingBitmap()
        {
            DrawingBitmap?.Dispose();
            // A zero size leaves no bitmap, and drawing is skipped until one exists.
            DrawingBitmap = null;
            if (Width > 0 && Height > 0)
            {
                DrawingBitmap = new WpfFrame.DrawingBitmap(Width, Height)
                {
                    Graphics =
                    {
                        SmoothingMode = SmoothingMode.HighSpeed,
                        CompositingQuality = CompositingQuality.HighSpeed
                    }
                };
                RedrawAllPitch();
            }
        }

        /// <summary>
        /// 增加音高
        /// </summary>
        /// <param name="pitch"></param>
        public void AddTrackPoint(double pitch)
        {
            // The previous point is rebuilt from the last stored pitch. When no pitch is stored
            // yet, the segment starts at the bottom-left corner (0, Height).
            Point previousPoint;
            if (PitchList.Any())
            {
                var previousPitch = PitchList.Last();
                // Integer math is used, and the product is formed before dividing. With a Width of
                // 100 and a PitchesLength of 30, step 7 gives 7 * 100 / 30 = 23.
                var x = ((PitchList.Count) * Width / PitchesLength);
                var y = (int)(Height - previousPitch * PitchHeight);
                previousPoint = new Point(x, y);
            }
            else
            {
                previousPoint = new Point(0, Height);
            }

            // The segment is drawn before the pitch is stored, because DrawNewPitch places the new
            // point from the current count.
            DrawNewPitch(pitch, previousPoint);
            PitchList.Add(pitch);
        }

        /// <summary>
        /// 重新绘制整个音轨
        /// </summary>
        public void RedrawAllPitch()
        {
            // Nothing is drawn when there is no bitmap or when no pitches are stored.
            if (DrawingBitmap == null || !PitchList.Any()) return;

            ClearImage();
            var points = new List<Point>(PitchList.Count);
            for (var i = 0; i < PitchList.Count; i++)
            {
                var pitch = PitchList[i];
                // Point i lies at x = i * Width / PitchesLength. For example, index 10 with a
                // Width of 400 and a PitchesLength of 100 gives x 40.
                var x = (i * Width / PitchesLength);
                var y = (int)(Height - pitch * PitchHeight);
                points.Add(new Point(x, y));
            }

            lock (DrawingBitmap.LockObject)
            {
                // DrawLines needs at least two points, so a single kept pitch draws no line.
                if (points.Count > 1)
                    DrawingBitmap.Graphics.DrawLines(TrackLinePen, points.ToArray());
                DrawingBitmap.Refresh();
            }
        }

        /// <summary>
        /// 绘制新增加的音高
        /// </summary>
        private void DrawNewPitch(double pitch, Point previousPoint)
        {
            // The new point sits at step Count + 1. For the first pitch, with a Width of 400 and a
            // PitchesLength of 100, that is x 4, linked from (0, Height).
            var x = (PitchList.Count + 1) * Width / PitchesLength;
            var y = (int)(Height - pitch * PitchHeight);
            var newPoint = new Point(x, y);
            LinkPitchPoints(previousPoint, newPoint);
        }

        /// <summary>
        /// 按音高线连接两个点
        /// </summary>
        /// <param name="previousPoint"></param>
        /// <param name="newPoint"></param>
        private void LinkPitchPoints(Point previousPoint, Point newPoint)
        {
            // Skipped while no bitmap exists, so pitches added at zero size are only stored and
            // appear on the next redraw.
            if (DrawingBitmap == null) return;
            lock (DrawingBitmap.LockObject)
            {
                DrawingBitmap.Graphics.DrawLine(TrackLinePen, previousPoint, newPoint);
                DrawingBitmap.Refresh();
            }
        }

        /// <summary>
        /// 清除整个画布
        /// </summary>
        public void Clear()
        {
            // Removes both the stored pitches and the drawn line, so a later redraw shows nothing
            // until new pitches are added.
            PitchList.Clear();
            ClearImage();
        }

        private void ClearImage()
        {
            if (DrawingBitmap == null) return;
            lock (DrawingBitmap.LockObject)
            {
                DrawingBitmap.Graphics.Clear(Color.Transparent);
            }
        }

        /// <summary>
        /// Releases the bitmap and the pen, both of which are disposable.
        /// </summary>
        public void Dispose()
        {
            DrawingBitmap?.Dispose();
            TrackLinePen?.Dispose();
        }

        /// <summary>
        /// The alpha is 255 * 60 / 100 = 153 in integer math, about 60 percent opacity, and the pen
        /// width is 3 * 2 = 6 pixels.
        /// </summary>
        private Pen trackLinePen = new Pen(Color.FromArgb(255 * 60 / 100, 255 , 215, 0), 3 * 2);

        #endregion
    }
}
