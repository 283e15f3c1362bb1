namespace MimeNo.Pattern.Model
{
    /// <summary>
    /// 音轨打击的结果(AudioTrack.Hit 的返回值)
    /// </summary>
    public enum HitState
    {
        /// <summary>
        /// 位置超出音轨
        /// </summary>
        Invalid = -1,

        /// <summary>
        /// 状态未改变
        /// </summary>
        Unchanged = 0,

        /// <summary>
        /// 状态已改变
        /// </summary>
        Success = 1
    }
}
