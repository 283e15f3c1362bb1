using System;
using System.Windows.Media.Imaging;

namespace WpfFrame
{
    public static class BitmapSourceExt
    {
        /// <summary>
        /// 从 pack 资源加载位图,按 decodeWidth 解码
        /// </summary>
        public static BitmapImage GetBitmapFromResources(string packUri, int decodeWidth)
        {
            return Load(new Uri(packUri, UriKind.RelativeOrAbsolute), decodeWidth);
        }

        /// <summary>
        /// 从文件加载位图;加载后不占用文件
        /// </summary>
        public static BitmapImage GetBitmapFromFile(this string path)
        {
            return Load(new Uri(System.IO.Path.GetFullPath(path)), 0);
        }

        private static BitmapImage Load(Uri uri, int decodeWidth)
        {
            var image = new BitmapImage();
            image.BeginInit();
            // OnLoad decodes the whole image during EndInit, so the file is released as soon as
            // this returns. A decodeWidth of 0 keeps the native width.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.UriSource = uri;
            image.DecodePixelWidth = decodeWidth;
            image.EndInit();
            // Frozen so the image can be used from threads other than the one that loaded it.
            image.Freeze();
            return image;
        }
    }
}
