/*
 * Turns a file path string into a small frozen bitmap for image bindings, decoding the file at a
 * reduced width. It returns null when the value is not a non-empty string or names a missing or
 * zero-length file, and conversion back is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Music.Resources.ConvertData
{
    public class ImagePathToThumbnailConverter : IValueConverter
    {
        /// <summary>
        /// ✅ 请求解码后的图片宽度（避免读原图）
        /// </summary>
        public int DecodeWidth { get; set; }

        public ImagePathToThumbnailConverter()
        {
            // Only the width is set, so WPF scales the height to keep the aspect ratio.
            DecodeWidth = 200; // 🔥专辑封面缩略图刚好
        }

        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            var path = value as string;
            if (!string.IsNullOrEmpty(path))
            {
                var file = new FileInfo(path);
                if (file.Exists && file.Length > 0)
                {
                    var bitmap = new BitmapImage();
                    bitmap.BeginInit();
                    bitmap.DecodePixelWidth = DecodeWidth;
                    // OnLoad reads the whole file during EndInit, so the file is not held open
                    // afterwards.
                    bitmap.CacheOption = BitmapCacheOption.OnLoad;
                    bitmap.UriSource = new Uri(file.FullName);
                    bitmap.EndInit();
                    // Freezing makes the bitmap read-only, so other threads can use it.
                    bitmap.Freeze();
                    return bitmap;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
