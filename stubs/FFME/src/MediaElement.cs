// Stand-in for Unosquare.FFME.MediaElement: a renderer that cannot be had here. It hands on to
// WPF's own System.Windows.Controls.MediaElement (decoded by Windows Media Foundation) and offers
// the members that Music.MediaPlayer2.FFMEMediaPlayer calls, its state as bindable dependency
// properties. Seeks are done at once, so IsChanging stays false.
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Unosquare.FFME.Common;

namespace Unosquare.FFME
{
    public class MediaElement : UserControl
    {
        public static readonly DependencyProperty PositionProperty = DependencyProperty.Register(nameof(Position),
            typeof(TimeSpan), typeof(MediaElement), new PropertyMetadata(TimeSpan.Zero, OnPositionChanged));

        public static readonly DependencyProperty VolumeProperty = DependencyProperty.Register(nameof(Volume),
            typeof(double), typeof(MediaElement), new PropertyMetadata(1.0, OnVolumeChanged));

        private static readonly DependencyPropertyKey IsOpenKey = ReadOnly(nameof(IsOpen), false);
        private static readonly DependencyPropertyKey IsOpeningKey = ReadOnly(nameof(IsOpening), false);
        private static readonly DependencyPropertyKey IsClosingKey = ReadOnly(nameof(IsClosing), false);
        private static readonly DependencyPropertyKey IsChangingKey = ReadOnly(nameof(IsChanging), false);
        private static readonly DependencyPropertyKey IsPlayingKey = ReadOnly(nameof(IsPlaying), false);
        private static readonly DependencyPropertyKey HasMediaEndedKey = ReadOnly(nameof(HasMediaEnded), false);
        private static readonly DependencyPropertyKey HasVideoKey = ReadOnly(nameof(HasVideo), false);
        private static readonly DependencyPropertyKey HasAudioKey = ReadOnly(nameof(HasAudio), false);
        private static readonly DependencyPropertyKey CanPauseKey = ReadOnly(nameof(CanPause), false);
        private static readonly DependencyPropertyKey IsSeekableKey = ReadOnly(nameof(IsSeekable), false);
        private static readonly DependencyPropertyKey PositionStepKey = ReadOnly(nameof(PositionStep), TimeSpan.Zero);
        private static readonly DependencyPropertyKey PlaybackStartTimeKey = ReadOnly(nameof(PlaybackStartTime), TimeSpan.Zero);
        private static readonly DependencyPropertyKey PlaybackEndTimeKey = ReadOnly(nameof(PlaybackEndTime), TimeSpan.Zero);

        private readonly System.Windows.Controls.MediaElement _player = new System.Windows.Controls.MediaElement
        {
            LoadedBehavior = MediaState.Manual,
            UnloadedBehavior = MediaState.Manual,
            ScrubbingEnabled = true,
            Volume = 1.0
        };

        private readonly DispatcherTimer _positionTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private TaskCompletionSource<bool> _opening;
        private bool _isUpdatingPosition;

        /// <summary>Raised with the name of each state property that changes.</summary>
        private event Action<string> StateChanged;

        /// <summary>
        /// Raised here only when the media fails to open, and then with the error text alone,
        /// unlike FFME, which reports its own log messages through it.
        /// </summary>
        public event EventHandler<MediaLogMessageEventArgs> MessageLogged;

        public event EventHandler<MediaOpeningEventArgs> MediaOpening;

        public MediaElement()
        {
            Content = _player;
            _player.MediaOpened += Player_MediaOpened;
            _player.MediaFailed += Player_MediaFailed;
            _player.MediaEnded += Player_MediaEnded;
            _positionTimer.Tick += (s, e) => UpdatePosition();
        }

        /// <summary>
        /// Stored but never read here, so setting it changes nothing, unlike FFME, where it decides
        /// what the element does once it is loaded.
        /// </summary>
        public MediaPlaybackState LoadedBehavior { get; set; } = MediaPlaybackState.Manual;

        /// <summary>
        /// Never read here, since the video is drawn by WPF's own element, unlike FFME, where these
        /// options steer its renderer.
        /// </summary>
        public RendererOptions RendererOptions { get; } = new RendererOptions();

        public TimeSpan Position
        {
            get => (TimeSpan)GetValue(PositionProperty);
            set => SetValue(PositionProperty, value);
        }

        public double Volume
        {
            get => (double)GetValue(VolumeProperty);
            set => SetValue(VolumeProperty, value);
        }

        public bool IsOpen { get => (bool)GetValue(IsOpenKey.DependencyProperty); private set => SetValue(IsOpenKey, value); }
        public bool IsOpening { get => (bool)GetValue(IsOpeningKey.DependencyProperty); private set => SetValue(IsOpeningKey, value); }
        public bool IsClosing { get => (bool)GetValue(IsClosingKey.DependencyProperty); private set => SetValue(IsClosingKey, value); }
        public bool IsChanging => (bool)GetValue(IsChangingKey.DependencyProperty);
        public bool IsPlaying { get => (bool)GetValue(IsPlayingKey.DependencyProperty); private set => SetValue(IsPlayingKey, value); }
        public bool HasMediaEnded { get => (bool)GetValue(HasMediaEndedKey.DependencyProperty); private set => SetValue(HasMediaEndedKey, value); }
        public bool HasVideo { get => (bool)GetValue(HasVideoKey.DependencyProperty); private set => SetValue(HasVideoKey, value); }
        public bool HasAudio { get => (bool)GetValue(HasAudioKey.DependencyProperty); private set => SetValue(HasAudioKey, value); }
        public bool CanPause { get => (bool)GetValue(CanPauseKey.DependencyProperty); private set => SetValue(CanPauseKey, value); }
        public bool IsSeekable { get => (bool)GetValue(IsSeekableKey.DependencyProperty); private set => SetValue(IsSeekableKey, value); }
        public TimeSpan PositionStep { get => (TimeSpan)GetValue(PositionStepKey.DependencyProperty); private set => SetValue(PositionStepKey, value); }
        public TimeSpan PlaybackStartTime { get => (TimeSpan)GetValue(PlaybackStartTimeKey.DependencyProperty); private set => SetValue(PlaybackStartTimeKey, value); }
        public TimeSpan PlaybackEndTime { get => (TimeSpan)GetValue(PlaybackEndTimeKey.DependencyProperty); private set => SetValue(PlaybackEndTimeKey, value); }

        /// <summary>
        /// Runs the action each time one of the named properties changes.
        /// </summary>
        public void WhenChanged(Action action, params string[] propertyNames)
        {
            StateChanged += name =>
            {
                if (propertyNames.Contains(name)) action();
            };
        }

        /// <summary>
        /// Opens the media paused; the task ends once it is open or has failed.
        /// </summary>
        public Task Open(Uri uri)
        {
            _opening?.TrySetResult(false);
            _opening = new TaskCompletionSource<bool>();
            IsOpening = true;
            HasMediaEnded = false;
            // Handlers get a fresh MediaOptions that nothing reads afterwards, so changes they
            // make to it have no effect here, unlike FFME, where they configure how the media is
            // opened.
            MediaOpening?.Invoke(this, new MediaOpeningEventArgs(new MediaInfo(uri.ToString()), new MediaOptions()));

            _player.Source = uri;
            // In manual mode WPF opens the media on the first Play or Pause.
            _player.Pause();
            return _opening.Task;
        }

        public Task Play()
        {
            if (IsOpen)
            {
                _player.Play();
                HasMediaEnded = false;
                IsPlaying = true;
                _positionTimer.Start();
            }

            return Task.CompletedTask;
        }

        public Task Pause()
        {
            if (IsOpen)
            {
                _player.Pause();
                IsPlaying = false;
                _positionTimer.Stop();
                UpdatePosition();
            }

            return Task.CompletedTask;
        }

        public Task Close()
        {
            IsClosing = true;
            _positionTimer.Stop();
            _player.Stop();
            _player.Close();
            _player.Source = null;
            _opening?.TrySetResult(false);
            IsOpening = false;
            IsPlaying = false;
            HasMediaEnded = false;
            IsOpen = false;
            HasVideo = HasAudio = CanPause = IsSeekable = false;
            PositionStep = PlaybackStartTime = PlaybackEndTime = TimeSpan.Zero;
            SetPosition(TimeSpan.Zero);
            IsClosing = false;
            return Task.CompletedTask;
        }

        private void Player_MediaOpened(object sender, RoutedEventArgs e)
        {
            var length = _player.NaturalDuration.HasTimeSpan ? _player.NaturalDuration.TimeSpan : TimeSpan.Zero;
            HasVideo = _player.HasVideo;
            HasAudio = _player.HasAudio;
            CanPause = _player.CanPause;
            IsSeekable = _player.NaturalDuration.HasTimeSpan;
            PlaybackStartTime = TimeSpan.Zero;
            PlaybackEndTime = length;
            // WPF reports no frame rate: one step is a second.
            PositionStep = TimeSpan.FromSeconds(1);
            UpdatePosition();
            IsOpening = false;
            IsOpen = true;
            _opening?.TrySetResult(true);
        }

        private void Player_MediaFailed(object sender, ExceptionRoutedEventArgs e)
        {
            MessageLogged?.Invoke(this, new MediaLogMessageEventArgs(e.ErrorException?.Message));
            _player.Source = null;
            IsOpening = false;
            IsOpen = false;
            _opening?.TrySetResult(false);
        }

        private void Player_MediaEnded(object sender, RoutedEventArgs e)
        {
            _positionTimer.Stop();
            UpdatePosition();
            IsPlaying = false;
            HasMediaEnded = true;
        }

        private void UpdatePosition() => SetPosition(_player.Position);

        /// <summary>
        /// Shows the played position without seeking.
        /// </summary>
        private void SetPosition(TimeSpan position)
        {
            _isUpdatingPosition = true;
            try
            {
                Position = position;
            }
            finally
            {
                _isUpdatingPosition = false;
            }
        }

        private static void OnPositionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (MediaElement)d;
            if (!element._isUpdatingPosition && element.IsOpen)
            {
                element._player.Position = (TimeSpan)e.NewValue;
            }

            element.StateChanged?.Invoke(e.Property.Name);
        }

        private static void OnVolumeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (MediaElement)d;
            element._player.Volume = (double)e.NewValue;
            element.StateChanged?.Invoke(e.Property.Name);
        }

        private static DependencyPropertyKey ReadOnly(string name, object defaultValue)
        {
            return DependencyProperty.RegisterReadOnly(name, defaultValue.GetType(), typeof(MediaElement),
                new PropertyMetadata(defaultValue, (d, e) => ((MediaElement)d).StateChanged?.Invoke(e.Property.Name)));
        }
    }
}
