namespace Music.ImageScore
{
    /// <summary>
    /// 音符图像模式
    /// </summary>
    public enum NoteImageModes
    {
        /// <summary>
        /// 简谱
        /// </summary>
        JianPuNumber,
        /// <summary>
        /// 音名
        /// </summary>
        NoteName,
    }
}
