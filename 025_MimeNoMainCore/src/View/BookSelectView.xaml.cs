/*
 * Code-behind for a book selection view where the user confirms by pressing and holding a button.
 * A System.Timers.Timer ticks from construction until Unloaded. It raises PressingValue while the
 * button is held and lowers it after release. The PressingValue setter redraws a progress bar over
 * the button and calls the view model's BindBook when the value hits 100. On load, the view model
 * decides whether selection is shown or skipped.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Music.Exceptions;
using MimeNo.MainCore.ViewModel;
using Prism.Regions;
using Unity;

namespace MimeNo.MainCore.View
{
    [RegionMemberLifetime(KeepAlive = false)]
    [SuppressMessage("ReSharper", "IdentifierTypo")]
    // ReSharper disable once UnusedMember.Global
    public partial class BookSelectView
    {
        private readonly BookSelectViewModel _viewModel;

        /// <summary>
        /// Elapsed runs on a thread-pool thread, not the UI thread, which is why PressingValue
        /// touches controls only through Dispatcher.InvokeAsync.
        /// </summary>
        private readonly Timer _timer = new();

        [InjectionConstructor]
        public BookSelectView(BookSelectViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;

            // Ticks nominally every 10 ms; at +0.8 per tick a hold fills from 0 to 100 in 125
            // ticks, about 1.25 s.
            _timer.Interval = 10D;
            _timer.Elapsed += Timer_Elapsed;
            _timer.Start();
        }

        private async void BookSelectView_OnLoaded([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            try
            {
                await _viewModel.ShowBookSelectOrSkipToNextStep();
            }
            catch (Exception exception)
            {
                // The handler is async void, so exceptions are caught here and passed to the
                // shared handler instead of escaping.
                await ExceptionHandler.Default.HandleException(exception);
            }
        }

        private bool IsPressing { get; set; }

        private double _pressingValue = 0D;

        private double PressingValue
        {
            get => _pressingValue;
            set
            {
                // Writing the same value again returns here, as on each tick at 100 while the
                // button is still held. So BindBook starts once each time the value reaches 100.
                if (Math.Abs(_pressingValue - value) < 0.001) return;
                _pressingValue = value;

                // 当按压值为 100% 时视为确认选课
                if (Math.Abs(value - 100D) < 0.01)
                    _viewModel.BindBook().ContinueWith(t =>
                    {
                        Exception exception = t.Exception != null
                            ? t.Exception
                            : new FriendlyMessageException("教材选择出错.", "_viewModel.BindBook() 方法调用失败.");
                        // Sent to the UI thread because the continuation can run on any thread.
                        Dispatcher.InvokeAsync(() => ExceptionHandler.Default.HandleException(exception));
                    }, TaskContinuationOptions.OnlyOnFaulted);
                else
                    Dispatcher.InvokeAsync(() =>
                {
                    if (Math.Abs(_pressingValue) < 0.001)
                    {
                        ConfirmButtonProgressBar.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        ConfirmButtonProgressBar.Visibility = Visibility.Visible;

                        // 100% 的 ProgressBar 占据整个按钮的宽
                        // 故使用按压值与 100 的比值乘按钮宽度设置 ProgressBar 宽度
                        ConfirmButtonProgressBar.Width = _pressingValue / 100D * ConfirmButton.ActualWidth;
                    }
                });
            }
        }

        private void ConfirmButton_OnPreviewMouseLeftButtonDown([NotNull] object sender, [NotNull] MouseButtonEventArgs e)
        {
            IsPressing = true;
        }

        private void ConfirmButton_OnPreviewMouseLeftButtonUp([NotNull] object sender, [NotNull] MouseButtonEventArgs e)
        {
            IsPressing = false;
        }

        /// <summary>
        /// Release drains faster, 1.8 per tick, so a full bar empties in about 56 ticks; both
        /// directions clamp to 0 and 100.
        /// </summary>
        private void Timer_Elapsed([NotNull] object sender, [NotNull] ElapsedEventArgs e)
        {
            if (IsPressing)
            {
                if ((PressingValue + 0.8) >= 100D)
                {
                    PressingValue = 100D;
                    return;
                }

                PressingValue += 0.8;
                return;
            }

            if ((PressingValue - 1.8) <= 0D)
            {
                PressingValue = 0D;
                return;
            }

            PressingValue -= 1.8;
        }

        private void BookSelectView_OnUnloaded([NotNull] object sender, [NotNull] RoutedEventArgs e)
        {
            UnloadTimer();
        }

        private void UnloadTimer()
        {
            _timer.Elapsed -= Timer_Elapsed;
            _timer.Stop();
            _timer.Dispose();
        }
    }
}
