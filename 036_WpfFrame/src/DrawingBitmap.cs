using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WpfFrame
{
    /// <summary>
    /// 用 GDI+ 直接绘制到 WriteableBitmap 的后台缓冲区;绘制后调用 Refresh 刷新到界面
    /// </summary>
    public class DrawingBitmap : IDisposable
    {
        private System.Drawing.Bitmap _bitmap;
        private bool _disposed;

        public DrawingBitmap(int width, int height)
            : this(new WriteableBitmap(width, height, 96d, 96d, PixelFormats.Bgra32, null))
        {
        }

        public DrawingBitmap(WriteableBitmap writeableBitmap)
        {
            WriteableBitmap = writeableBitmap;
            // Premultiplied WPF pixels map to the premultiplied GDI+ format; every other format is
            // treated as plain 32-bit ARGB.
            var format = writeableBitmap.Format == PixelFormats.Pbgra32
                ? System.Drawing.Imaging.PixelFormat.Format32bppPArgb
                : System.Drawing.Imaging.PixelFormat.Format32bppArgb;
            // The GDI+ bitmap wraps the back buffer in place, so drawing writes straight into the
            // WriteableBitmap's memory. It does not own that memory.
            _bitmap = new System.Drawing.Bitmap(writeableBitmap.PixelWidth, writeableBitmap.PixelHeight,
                writeableBitmap.BackBufferStride, format, writeableBitmap.BackBuffer);
            Graphics = System.Drawing.Graphics.FromImage(_bitmap);
        }

        /// <summary>
        /// 绘制前后以此加锁
        /// </summary>
        public object LockObject { get; } = new object();

        public WriteableBitmap WriteableBitmap { get; }

        public System.Drawing.Graphics Graphics { get; }

        /// <summary>
        /// 把后台缓冲区的内容提交到界面(在位图所属线程上执行)
        /// </summary>
        public void Refresh()
        {
            if (WriteableBitmap.Dispatcher.CheckAccess()) Flush();
            else WriteableBitmap.Dispatcher.BeginInvoke(new Action(Flush));
        }

        private void Flush()
        {
            lock (LockObject)
            {
                // Checked under the lock because a Flush queued by Refresh can run after Dispose.
                if (_disposed) return;
                // Pending GDI+ drawing must be flushed before the dirty rect makes WPF copy the
                // back buffer to the screen.
                Graphics.Flush();
                WriteableBitmap.Lock();
                WriteableBitmap.AddDirtyRect(new Int32Rect(0, 0, WriteableBitmap.PixelWidth, WriteableBitmap.PixelHeight));
                WriteableBitmap.Unlock();
            }
        }

        public void Dispose()
        {
            lock (LockObject)
            {
                if (_disposed) return;
                _disposed = true;
                Graphics?.Dispose();
                _bitmap?.Dispose();
                _bitmap = null;
            }
        }
    }
}
