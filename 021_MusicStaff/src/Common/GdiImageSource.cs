/*
 * Copies a GDI+ bitmap's pixels into a frozen 96 DPI WPF BitmapSource and registers the result for
 * memory pressure. It then disposes the input bitmap, so callers must not use that bitmap
 * afterward.
 */
using System.Drawing;
using System.Windows.Media.Imaging;

namespace Music.Staff.Common;

internal class GdiImageSource
{
    public static BitmapSource Create(Bitmap bitmap)
    {
        BitmapSource? bitmapsource = null;
        var bitmapdata = bitmap.LockBits(
            new Rectangle(0, 0, bitmap.Width, bitmap.Height),
            System.Drawing.Imaging.ImageLockMode.ReadOnly,
            bitmap.PixelFormat);
        try
        {
            // The locked bytes are read as Pbgra32 whatever the bitmap's own format, Stride ×
            // Height bytes in all.
            bitmapsource = BitmapSource.Create(
                bitmapdata.Width, bitmapdata.Height, 96, 96,
                System.Windows.Media.PixelFormats.Pbgra32, null,
                bitmapdata.Scan0, bitmapdata.Stride * bitmapdata.Height, bitmapdata.Stride);

            Music.Common.MemoryManage.UnmanagedResource.AddMemoryPressure(bitmapsource);

            if (bitmapsource.CanFreeze && !bitmapsource.IsFrozen)
            {
                bitmapsource.Freeze();
            }
        }
        finally
        {
            bitmap.UnlockBits(bitmapdata);
            bitmap.Dispose();
        }
        return bitmapsource;
    }
}
