/*
 * Wraps an ImageScoreViewer in a WPF user control so callers can open or stop a score and bind to
 * flags such as beat playback, the save button, speed change and a stop-other-playback action.
 * Each flag raises PropertyChanged only when its value changes. When the viewer asks to open a
 * score, the control shows a resource dialog and loads the chosen path. Under Prism navigation it
 * accepts every request and, on arrival, hands itself to a callback from the navigation parameters
 * so the caller can configure it.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Music.ImageScore.View;
using Prism.Regions;

namespace MimeNo.NumberMusic
{
    public partial class NumberMusicPresent : UserControl, INotifyPropertyChanged, INavigationAware
    {
        private Action _actionStopOtherPlay;
        /// <summary>
        /// A dependency property with a default of false, so it can be bound or styled, unlike the
        /// field-backed flags below.
        /// </summary>
        public static readonly DependencyProperty CanChangeSpeedProperty =
            DependencyProperty.Register(nameof(CanChangeSpeed), typeof(bool), typeof(NumberMusicPresent),
                new PropertyMetadata(false));
        private bool _canPlayBeat;
        private bool _showSaveButton;
        public NumberMusicPresent()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Passes only filePath to the embedded viewer.
        /// </summary>
        public void OpenFile(string filePath = "", bool isFile = true)
        {
            ImageScoreViewer.OpenScore(filePath);
        }
        public void StopPresentPlay()
        {
            ImageScoreViewer.Stop();
        }
        public Action ActionStopOtherPlay
        {
            get => _actionStopOtherPlay;
            set
            {
                if (Equals(_actionStopOtherPlay, value))
                {
                    return;
                }

                _actionStopOtherPlay = value;
                OnPropertyChanged();
            }
        }
        public bool CanPlayBeat
        {
            get => _canPlayBeat;
            set
            {
                if (_canPlayBeat == value)
                {
                    return;
                }

                _canPlayBeat = value;
                OnPropertyChanged();
            }
        }
        public bool ShowSaveButton
        {
            get => _showSaveButton;
            set
            {
                if (_showSaveButton == value)
                {
                    return;
                }

                _showSaveButton = value;
                OnPropertyChanged();
            }
        }
        private async void ImageScoreViewer_OnOnOpenScore(object sender, RoutedEventArgs e)
        {
            if (e.Source is ImageScoreViewer view)
            {
                // The tuple reports whether the user confirmed and the full path that was picked.
                var (isOk, fullPath) = await ResourceSelect.View.OpenResource.ShowAsDialog("staff|xml", "MELODY_CREATING");
                if (isOk)
                {
                    view.OpenScore(fullPath);
                }

                // Set even when the dialog is cancelled, so the open request does not bubble on to
                // other handlers.
                e.Handled = true;
            }
        }
        public bool CanChangeSpeed
        {
            get => (bool) GetValue(CanChangeSpeedProperty);
            set
            {
                // The early return avoids a redundant SetValue and a duplicate PropertyChanged
                // event.
                if (CanChangeSpeed == value)
                {
                    return;
                }

                SetValue(CanChangeSpeedProperty, value);
                OnPropertyChanged();
            }
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true lets Prism reuse this instance for any navigation to the view.
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A missing "CallBack" entry, or one that is not an Action<NumberMusicPresent>, is
            // ignored.
            if (navigationContext.Parameters["CallBack"] is Action<NumberMusicPresent> call)
            {
                call(this);
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling setter's name, such as "CanPlayBeat".
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
