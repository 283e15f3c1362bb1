// Stand-in for the Unosquare.FFME option and event types that Music.MediaPlayer2 uses with the
// media element.
using System;

namespace Unosquare.FFME.Common
{
    /// <summary>How the element behaves once loaded; the stand-in always waits for Play.</summary>
    public enum MediaPlaybackState
    {
        Manual
    }

    /// <summary>Renderer settings; kept, WPF's renderer has no such switch.</summary>
    public class RendererOptions
    {
        public bool AudioDisableSync { get; set; }
    }

    public class MediaInfo
    {
        public MediaInfo(string mediaSource) => MediaSource = mediaSource;

        public string MediaSource { get; }
    }

    public class MediaOptions
    {
        public bool IsTimeSyncDisabled { get; set; }
    }

    public class MediaOpeningEventArgs : EventArgs
    {
        public MediaOpeningEventArgs(MediaInfo info, MediaOptions options)
        {
            Info = info;
            Options = options;
        }

        public MediaInfo Info { get; }

        public MediaOptions Options { get; }
    }

    public class MediaLogMessageEventArgs : EventArgs
    {
        public MediaLogMessageEventArgs(string message) => Message = message;

        public string Message { get; }
    }
}
