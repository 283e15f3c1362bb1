namespace Music.MediaPlayer2
{
    /// <summary>
    /// 播放状态
    /// </summary>
    public enum PlayStatus
    {
        /// <summary>
        /// 停止
        /// </summary>
        Stopped,

        /// <summary>
        /// 暂停
        /// </summary>
        Paused,

        /// <summary>
        /// 正在播放
        /// </summary>
        Playing,

        /// <summary>
        /// 正在播放 (the name the video player reads)
        /// </summary>
        Play = Playing
    }
}
