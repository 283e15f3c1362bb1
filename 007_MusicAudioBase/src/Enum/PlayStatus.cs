namespace Music.AudioBase.Enum
{
    /// <summary>
    /// 播放状态
    /// </summary>
    public enum PlayStatus
    {
        /// <summary>
        /// 什么都没有
        /// </summary>
        None,

        /// <summary>
        /// 停止
        /// </summary>
        Stopped,

        /// <summary>
        /// 正在播放
        /// </summary>
        Playing,

        /// <summary>
        /// 暂停
        /// </summary>
        Paused,

        /// <summary>
        /// 已加载,可以播放
        /// </summary>
        Ready,

        /// <summary>
        /// 正在暂停
        /// </summary>
        Pausing,

        /// <summary>
        /// 正在停止
        /// </summary>
        Stopping,

        /// <summary>
        /// 无效
        /// </summary>
        Invalid,

        /// <summary>
        /// 没有音频文件
        /// </summary>
        NoAudioFile,

        /// <summary>
        /// 初始状态
        /// </summary>
        Init,

        /// <summary>
        /// 已打开
        /// </summary>
        Opened,

        /// <summary>
        /// 已关闭
        /// </summary>
        Closed,

        /// <summary>
        /// 未初始化
        /// </summary>
        Uninited
    }
}
