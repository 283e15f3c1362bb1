/*
 * Wraps an audio player and a beat view model in a WPF control whose dependency properties let
 * XAML bind tempo, volume, time signature and count-in settings. Each setting lives in two places:
 * a dependency property on the control, and a value on the player or on the beat view model. A
 * property-changed callback pushes control-side changes outward, and the source's change events
 * pull values back in; both sides check for equality first, so a change does not bounce back and
 * forth. A subclass supplies the player through the protected AudioPlayer property, which rewires
 * event subscriptions and hands the player to both view models. Player events become virtual hooks
 * for subclasses, and play, pause, resume and stop are offered as methods and as commands, with
 * stop also run on unload.
 */
using Music.Audio2.SoundPlay.Tempo.Setting;
using Music.AudioBase;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Music.Audio2.Controls
{
    public class BeatAudioPlayerControlBase : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered with default 0, with a callback that writes new values to the player.
        /// Bindings set dependency properties through SetValue and skip the CLR wrapper below. So
        /// the callback, not the Tempo setter, is the path that runs for every change.
        /// </summary>
        public static readonly DependencyProperty TempoProperty
            = DependencyProperty.Register(
              nameof(Tempo),
                typeof(int),
                typeof(BeatAudioPlayerControlBase),
                    new PropertyMetadata(
                        0,
                        new PropertyChangedCallback(TempoPropertyChanged)));

        /// <summary>
        /// Volume is held as a percentage of the player's volume: a player volume of 0.5 shows here
        /// as 50, and the default is 0.0.
        /// </summary>
        public static readonly DependencyProperty VolumeProperty
            = DependencyProperty.Register(
              nameof(Volume),
                typeof(double),
                typeof(BeatAudioPlayerControlBase),
                    new PropertyMetadata(
                        0.0,
                        VolumePropertyChanged));

        /// <summary>
        /// The time signature and count-in properties from here on share one pattern. The callback
        /// writes the new value to the beat view model, and the view model's matching event copies
        /// its value back to the control.
        /// </summary>
        public static readonly DependencyProperty TimeSignatureNumeratorProperty
            = DependencyProperty.Register(
                nameof(TimeSignatureNumerator),
                typeof(int),
                typeof(BeatAudioPlayerControlBase),
                    new PropertyMetadata(
                        0,
                        TimeSignatureNumeratorPropertyChanged));

        public static readonly DependencyProperty TimeSignatureDenominatorProperty
            = DependencyProperty.Register(
            nameof(TimeSignatureDenominator),
                typeof(int),
                typeof(BeatAudioPlayerControlBase),
                    new PropertyMetadata(
                        0,
                        TimeSignatureDenominatorPropertyChanged));

        public static readonly DependencyProperty IsPreparedBeatEnableProperty
            = DependencyProperty.Register(
            nameof(IsPreparedBeatEnable),
                typeof(bool),
                typeof(BeatAudioPlayerControlBase),
                    new PropertyMetadata(
                        false,
                        IsPreparedBeatEnablePropertyChanged));

        public static readonly DependencyProperty PreparedCurrentValueProperty
            = DependencyProperty.Register(
            nameof(PreparedCurrentValue),
                typeof(int),
                typeof(BeatAudioPlayerControlBase),
                    new PropertyMetadata(
                        0,
                        PreparedCurrentValuePropertyChanged));

        public static readonly DependencyProperty PreparedBeatLoopTimesProperty
            = DependencyProperty.Register(
            nameof(PreparedBeatLoopTimes),
                typeof(int),
                typeof(BeatAudioPlayerControlBase),
                    new PropertyMetadata(
                        0,
                        PreparedBeatLoopTimesPropertyChanged));

        public static readonly DependencyProperty IsBeatEnableProperty
            = DependencyProperty.Register(
                nameof(IsBeatEnable),
                typeof(bool),
                typeof(BeatAudioPlayerControlBase),
                    new PropertyMetadata(
                        false,
                        IsBeatEnablePropertyChanged));

        /// <summary>
        /// Created with the control and kept for its lifetime. It holds the beat and count-in
        /// settings and the play command, and its initial values seed the dependency properties in
        /// the constructor.
        /// </summary>
        private BeatAudioPlayerViewModel BeatAudioPlayerViewModel { get; } = new BeatAudioPlayerViewModel();
        /// <summary>
        /// Supplies the pause and resume commands. Assigning the instance already held is ignored
        /// by the Equals check, so no notifications fire for it.
        /// </summary>
        private AudioPlayerViewModel AudioPlayerViewModel
        {
            get => _audioPlayerViewModel;
            set
            {
                if (Equals(_audioPlayerViewModel, value))
                {
                    return;
                }

                // The pause and resume commands are read from this view model. Raising their
                // names makes bindings fetch the new instances.
                _audioPlayerViewModel = value;
                this.OnPropertyChanged(nameof(PauseCommand));
                this.OnPropertyChanged(nameof(ResumeCommand));
                this.OnPropertyChanged(nameof(StopCommand));
                this.OnPropertyChanged(nameof(AudioPlayerViewModel));
            }
        }
        /// <summary>
        /// Backing field for AudioPlayer; it is null until a subclass assigns a player.
        /// </summary>
        private IAudioPlayer _audioPlayer;
        private AudioPlayerViewModel _audioPlayerViewModel = new AudioPlayerViewModel();

        /// <summary>
        /// The dependency properties are seeded before the view model's events are subscribed. Each
        /// seeding SetValue runs only its callback, which finds the view model already equal and
        /// writes nothing back. Tempo and Volume are not seeded here; they are copied from the
        /// player when one is assigned.
        /// </summary>
        public BeatAudioPlayerControlBase() : base()
        {
            IsBeatEnable = this.BeatAudioPlayerViewModel.IsBeatEnable;
            TimeSignatureNumerator = this.BeatAudioPlayerViewModel.TimeSignatureNumerator;
            TimeSignatureDenominator = this.BeatAudioPlayerViewModel.TimeSignatureDenominator;
            IsPreparedBeatEnable = this.BeatAudioPlayerViewModel.IsPreparedBeatEnable;
            PreparedCurrentValue = this.BeatAudioPlayerViewModel.PreparedCurrentValue;
            PreparedBeatLoopTimes = this.BeatAudioPlayerViewModel.PreparedBeatLoopTimes;

            this.BeatAudioPlayerViewModel.IsPreparedBeatEnableChanged += BeatAudioPlayer_IsPreparedBeatEnableChanged;
            this.BeatAudioPlayerViewModel.TimeSignatureDenominatorChanged += BeatAudioPlayer_TimeSignatureDenominatorChanged;
            this.BeatAudioPlayerViewModel.TimeSignatureNumeratorChanged += BeatAudioPlayer_TimeSignatureNumeratorChanged;
            this.BeatAudioPlayerViewModel.PreparedCurrentValueChanged += BeatAudioPlayer_PreparedCurrentValueChanged;
            this.BeatAudioPlayerViewModel.PreparedBeatLoopTimesChanged += BeatAudioPlayer_PreparedBeatLoopTimesChanged;
            this.BeatAudioPlayerViewModel.IsPreparedLastLoopChanged += BeatAudioPlayer_IsPreparedLastLoopChanged;
            this.BeatAudioPlayerViewModel.IsBeatEnableChanged += BeatAudioPlayer_IsBeatEnableChanged;

            // Only IsPreparing is taken from the general PropertyChanged event; the other beat
            // settings arrive through the dedicated events subscribed above.
            this.BeatAudioPlayerViewModel.PropertyChanged += BeatAudioPlayer_PropertyChanged;

            // Stop ends the count-in too, so it is open while the count-in runs.
            StopCommand = new WpfFrame.Commands.DelegateCommand(Stop, () => IsPreparing || AudioPlayer != null && AudioPlayer.CanStop)
                .ObservesProperty(() => IsPreparing).ObservesProperty(() => AudioPlayer.CanStop);

            this.Unloaded += BeatAudioPlayerControlBase_Unloaded;
        }

        /// <summary>
        /// Re-raises the view model's IsPreparing change under this control's own property name, so
        /// bindings to the control's IsPreparing update.
        /// </summary>
        private void BeatAudioPlayer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.BeatAudioPlayerViewModel.IsPreparing))
            {
                this.OnPropertyChanged(nameof(this.IsPreparing));
            }
        }

        /// <summary>
        /// Assigned by subclasses. Replacing the player first detaches every handler from the old
        /// one, so a discarded player no longer reaches this control. It then announces the
        /// properties read through the player and passes the player to both view models. For a
        /// non-null player, it also copies the player's state and attaches handlers.
        /// </summary>
        protected IAudioPlayer AudioPlayer
        {
            get => _audioPlayer;
            set
            {
                if (Equals(_audioPlayer, value))
                {
                    return;
                }

                if (_audioPlayer != null)
                {
                    _audioPlayer.TempoChanged -= AudioPlayer_TempoChanged;
                    _audioPlayer.VolumeChanged -= AudioPlayer_VolumeChanged;
                    _audioPlayer.IsProcessingCommandChanged -= AudioPlayer_IsProcessingCommandChanged;
                    _audioPlayer.PlayStarted -= AudioPlayer_PlayStarted;
                    _audioPlayer.Paused -= AudioPlayer_Paused;
                    _audioPlayer.Resumed -= AudioPlayer_Resumed;
                    _audioPlayer.Stopped -= AudioPlayer_Stopped;
                    _audioPlayer.PropertyChanged -= AudioPlayer_PropertyChanged;
                }

                _audioPlayer = value;
                this.OnPropertyChanged(nameof(CanChangeTempo));
                this.OnPropertyChanged(nameof(IsProcessingCommand));
                this.OnPropertyChanged(nameof(PlayState));
                this.OnPropertyChanged(nameof(AudioPlayer));

                // Both view models receive the same instance, so commands from either act on the
                // player this control observes.
                this.AudioPlayerViewModel.AudioPlayer = value;
                this.BeatAudioPlayerViewModel.AudioPlayer = value;

                if (_audioPlayer != null)
                {
                    // Tempo and Volume are copied before the handlers are attached. Setting Tempo
                    // runs its callback, which finds the new player already at that tempo and
                    // writes nothing back. Volume is converted to percent, so 0.8 becomes 80.
                    this.Tempo = _audioPlayer.Tempo;
                    this.Volume = _audioPlayer.Volume * 100;
                    _audioPlayer.TempoChanged += AudioPlayer_TempoChanged;
                    _audioPlayer.VolumeChanged += AudioPlayer_VolumeChanged;
                    _audioPlayer.IsProcessingCommandChanged += AudioPlayer_IsProcessingCommandChanged;
                    _audioPlayer.PlayStarted += AudioPlayer_PlayStarted;
                    _audioPlayer.Paused += AudioPlayer_Paused;
                    _audioPlayer.Resumed += AudioPlayer_Resumed;
                    _audioPlayer.Stopped += AudioPlayer_Stopped;
                    _audioPlayer.PropertyChanged += AudioPlayer_PropertyChanged;
                }
            }
        }


        /// <summary>
        /// Only CanChangeTempo and PlayStatus are forwarded. A PlayStatus change is re-raised as
        /// PlayState before the OnPlayStateChanged hook runs, so an override already sees the new
        /// state through PlayState.
        /// </summary>
        private void AudioPlayer_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IAudioPlayer.CanChangeTempo))
            {
                OnPropertyChanged(nameof(CanChangeTempo));
            }
            else if (e.PropertyName == nameof(IAudioPlayer.PlayStatus))
            {
                this.OnPropertyChanged(nameof(PlayState));
                OnPlayStateChanged();
            }
        }

        /// <summary>
        /// Starts through the beat view model rather than the player, so a count-in set up there
        /// can run before the audio.
        /// </summary>
        public Task PlayAsync()
        {
            return this.BeatAudioPlayerViewModel.PlayBeatAndAudioAsync();
        }

        /// <summary>
        /// Each player event is turned into one of the virtual hooks that follow; the base hooks do
        /// nothing, so subclasses override only what they need.
        /// </summary>
        private void AudioPlayer_PlayStarted(object sender, EventArgs e)
        {
            this.OnStartPlaying();
        }

        protected virtual void OnStartPlaying()
        { }

        /// <summary>
        /// Pause and Resume go straight to the player, Stop through the beat view model so that it
        /// ends the count-in too; all three do nothing while no player is set.
        /// </summary>
        public void Pause()
        {
            AudioPlayer?.Pause();
        }

        private void AudioPlayer_Paused(object sender, EventArgs e)
        {
            this.OnPaused();
        }

        protected virtual void OnPaused() { }

        public void Resume()
        {
            AudioPlayer?.Resume();
        }

        private void AudioPlayer_Resumed(object sender, EventArgs e)
        {
            this.Resumed();
        }

        protected virtual void Resumed() { }

        public void Stop()
        {
            if (AudioPlayer != null) { this.BeatAudioPlayerViewModel.StopBeatAndAudio(); }
        }

        private void AudioPlayer_Stopped(object sender, EventArgs e)
        {
            this.Stopped();
        }

        protected virtual void Stopped() { }

        /// <summary>
        /// CanChangeTempo, IsProcessingCommand and PlayState read the player on every access and
        /// keep no copy. Their notifications come from the player's events and from the AudioPlayer
        /// setter.
        /// </summary>
        public bool CanChangeTempo => AudioPlayer.CanChangeTempo;

        /// <summary>
        /// Runs when the player reports a tempo change. The check skips echoes of a change this
        /// control just pushed. When it does copy, the Tempo setter already calls OnTempoChanged
        /// and this handler then calls it again, so an override can run twice for one player
        /// change.
        /// </summary>
        private void AudioPlayer_TempoChanged(object sender, EventArgs e)
        {
            if (this.Tempo != AudioPlayer.Tempo)
            {
                Tempo = AudioPlayer.Tempo;
                OnTempoChanged();
            }
        }

        /// <summary>
        /// The setter calls OnTempoChanged and raises PropertyChanged only when the value differs,
        /// and only when code sets the property through this wrapper.
        /// </summary>
        public int Tempo
        {
            get => (int)GetValue(TempoProperty);
            set
            {
                if (Tempo == value)
                {
                    return;
                }

                SetValue(TempoProperty, value);

                OnTempoChanged();

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Pushes a tempo set on the control, by binding or by the setter, into the player.
        /// Example: the control sets 120 while the player is at 100, so 120 is written and the hook
        /// runs. If the player then reports 120, its handler finds the control equal and stops
        /// there.
        /// </summary>
        private static void TempoPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BeatAudioPlayerControlBase self)
            {
                if (e.NewValue is int tempo)
                {
                    if (self.AudioPlayer.Tempo != tempo)
                    {
                        self.AudioPlayer.Tempo = tempo;
                        self.OnTempoChanged();
                    }
                }
            }
        }

        protected virtual void OnTempoChanged()
        { }

        /// <summary>
        /// Compares in percent with a tolerance of 0.0001, so float rounding between the percent
        /// value and the player's float volume does not count as a change.
        /// </summary>
        private void AudioPlayer_VolumeChanged(object sender, EventArgs e)
        {
            if (Math.Abs(this.Volume - AudioPlayer.Volume * 100) > 0.0001)
            {
                Volume = AudioPlayer.Volume * 100;
            }
        }

        /// <summary>
        /// Unlike Tempo, the setter calls no virtual hook, so subclasses learn of volume changes
        /// only through PropertyChanged.
        /// </summary>
        public double Volume
        {
            get => (double)GetValue(VolumeProperty);
            set
            {
                if (Volume == value)
                {
                    return;
                }

                SetValue(VolumeProperty, value);

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Runs for every change of VolumeProperty, including the copy made by
        /// AudioPlayer_VolumeChanged. There the tolerance check finds the player already at that
        /// level and writes nothing.
        /// </summary>
        private static void VolumePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BeatAudioPlayerControlBase self)
            {
                if (e.NewValue is double volume)
                {
                    if (Math.Abs(self.AudioPlayer.Volume * 100 - volume) > 0.0001)
                    {
                        // Converts percent back to the player's scale, so 50 becomes 0.5f. The
                        // cast applies to volume before the division, so the division is done in
                        // float.
                        self.AudioPlayer.Volume = (float)volume / 100;
                    }
                }
            }
        }

        /// <summary>
        /// The player reports this through a dedicated event rather than PropertyChanged, so it is
        /// re-announced here by name.
        /// </summary>
        private void AudioPlayer_IsProcessingCommandChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged(nameof(this.IsProcessingCommand));
        }

        public bool IsProcessingCommand => AudioPlayer.IsProcessingCommand;

        public Music.AudioBase.Enum.PlayStatus PlayState => this.AudioPlayer.PlayStatus;

        protected virtual void OnPlayStateChanged() { }

        /// <summary>
        /// This handler and the other beat view model handlers copy a value only when it differs.
        /// The copy goes through the CLR setter, which raises PropertyChanged. Its callback then
        /// finds the view model already equal, so nothing is sent back.
        /// </summary>
        private void BeatAudioPlayer_TimeSignatureNumeratorChanged(object sender, EventArgs e)
        {
            if (this.TimeSignatureNumerator != this.BeatAudioPlayerViewModel.TimeSignatureNumerator)
            {
                this.TimeSignatureNumerator = this.BeatAudioPlayerViewModel.TimeSignatureNumerator;
            }
        }

        public int TimeSignatureNumerator
        {
            get => (int)GetValue(TimeSignatureNumeratorProperty);
            set
            {
                if (TimeSignatureNumerator == value)
                {
                    return;
                }

                SetValue(TimeSignatureNumeratorProperty, value);

                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Casts e.NewValue straight to int; WPF only accepts values of the registered type int for
        /// this property, so the cast holds.
        /// </summary>
        private static void TimeSignatureNumeratorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BeatAudioPlayerControlBase self)
            {
                if (self.BeatAudioPlayerViewModel.TimeSignatureNumerator != (int)e.NewValue)
                {
                    self.BeatAudioPlayerViewModel.TimeSignatureNumerator = (int)e.NewValue;
                }
            }
        }

        private void BeatAudioPlayer_TimeSignatureDenominatorChanged(object sender, EventArgs e)
        {
            if (this.TimeSignatureDenominator != this.BeatAudioPlayerViewModel.TimeSignatureDenominator)
            {
                this.TimeSignatureDenominator = this.BeatAudioPlayerViewModel.TimeSignatureDenominator;
            }
        }

        public int TimeSignatureDenominator
        {
            get => (int)GetValue(TimeSignatureDenominatorProperty);
            set
            {
                if (TimeSignatureDenominator == value)
                {
                    return;
                }

                SetValue(TimeSignatureDenominatorProperty, value);

                this.OnPropertyChanged();
            }
        }

        private static void TimeSignatureDenominatorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BeatAudioPlayerControlBase self)
            {
                if (self.BeatAudioPlayerViewModel.TimeSignatureDenominator != (int)e.NewValue)
                {
                    self.BeatAudioPlayerViewModel.TimeSignatureDenominator = (int)e.NewValue;
                }
            }
        }

        /// <summary>
        /// Read from the beat view model on each access; change notification arrives through
        /// BeatAudioPlayer_PropertyChanged.
        /// </summary>
        public bool IsPreparing => this.BeatAudioPlayerViewModel.IsPreparing;

        private void BeatAudioPlayer_IsPreparedBeatEnableChanged(object sender, EventArgs e)
        {
            if (this.IsPreparedBeatEnable != this.BeatAudioPlayerViewModel.IsPreparedBeatEnable)
            {
                this.IsPreparedBeatEnable = this.BeatAudioPlayerViewModel.IsPreparedBeatEnable;
            }
        }

        public bool IsPreparedBeatEnable
        {
            get => (bool)GetValue(IsPreparedBeatEnableProperty);
            set
            {
                if (IsPreparedBeatEnable == value)
                {
                    return;
                }

                SetValue(IsPreparedBeatEnableProperty, value);

                this.OnPropertyChanged();
            }
        }

        private static void IsPreparedBeatEnablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BeatAudioPlayerControlBase self)
            {
                if (e.NewValue is bool enable)
                {
                    if (self.BeatAudioPlayerViewModel.IsPreparedBeatEnable != enable)
                    {
                        self.BeatAudioPlayerViewModel.IsPreparedBeatEnable = enable;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other beat handlers, this one copies the value on the control's dispatcher
        /// thread, where a DependencyObject has to be set.
        /// </summary>
        private void BeatAudioPlayer_PreparedCurrentValueChanged(object sender, EventArgs e)
        {
            // Dispatcher.Invoke is synchronous: it blocks the raising thread until the copy is
            // done, and runs at once when already called on the control's thread.
            this.Dispatcher?.Invoke(() =>
            {
                if (this.PreparedCurrentValue != this.BeatAudioPlayerViewModel.PreparedCurrentValue)
                {
                    this.PreparedCurrentValue = this.BeatAudioPlayerViewModel.PreparedCurrentValue;
                }
            });
        }

        public int PreparedCurrentValue
        {
            get => (int)GetValue(PreparedCurrentValueProperty);
            set
            {
                if (PreparedCurrentValue == value)
                {
                    return;
                }

                SetValue(PreparedCurrentValueProperty, value);

                this.OnPropertyChanged();
            }
        }

        private static void PreparedCurrentValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BeatAudioPlayerControlBase self)
            {
                if (self.BeatAudioPlayerViewModel.PreparedCurrentValue != (int)e.NewValue)
                {
                    self.BeatAudioPlayerViewModel.PreparedCurrentValue = (int)e.NewValue;
                }
            }
        }

        /// <summary>
        /// Same copy-if-different step as the other beat handlers, here for the count-in loop
        /// count.
        /// </summary>
        private void BeatAudioPlayer_PreparedBeatLoopTimesChanged(object sender, EventArgs e)
        {
            if (this.PreparedBeatLoopTimes != this.BeatAudioPlayerViewModel.PreparedBeatLoopTimes)
            {
                this.PreparedBeatLoopTimes = this.BeatAudioPlayerViewModel.PreparedBeatLoopTimes;
            }
        }

        public int PreparedBeatLoopTimes
        {
            get => (int)GetValue(PreparedBeatLoopTimesProperty);
            set
            {
                if (PreparedBeatLoopTimes == value)
                {
                    return;
                }

                SetValue(PreparedBeatLoopTimesProperty, value);

                this.OnPropertyChanged();
            }
        }

        private static void PreparedBeatLoopTimesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BeatAudioPlayerControlBase self)
            {
                if (self.BeatAudioPlayerViewModel.PreparedBeatLoopTimes != (int)e.NewValue)
                {
                    self.BeatAudioPlayerViewModel.PreparedBeatLoopTimes = (int)e.NewValue;
                }
            }
        }

        /// <summary>
        /// IsPreparedLastLoop has no dependency property. It is read from the view model and only
        /// announced here, so it can be bound one way but not set.
        /// </summary>
        private void BeatAudioPlayer_IsPreparedLastLoopChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged(nameof(this.IsPreparedLastLoop));
        }

        public bool IsPreparedLastLoop => this.BeatAudioPlayerViewModel.IsPreparedLastLoop;

        /// <summary>
        /// Keeps IsBeatEnable in step when the view model changes it; the setter's callback then
        /// finds the view model equal and sends nothing back.
        /// </summary>
        private void BeatAudioPlayer_IsBeatEnableChanged(object sender, EventArgs e)
        {
            if (this.IsBeatEnable != this.BeatAudioPlayerViewModel.IsBeatEnable)
            {
                this.IsBeatEnable = this.BeatAudioPlayerViewModel.IsBeatEnable;
            }
        }

        public bool IsBeatEnable
        {
            get => (bool)GetValue(IsBeatEnableProperty);
            set
            {
                if (IsBeatEnable == value)
                {
                    return;
                }

                SetValue(IsBeatEnableProperty, value);

                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Writes a beat enable flag set on the control into the view model only when it differs,
        /// which ends the round trip started by BeatAudioPlayer_IsBeatEnableChanged.
        /// </summary>
        private static void IsBeatEnablePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is BeatAudioPlayerControlBase self)
            {
                if (e.NewValue is bool enable)
                {
                    if (self.BeatAudioPlayerViewModel.IsBeatEnable != enable)
                    {
                        self.BeatAudioPlayerViewModel.IsBeatEnable = enable;
                    }
                }
            }
        }

        /// <summary>
        /// PlayCommand comes from the beat view model and StopCommand calls Stop; both cover the
        /// count-in. Pause and Resume come from AudioPlayerViewModel and are re-announced when it
        /// changes.
        /// </summary>
        public WpfFrame.Commands.DelegateCommand PlayCommand => this.BeatAudioPlayerViewModel.PlayBeatAndAudioAsyncCommand;
        public WpfFrame.Commands.DelegateCommand PauseCommand => this.AudioPlayerViewModel.PauseCommand;
        public WpfFrame.Commands.DelegateCommand ResumeCommand => this.AudioPlayerViewModel.ResumeCommand;
        /// <summary>
        /// Built once in the constructor, so unlike the other commands it stays the same instance
        /// for the control's lifetime.
        /// </summary>
        public WpfFrame.Commands.DelegateCommand StopCommand { get; }

        /// <summary>
        /// When the control is unloaded, this stops playback and the count-in, but only if
        /// StopCommand reports it can execute.
        /// </summary>
        private void BeatAudioPlayerControlBase_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.StopCommand.CanExecute())
            {
                this.StopCommand.Execute();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised for the CLR properties of this control; CallerMemberName fills in the calling
        /// property's name when none is passed, as in the setters above.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
