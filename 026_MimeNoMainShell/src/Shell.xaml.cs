/*
 * Main window: it fills the screen, hosts the shared message box and opens the QuadeNo login or
 * the normal login, depending on whether App stored sign-in data. Its constructor makes
 * HandleAction the action of ExceptionHandler.Default, so exceptions App passes on become a
 * message, an optional log entry and a handled flag here. It also shows help, restores all app
 * windows together and ends the process on close.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using BaseExtensions;
using Music.Common;
using Music.Exceptions;
using Music.HttpClient2.Sys;
using MimeNo.MainCore;
using MimeNo.QuadeNo;
using MahApps.Metro.Controls;
using Prism.Common;
using Prism.Regions;
using WpfFrame.MessageBox;

namespace MimeNo.MainShell
{
    /// <summary>
    ///     Shell.xaml 的交互逻辑
    /// </summary>
    public partial class Shell : MetroWindow, INotifyPropertyChanged
    {
        private readonly IRegionManager _regionManager;
        private readonly NavigationCatalog _navigationCatalog;

        public Shell(IRegionManager regionManager, NavigationCatalog navigationCatalog)
        {
            _regionManager = regionManager;
            _navigationCatalog = navigationCatalog;

            InitializeComponent();
            Common.SetNormalFullScreen(this);
            Loaded += Shell_Loaded;
            Closed += Shell_Closed;

            // From here on, each exception given to ExceptionHandler.Default is shown and logged
            // by this window.
            ExceptionHandler.Default.HandleAction = async ex => await HandleAction(ex);
        }

        private void Shell_Loaded(object sender, RoutedEventArgs e)
        {
            _regionManager.AddToRegion(_navigationCatalog.MessageBoxRegion,
                MessageBoxManager.Default);
            // A start from the QuadeNo platform (App got its callback URL) signs in there instead.
            _regionManager.RequestNavigate(_navigationCatalog.MainRegion,
                UserData.CurUserData != null ? "QuadeNoLoginView" : _navigationCatalog.LoginView);
        }

        private void Shell_Closed(object sender, EventArgs e)
        {
            Close();
            // Ends the process with exit code 0, even if other windows or foreground threads are
            // still running.
            Environment.Exit(0);
        }

        private async Task<bool> HandleAction(Exception ex)
        {
            var result = false;
            Task<bool> logTask = null;
            // Only one level is unwrapped, and only the first inner exception is kept. For
            // example, a faulted task's WebException then takes the network-error branch.
            if (ex is AggregateException agg)
                ex = agg.InnerException;

            switch (ex)
            {
                case WebException _:
                    await MessageBoxManager.Default.ShowTextMessageBox("网络错误,请稍后重试.", string.Empty);
                    result = true;
                    break;

                case FriendlyMessageException fex:
                    // The session-expired message is matched by its exact text. It sends the user
                    // back to the login view and is not logged.
                    if (fex.Message == "用户登入已失效,可能是用户已在其它设备登入,请重新登入.")
                    {
                        await MessageBoxManager.Default.ShowTextMessageBox(fex.Message, string.Empty);
                        _regionManager.RequestNavigate(_navigationCatalog.MainRegion, _navigationCatalog.LoginView);
                        result = true;
                    }
                    else
                    {
                        // A friendly message is logged only when it carries a log message or an
                        // inner exception; a bare one is just shown.
                        if (!string.IsNullOrWhiteSpace(fex.LogMessage) || fex.InnerException != null)
                            logTask = LogClient.Default.TryAddErrorLogAsync(fex, Thread.CurrentThread.ManagedThreadId,
                                fex.LogMessage);

                        await MessageBoxManager.Default.ShowTextMessageBox(fex.Message, string.Empty);
                        result = true;
                    }

                    break;

                // Any other exception is logged and shown as an unknown error, and result stays
                // false.
                default:
                    logTask = LogClient.Default.TryAddErrorLogAsync(ex, Thread.CurrentThread.ManagedThreadId);
                    await MessageBoxManager.Default.ShowTextMessageBox("未知错误.", string.Empty);
                    break;
            }

            // Waiting on a pool thread keeps the UI thread free, while HandleAction still
            // completes only after the log call has finished.
            if (logTask != null)
                await Task.Run(() =>
                {
                    logTask.Wait();
                });

            return result;
        }

        protected override void OnStateChanged(EventArgs e)
        {
            var windows = Application.Current.Windows.OfType<Window>();
            // When the shell is restored or maximized, every window of the application, this one
            // included, is set to Normal.
            if (WindowState != WindowState.Minimized)
                foreach (var win in windows)
                    win.WindowState = WindowState.Normal;
            base.OnStateChanged(e);
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        private void ShowHelpCommand_OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                _regionManager.RequestNavigate(_navigationCatalog.HelpRegion,
                    _navigationCatalog.HelpViewer, new NavigationParameters
                    {
                        { "helpResourceId", (string)e.Parameter }
                    });
            }
            catch (Exception ex)
            {
                // The string cast or the navigation may throw. The help region is then navigated
                // with an empty name, and the error is rethrown as a FriendlyMessageException that
                // HandleAction shows and logs, since it has an inner exception.
                _regionManager.RequestNavigate("HelpRegion", string.Empty);
                throw new FriendlyMessageException("获取帮助内容失败.", ex);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Leaving out the base call stops WPF from shifting the window when a touch pan runs past
        /// the edge of a scrollable area.
        /// </summary>
        protected override void OnManipulationBoundaryFeedback(ManipulationBoundaryFeedbackEventArgs e)
        {
            // Not do any things.
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
