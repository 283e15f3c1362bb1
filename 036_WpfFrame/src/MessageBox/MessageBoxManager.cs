using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfFrame.MessageBox
{
    /// <summary>
    /// 消息框宿主视图:由外壳放入 "MessageBoxRegion",盖住整个界面,一次显示一个框(最后打开的在最上面)
    /// </summary>
    public class MessageBoxManager : UserControl
    {
        /// <summary>
        /// The control has thread affinity, so the shared instance is always created on the UI
        /// thread, even when first requested from a worker.
        /// </summary>
        private static readonly Lazy<MessageBoxManager> LazyDefault = new Lazy<MessageBoxManager>(() =>
        {
            var dispatcher = Application.Current?.Dispatcher;
            return dispatcher == null || dispatcher.CheckAccess()
                ? new MessageBoxManager()
                : dispatcher.Invoke(() => new MessageBoxManager());
        });

        private readonly List<MessageBoxViewModel> _boxes = new List<MessageBoxViewModel>();
        // Every open box stays in the tree (the ones beneath hidden), so a dialog under a new box is not unloaded
        private readonly Grid _host = new Grid();
        private readonly Dictionary<MessageBoxViewModel, ContentControl> _views = new Dictionary<MessageBoxViewModel, ContentControl>();
        private Window _ownWindow;

        public static MessageBoxManager Default => LazyDefault.Value;

        public MessageBoxManager()
        {
            // Half-transparent black that covers the interface while any box is open.
            Background = new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0));
            HorizontalContentAlignment = HorizontalAlignment.Center;
            VerticalContentAlignment = VerticalAlignment.Center;
            Visibility = Visibility.Collapsed;
            Content = _host;
            // Runs on every load, so the height binding follows whichever region hosts the
            // control.
            Loaded += (s, e) => FillHost();
        }

        /// <summary>
        /// 区域的 ItemsControl 按内容高度排列各项,所以把高度绑定到它的实际高度,以盖住整个界面
        /// </summary>
        private void FillHost()
        {
            DependencyObject parent = this;
            while (parent != null && !(parent is ItemsControl)) parent = VisualTreeHelper.GetParent(parent);
            // Without an ItemsControl ancestor the height is left unbound.
            if (parent != null)
                SetBinding(HeightProperty, new System.Windows.Data.Binding(nameof(ActualHeight)) { Source = parent });
        }

        public Task<MessageBoxResults> ShowTextMessageBox(string message, MessageButtonTypes buttonTypes)
        {
            return ShowTextMessageBox(message, string.Empty, buttonTypes);
        }

        /// <summary>
        /// 显示文本消息框,在按钮按下后返回结果
        /// </summary>
        public Task<MessageBoxResults> ShowTextMessageBox(string message, string title = "",
            MessageButtonTypes buttonTypes = MessageButtonTypes.OK)
        {
            // Dispatcher.Invoke blocks a worker caller until the box is shown. The returned task
            // completes only when a button closes the box.
            return OnUi(() =>
            {
                // Assigned after the buttons are built; the click handlers read it only when
                // clicked, by which time it is set.
                MessageBoxViewModel box = null;
                var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Center };
                buttons.Children.Add(CreateButton("确定", () => CloseMessageBox(box, MessageBoxResults.OK)));
                if (buttonTypes == MessageButtonTypes.OKCancel)
                    buttons.Children.Add(CreateButton("取消", () => CloseMessageBox(box, MessageBoxResults.Cancel)));
                box = Show(CreatePanel(message, title, buttons));
                return box;
            }).WaitMessageBoxClose();
        }

        /// <summary>
        /// 显示等待框,由调用者以 CloseMessageBox 关闭;canCancel 为 true 时带取消按钮
        /// </summary>
        public MessageBoxViewModel ShowWaitingMessageBox(string message, string title = "", bool canCancel = false)
        {
            return OnUi(() =>
            {
                MessageBoxViewModel box = null;
                var panel = new StackPanel();
                panel.Children.Add(new ProgressBar { IsIndeterminate = true, Width = 200, Height = 16, Margin = new Thickness(10) });
                if (canCancel) panel.Children.Add(CreateButton("取消", () => CloseMessageBox(box, MessageBoxResults.Cancel)));
                box = Show(CreatePanel(message, title, panel));
                return box;
            });
        }

        /// <summary>
        /// 以给定内容(视图)显示消息框
        /// </summary>
        public MessageBoxViewModel ShowCustomizeMessageBox(object content)
        {
            return OnUi(() => Show(content));
        }

        public void CloseMessageBox(MessageBoxViewModel box)
        {
            CloseMessageBox(box, MessageBoxResults.None);
        }

        private void CloseMessageBox(MessageBoxViewModel box, MessageBoxResults result)
        {
            if (box == null) return;
            OnUi(() =>
            {
                _boxes.Remove(box);
                if (_views.Remove(box, out var view)) _host.Children.Remove(view);
                ShowTop();
                return box;
            });
            // Completed after the view is gone, so code awaiting the result sees the box already
            // removed.
            box.SetClosed(result);
        }

        private MessageBoxViewModel Show(object content)
        {
            var box = new MessageBoxViewModel(content);
            _boxes.Add(box);
            _views[box] = new ContentControl
                { Content = content, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
            _host.Children.Add(_views[box]);
            ShowTop();
            return box;
        }

        private void ShowTop()
        {
            // Only the last opened box is visible. Earlier ones are Hidden rather than removed,
            // which keeps their layout and state.
            for (var i = 0; i < _boxes.Count; i++)
                _views[_boxes[i]].Visibility = i == _boxes.Count - 1 ? Visibility.Visible : Visibility.Hidden;
            // With no box open the whole overlay collapses, so it no longer blocks input.
            Visibility = _boxes.Count == 0 ? Visibility.Collapsed : Visibility.Visible;
            // Having neither a logical nor a visual parent means the control is not yet in a
            // region.
            if (_boxes.Count > 0 && Parent == null && VisualTreeHelper.GetParent(this) == null)
            {
                // 还没有放进外壳的区域(如程序启动时):在自己的窗口里显示
                _ownWindow = new Window
                {
                    Content = this, WindowStyle = WindowStyle.None, ResizeMode = ResizeMode.NoResize, Topmost = true,
                    SizeToContent = SizeToContent.WidthAndHeight, WindowStartupLocation = WindowStartupLocation.CenterScreen
                };
                _ownWindow.Show();
            }
            else if (_boxes.Count == 0 && _ownWindow != null)
            {
                var window = _ownWindow;
                _ownWindow = null;
                // Content is cleared before closing so the control can be placed in a region
                // later, since an element can have only one parent.
                window.Content = null;
                window.Close();
            }
        }

        private T OnUi<T>(Func<T> func)
        {
            // Invoke is synchronous, so the result is ready on return whichever thread calls.
            return Dispatcher.CheckAccess() ? func() : Dispatcher.Invoke(func);
        }

        private static Button CreateButton(string text, Action click)
        {
            var button = new Button { Content = text, MinWidth = 80, Margin = new Thickness(10, 0, 10, 0) };
            button.Click += (s, e) => click();
            return button;
        }

        private static Border CreatePanel(string message, string title, UIElement bottom)
        {
            var panel = new StackPanel { MinWidth = 300, Margin = new Thickness(20) };
            if (!string.IsNullOrEmpty(title))
                panel.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.Bold, Margin = new Thickness(0, 0, 0, 10) });
            panel.Children.Add(new TextBlock { Text = message, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 15) });
            panel.Children.Add(bottom);
            return new Border { Background = Brushes.White, CornerRadius = new CornerRadius(10), Child = panel };
        }
    }
}
