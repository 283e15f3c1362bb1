using System.Threading.Tasks;

namespace WpfFrame.MessageBox
{
    /// <summary>
    /// 一个已显示的消息框
    /// </summary>
    public class MessageBoxViewModel : NotificationObject
    {
        /// <summary>
        /// Continuations run asynchronously, so code awaiting the result never runs inside
        /// SetClosed on the UI thread's close path.
        /// </summary>
        private readonly TaskCompletionSource<MessageBoxResults> _closed =
            new TaskCompletionSource<MessageBoxResults>(TaskCreationOptions.RunContinuationsAsynchronously);

        public MessageBoxViewModel(object content)
        {
            Content = content;
        }

        /// <summary>
        /// 框内显示的内容(视图)
        /// </summary>
        public object Content { get; }

        public MessageBoxResults Result { get; private set; }

        /// <summary>
        /// 等待消息框关闭
        /// </summary>
        public Task<MessageBoxResults> WaitMessageBoxClose() => _closed.Task;

        internal void SetClosed(MessageBoxResults result)
        {
            Result = result;
            // The task keeps the first result if the box is closed again.
            _closed.TrySetResult(result);
        }
    }
}
