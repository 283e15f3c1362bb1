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
        Paused
    }
}
