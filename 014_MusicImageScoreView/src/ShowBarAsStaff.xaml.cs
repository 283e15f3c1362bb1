/*
 * A WPF user control that exposes a track collection and a close callback as bindable properties,
 * raising PropertyChanged whenever either is replaced, and runs that callback when its close
 * button is clicked.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Music.MusicXml.Model;

namespace Music.ImageScore.View
{
    public partial class ShowBarAsStaff : UserControl, INotifyPropertyChanged
    {
        public ShowBarAsStaff()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts empty, so bindings see an empty list rather than null.
        /// </summary>
        ObservableCollection<Track> _tracks = new ObservableCollection<Track>();

        public ObservableCollection<Track> Tracks
        {
            get => _tracks;
            set
            {
                // Only swapping the collection instance is reported here; item additions and
                // removals are announced by the collection itself.
                if (Equals(Tracks, value)) return;
                _tracks = value;
                OnPropertyChanged();
            }
        }

        private System.Action _closeAction;

        public System.Action CloseAction
        {
            get => _closeAction;
            set
            {
                if (Equals(_closeAction, value)) return;
                _closeAction = value;
                OnPropertyChanged();
            }
        }

        private void ButtonClose_OnClick(object sender, RoutedEventArgs e)
        {
            // Does nothing if no host has assigned a callback.
            CloseAction?.Invoke();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
