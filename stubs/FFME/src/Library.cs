// Stand-in for Unosquare.FFME.Library: the stand-in decodes through WPF and loads no FFmpeg; the
// directory is only kept for its caller.
namespace Unosquare.FFME
{
    public static class Library
    {
        /// <summary>Folder of the FFmpeg libraries; null until the caller sets it.</summary>
        public static string FFmpegDirectory { get; set; }
    }
}
