namespace Music.AudioBase.Enum
{
    /// <summary>
    /// Recorded marks a recording that has been stopped; Paused marks one that has been paused.
    /// </summary>
    public enum RecordState
    {
        /// <summary>
        /// 无任何录音
        /// </summary>
        None,

        /// <summary>
        /// 准备录音状态,包含暂停的状态
        /// </summary>
        Prepare,

        /// <summary>
        /// 正在录音
        /// </summary>
        Recording,

        /// <summary>
        /// 停止录音
        /// </summary>
        Recorded,

        /// <summary>
        /// 录音取消
        /// </summary>
        Canceled,

        /// <summary>
        /// 录音暂停
        /// </summary>
        Paused
    }
}
