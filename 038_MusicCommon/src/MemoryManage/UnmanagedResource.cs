using System;
using System.Runtime.CompilerServices;
using System.Windows.Media.Imaging;

namespace Music.Common.MemoryManage
{
    /// <summary>
    /// 把位图像素占用的非托管内存告知 GC,位图被回收时撤销
    /// </summary>
    public static class UnmanagedResource
    {
        private static readonly ConditionalWeakTable<BitmapSource, Pressure> Pressures = new ConditionalWeakTable<BitmapSource, Pressure>();

        public static void AddMemoryPressure(BitmapSource bitmap)
        {
            if (bitmap == null) return;
            long bytes = (long)bitmap.PixelWidth * bitmap.PixelHeight * Math.Max(1, bitmap.Format.BitsPerPixel / 8);
            if (bytes <= 0) return;
            Pressures.AddOrUpdate(bitmap, new Pressure(bytes));
        }

        private sealed class Pressure
        {
            private readonly long _bytes;

            public Pressure(long bytes)
            {
                _bytes = bytes;
                GC.AddMemoryPressure(bytes);
            }

            ~Pressure()
            {
                GC.RemoveMemoryPressure(_bytes);
            }
        }
    }
}
