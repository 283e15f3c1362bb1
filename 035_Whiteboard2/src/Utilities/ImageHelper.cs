/*
 * Image helpers for WPF: an attached InnerFilePath string property, reading images embedded as
 * assembly resources, and converting between base64 text, GDI+ bitmaps and WPF bitmap sources.
 * GetImageSourceFromString reads a short prefix to decide whether the text is plain base64 or
 * names an embedded resource. It then hands the work to ToBitmapImage or GetProInnerFileData. Both
 * conversions to text encode the image as PNG.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Whiteboard2.Utilities;

public static class ImageHelper
{
    /// <summary>
    /// Attached string property with an empty default; the code here only reads and writes it.
    /// </summary>
    public static readonly DependencyProperty InnerFilePathProperty = DependencyProperty.RegisterAttached("InnerFilePath", typeof(string), typeof(ImageHelper), new PropertyMetadata(string.Empty));

    private const string InnerFileNameSpace = "Whiteboard2.Res.Stickers.";

    public static string? GetInnerFilePath(this DependencyObject obj)
    {
        return (string)obj.GetValue(InnerFilePathProperty);
    }

    public static void SetInnerFilePath(this DependencyObject obj, string strValue)
    {
        obj.SetValue(InnerFilePathProperty, strValue);
    }
    
    /// <summary>
    /// 获取内部文件数据
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public static byte[] GetProInnerFileData(string fileName)
    {
        // The resource name is the fixed prefix plus fileName; an unknown name returns null
        // instead of data.
        var inStream = Assembly.GetAssembly(typeof(Common)).GetManifestResourceStream(InnerFileNameSpace + fileName);
        if (inStream == null) return null;
        var fileData = new byte[inStream.Length];
        inStream.Position = 0;
        // Reads the whole resource in one call and closes the stream before returning.
        inStream.Read(fileData, 0, (int)inStream.Length);
        inStream.Close();
        inStream.Dispose();
        return fileData;
    }

    public static BitmapImage ToBitmapImage(this string imageString)
    {
        try
        {
            // Blank text and any failure while decoding or loading return null instead of
            // throwing.
            if (string.IsNullOrWhiteSpace(imageString)) return null;
            var imageBytes = Convert.FromBase64String(imageString);
            var biImage = new BitmapImage();
            biImage.BeginInit();
            biImage.StreamSource = new MemoryStream(imageBytes);
            biImage.EndInit();
            // Freezing makes the image read-only and usable from other threads.
            if (!biImage.IsFrozen && biImage.CanFreeze) biImage.Freeze();
            return biImage;
        }
        catch
        {
            return null;
        }
    }

    public static string? ToBase64String(this ImageBrush imgBrush)
    {
        if (imgBrush.ImageSource is BitmapSource bitmapSource) return bitmapSource.ToBase64String();
        return null;
    }

    public static string ToBase64String(this BitmapSource bitmapSource)
    {
        var encoder = new PngBitmapEncoder();
        encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
        using var ms = new MemoryStream();
        encoder.Save(ms);
        ms.Position = 0;
        using var br = new BinaryReader(ms);
        return Convert.ToBase64String(br.ReadBytes((int)ms.Length));
    }

    public static BitmapSource? GetImageSourceFromString(this string imageData, out string name)
    {
        name = string.Empty;
        var data = new System.Text.StringBuilder(imageData);

        // Only the first 20 characters are searched for the prefix, and the loops keep the last
        // ';' and then the last ',' after it. Example: "x;name,star.png" gives format "name" and
        // loads resource Whiteboard2.Res.Stickers.star.png, while "x;base64,AAAA" decodes AAAA.
        var scanLength = Math.Min(20, data.Length);

        int posOfOneFirst = -1, posofTwoFirst = -1;
        for (var i = 0; i < scanLength; i++) if (data[i] == ';') posOfOneFirst = i;
        BitmapSource? rst = null;
        // Text with no ';' in its first 20 characters is treated as plain base64.
        if (posOfOneFirst == -1) return imageData.ToBitmapImage();

        for (var i = posOfOneFirst + 1; i < scanLength; i++) if (data[i] == ',') posofTwoFirst = i;
        if (posOfOneFirst != -1 && posofTwoFirst != -1)
        {
            // The format tag is trimmed and lower-cased. Any tag other than base64 or name, or a
            // missing ',', returns null.
            var format = data.ToString(posOfOneFirst + 1, posofTwoFirst - posOfOneFirst - 1).Trim().ToLower();
            if (format == "base64")
            {
                rst = data.ToString(posofTwoFirst + 1, data.Length - posofTwoFirst - 1).ToBitmapImage();
            }
            else if (format == "name")
            {
                var strImageData = GetProInnerFileData(data.ToString(posofTwoFirst + 1, data.Length - posofTwoFirst - 1));
                if (strImageData != null && strImageData.Length > 0)
                {
                    var bi = new BitmapImage();
                    bi.BeginInit();
                    bi.StreamSource = new MemoryStream(strImageData);
                    bi.EndInit();
                    rst = bi;
                    // Only the name form sets a name, and it is the whole input string.
                    name = imageData;
                }
            }
        }

        return rst;
    }

    public static BitmapImage ToBitmapSource(this Bitmap bitmap)
    {
        using var ms = new MemoryStream();
        bitmap.Save(ms, ImageFormat.Png);
        ms.Position = 0;
        var bi2 = new BitmapImage();
        bi2.BeginInit();
        // OnLoad reads the whole image during EndInit, so the stream can be disposed when the
        // method returns. The result is frozen for use across threads.
        bi2.CacheOption = BitmapCacheOption.OnLoad;
        bi2.StreamSource = ms;
        bi2.EndInit();
        bi2.Freeze();
        return bi2;
    }
}
