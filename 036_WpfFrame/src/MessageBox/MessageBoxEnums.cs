namespace WpfFrame.MessageBox
{
    /// <summary>
    /// 消息框的按钮组合
    /// </summary>
    public enum MessageButtonTypes
    {
        OK,
        OKCancel
    }

    /// <summary>
    /// 消息框的结果
    /// </summary>
    public enum MessageBoxResults
    {
        None,
        OK,
        Cancel
    }
}
