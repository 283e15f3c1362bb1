/*
 * Base for controls that draw into a WriteableBitmap shown by an Image. ReloadDrawingBitmap
 * replaces the bitmap, sized to the control, while holding DrawingBitmapLock. IsUnloaded tells
 * subclasses when the control was unloaded or the dispatcher began shutting down. Subclasses must
 * assign Image before reloading, because its Source is set during the reload.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using WpfFrame;

namespace Music.Audio2.Controls
{
    /// <summary>
    /// 绘制控件的基类
    /// </summary>
    public class DrawingControlBase : UserControl
    {
        protected WpfFrame.DrawingBitmap DrawingBitmap;
        protected Image Image;

        /// <summary>
        /// 绘制的图片宽度
        /// </summary>
        public int BitmapWidth { get; private set; }
        /// <summary>
        /// 绘制的图片高度
        /// </summary>
        public int BitmapHeight { get; private set; }

        /// <summary>
        /// 是否已经在UI线程卸载
        /// </summary>
        protected bool IsUnloaded = false;

        /// <summary>
        /// Held while the bitmap is swapped. Subclasses can take the same lock around their drawing
        /// so that they never draw on a bitmap that has been disposed.
        /// </summary>
        protected readonly object DrawingBitmapLock = new object();

        public DrawingControlBase()
        {
            // Lets subclasses stop drawing once the control is unloaded or the UI dispatcher
            // begins shutting down.
            Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
            // Removing the handler before adding it keeps a single subscription when the control
            // is loaded again after being unloaded, or is loaded more than once.
            Loaded += (s, e) =>
            {
                Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted;
                Dispatcher.ShutdownStarted += Dispatcher_ShutdownStarted;
            };
            Unloaded += (s, e) =>
            {
                Dispatcher.ShutdownStarted -= Dispatcher_ShutdownStarted;
                IsUnloaded = true;
            };
        }

        private void Dispatcher_ShutdownStarted(object sender, EventArgs e)
        {
            IsUnloaded = true;
        }

        protected void ReloadDrawingBitmap()
        {
            lock (DrawingBitmapLock)
            {
                DrawingBitmap?.Dispose();
                DrawingBitmap = CreateDrawingBitmap();
                Image.Source = DrawingBitmap.WriteableBitmap;
            }
        }

        private DrawingBitmap CreateDrawingBitmap()
        {
            // Sizes are truncated to whole pixels, and a result of zero becomes 1 because a
            // WriteableBitmap needs positive dimensions. For example, an ActualWidth of 0.6 gives
            // 1 and an ActualWidth of 200.7 gives 200.
            BitmapWidth = (int)ActualWidth == 0 ? 1 : (int)ActualWidth;
            BitmapHeight = (int)ActualHeight == 0 ? 1 : (int)ActualHeight;

            return new DrawingBitmap(
                new WriteableBitmap(BitmapWidth, BitmapHeight, 96d, 96d, PixelFormats.Bgra32, null))
            {
                Graphics =
                {
                    SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed,
                    CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighSpeed
                }
            };
        }
    }
}
