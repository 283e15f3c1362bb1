using System.Collections.Generic;

namespace Music.AudioBase
{
    /// <summary>
    /// 多轨控制器
    /// </summary>
    public interface IMultiTrackController
    {
        /// <summary>
        /// 通道数量
        /// </summary>
        int CountOfChannels { get; }

        /// <summary>
        /// The setter replaces the whole list. Each TrackVolume carries its own TrackIndex, so a
        /// position in the list need not equal a track number, and TrackVolume rejects volumes
        /// above 1.
        /// </summary>
        List<TrackVolume> TrackVolumes { get; set; }

        /// <summary>
        /// 旋律启用变化事件
        /// </summary>
        event System.EventHandler MelodyEnableChanged;

        /// <summary>
        /// 是否启用旋律
        /// </summary>
        bool IsMelodyEnable { get; set; }

        /// <summary>
        /// 是否可以改变旋律启用
        /// </summary>
        bool CanChangeMelodyEnable { get; }

        /// <summary>
        /// 伴奏启用变化事件
        /// </summary>
        event System.EventHandler AccompanyEnableChanged;

        /// <summary>
        /// 是否启用伴奏
        /// </summary>
        bool IsAccompanyEnable { get; set; }

        /// <summary>
        /// 是否可以修改伴奏启用
        /// </summary>
        bool CanChangeAccompanyEnable { get; }
    }
}
