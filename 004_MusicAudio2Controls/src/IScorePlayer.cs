using Music.AudioBase;

namespace Music.Audio2.Controls
{
    /// <summary>
    /// 按小节循环播放曲谱的播放器
    /// </summary>
    public interface IScorePlayer : IAudioPlayer
    {
        /// <summary>
        /// 循环开始位置(小节ID), -1 表示不循环
        /// </summary>
        int LoopStartBarId { get; set; }

        /// <summary>
        /// 循环结束位置(小节ID), -1 表示不循环
        /// </summary>
        int LoopEndBarId { get; set; }

        /// <summary>
        /// 根据小节号设置循环开始位置
        /// </summary>
        void SetLoopStartByBar(int? barId);

        /// <summary>
        /// 根据小节号设置循环结束位置
        /// </summary>
        void SetLoopEndByBar(int? barId);
    }
}
