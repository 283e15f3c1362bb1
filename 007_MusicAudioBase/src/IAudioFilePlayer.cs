using System;
using System.Collections.Generic;

namespace Music.AudioBase
{
    /// <summary>
    /// 通过媒体文件播放的播放器
    /// </summary>
    public interface IAudioFilePlayer : IAudioPlayer
    {
        /// <summary>
        /// 支持的媒体文件类型
        /// </summary>
        IReadOnlyList<string> SupportedFileTypes { get; }

        /// <summary>
        /// Paired with AudioFile; all playback members and events come from IAudioPlayer.
        /// </summary>
        event EventHandler AudioFileChanged;

        /// <summary>
        /// 播放的媒体文件路径
        /// </summary>
        string AudioFile { get; set; }
    }
}
