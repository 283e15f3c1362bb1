namespace Music.ImageScore
{
    /// <summary>
    /// 拖动以调整音符值，类似FL Studio的模式：
    /// 1，Enable，拖动音符可以调整值
    /// 2，Disable，禁止模式
    /// 3，ByBarId,改变指定小节所有音符。
    /// </summary>
    public enum DragToAdjustmentNoteValueModes
    {
        /// <summary>
        /// First member, so value zero and the default for unset fields.
        /// </summary>
        Enable,
        Disable,
        ByBarId
    }
}
