/*
 * Runs a recording alongside beat-and-audio playback. The start command only asks the player to
 * play. Recording begins in the player's PlayStarted handler and ends in its Stopped handler or in
 * StopAudioAndRecord. The BeatAudioPlayerViewModel setter and the AudioPlayerChanged handler keep
 * those two handlers attached to whichever player is current, so replacing the view model or its
 * player moves the subscriptions. Derived classes supply the player view model in their
 * constructors. Dispose clears it to detach every handler and then disposes the recorder.
 */
namespace Music.Audio2.Controls;

using Music.Audio2.Controls.Record;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using AudioBase;
using AudioBase.Enum;
using Midi.Extensions;
using WpfFrame;
using WpfFrame.Commands;

public class BeatAudioPlayerAndRecordViewModel : NotificationObject, IDisposable
{
    /// <summary>
    /// The recorder is created with SaveRecordFile set to true. The Recorder setter raises a change
    /// notification only when a different instance is assigned.
    /// </summary>
    private RecordWasapiCore _recorder = new()
    {
        SaveRecordFile = true,
    };

    /// <summary>
    /// 录音记录器
    /// </summary>
    public RecordWasapiCore Recorder
    {
        get => _recorder;
        protected set
        {
            if (Equals(_recorder, value))
            {
                return;
            }

            _recorder = value;
            OnPropertyChanged();
        }
    }

    private BeatAudioPlayerViewModel _beatAudioPlayerViewModel;

    public BeatAudioPlayerViewModel BeatAudioPlayerViewModel
    {
        get => _beatAudioPlayerViewModel;
        set
        {
            if (Equals(_beatAudioPlayerViewModel, value))
                return;
            // The AudioPlayerChanged handler and the PlayStarted and Stopped handlers on its
            // current player are detached from the old view model here.
            if (_beatAudioPlayerViewModel != null)
            {
                _beatAudioPlayerViewModel.AudioPlayerChanged -=
                    _beatAudioPlayerViewModel_AudioPlayerChanged;
                if (_beatAudioPlayerViewModel.AudioPlayer != null)
                {
                    _beatAudioPlayerViewModel.AudioPlayer.PlayStarted -= AudioPlayer_PlayStarted;
                    _beatAudioPlayerViewModel.AudioPlayer.Stopped -= AudioPlayer_Stopped;
                }
            }
            _beatAudioPlayerViewModel = value;
            OnPropertyChanged(nameof(BeatAudioPlayerViewModel));
            // Handlers go onto the new player only after the old ones were removed and the change
            // was announced. A null view model or a null player leaves nothing attached.
            if (_beatAudioPlayerViewModel?.AudioPlayer != null)
            {
                _beatAudioPlayerViewModel.AudioPlayer.PlayStarted += AudioPlayer_PlayStarted;
                _beatAudioPlayerViewModel.AudioPlayer.Stopped += AudioPlayer_Stopped;
            }
            // Listening for AudioPlayerChanged lets the handler below move PlayStarted and Stopped
            // when the view model later replaces its player.
            if (_beatAudioPlayerViewModel != null)
            {
                _beatAudioPlayerViewModel.AudioPlayerChanged +=
                    _beatAudioPlayerViewModel_AudioPlayerChanged;
            }
        }
    }

    /// <summary>
    /// Moves the two playback handlers from the replaced player to the new one. Either side may be
    /// null, for example when a player is first assigned or is removed.
    /// </summary>
    private void _beatAudioPlayerViewModel_AudioPlayerChanged(object sender,
        PropertyChangedArgs<IAudioPlayer> e)
    {
        if (e.OldValue != null)
        {
            e.OldValue.PlayStarted -= AudioPlayer_PlayStarted;
            e.OldValue.Stopped -= AudioPlayer_Stopped;
        }

        if (e.NewValue != null)
        {
            e.NewValue.PlayStarted += AudioPlayer_PlayStarted;
            e.NewValue.Stopped += AudioPlayer_Stopped;
        }
    }

    public BeatAudioPlayerAndRecordViewModel()
    {
        // Commands are built in this base constructor, before a derived constructor assigns
        // BeatAudioPlayerViewModel. Their conditions read it only when they are evaluated.
        InitCommands();
    }
        #region Command

        private DelegateCommand startAudioAndRecordCommand;

        public DelegateCommand StartAudioAndRecordCommand
        {
            get => startAudioAndRecordCommand;
            protected set
            {
                if (Equals(startAudioAndRecordCommand, value)) return;
                startAudioAndRecordCommand = value;
                OnPropertyChanged(nameof(StartAudioAndRecordCommand));
            }
        }

        private DelegateCommand stopAudioAndRecordCommand;

        public DelegateCommand StopAudioAndRecordCommand
        {
            get => stopAudioAndRecordCommand;
            protected set
            {
                if (Equals(stopAudioAndRecordCommand, value)) return;
                stopAudioAndRecordCommand = value;
                OnPropertyChanged(nameof(StopAudioAndRecordCommand));
            }
        }

        private void InitCommands()
        {
            // Start is enabled only when AllowedToStart is true, the player view model is not
            // preparing, nothing is being recorded, and the player is in the Init or Stopped
            // state. For example, a player that is playing, or an active recording, keeps it
            // disabled. The ObservesProperty calls name the properties this condition depends on.
            StartAudioAndRecordCommand = new DelegateCommand(
                    async () => await StartAudioAndRecordAsync(),
                    () => AllowedToStart &&
                          !BeatAudioPlayerViewModel.IsPreparing &&
                          !Recorder.IsRecording &&
                          (BeatAudioPlayerViewModel.AudioPlayer.PlayStatus == PlayStatus.Init ||
                           BeatAudioPlayerViewModel.AudioPlayer.PlayStatus == PlayStatus.Stopped))
                .ObservesProperty(() => this.AllowedToStart)
                .ObservesProperty(() => Recorder.IsRecording)
                .ObservesProperty(() => BeatAudioPlayerViewModel.IsPreparing)
                .ObservesProperty(() => BeatAudioPlayerViewModel.AudioPlayer.PlayStatus);

            // Whether Stop is available follows the current player's CanStop.
            StopAudioAndRecordCommand = new DelegateCommand(
                    StopAudioAndRecord)
                .ObservesCanExecute(() => BeatAudioPlayerViewModel.AudioPlayer.CanStop);
        }
        #endregion

        /// <summary>
        /// Set from outside, it gates only the start command and not stopping.
        /// </summary>
        private bool allowedToStart;

        /// <summary>
        /// 是否允许开始录制
        /// </summary>
        public bool AllowedToStart
        {
            get => allowedToStart;
            set
            {
                if (allowedToStart == value) return;
                allowedToStart = value;
                OnPropertyChanged(nameof(AllowedToStart));
            }
        }

        /// <summary>
        /// Filled in when playback starts, from the player's tempo-adjusted length in milliseconds.
        /// </summary>
        private TimeSpan recordTimeLength;

        /// <summary>
        /// 自动录制的 总时长
        /// </summary>
        public TimeSpan RecordTimeLength
        {
            get => recordTimeLength;
            protected set
            {
                if (TimeSpan.Equals(recordTimeLength, value)) return;
                recordTimeLength = value;
                OnPropertyChanged(nameof(RecordTimeLength));
            }
        }

        /// <summary>
        /// Virtual so that derived view models can change how playback starts. Recording does not
        /// begin here but when the player raises PlayStarted.
        /// </summary>
        protected virtual async Task StartAudioAndRecordAsync()
        {
            await BeatAudioPlayerViewModel.PlayBeatAndAudioAsync();
        }

        /// <summary>
        /// Runs when the player actually starts: it stores the expected length and starts the
        /// recorder. If either step throws, playback and any recording are stopped before the
        /// exception is rethrown, so a failed start does not leave audio playing without a
        /// recording.
        /// </summary>
        private void AudioPlayer_PlayStarted(object sender, EventArgs e)
        {
            try
            {
                RecordTimeLength = TimeSpan.FromMilliseconds(BeatAudioPlayerViewModel.AudioPlayer
                    .GetLengthInMillisecondsWithTempo());
                Recorder.StartRecord("", 16000);
            }
            catch
            {
                StopAudioAndRecord();
                throw;
            }
        }

        /// <summary>
        /// Stops the player first. It then stops the recorder only if it is recording, so a call
        /// when nothing is being recorded, as from the catch above, makes no stop call on the
        /// recorder.
        /// </summary>
        public void StopAudioAndRecord()
        {
            BeatAudioPlayerViewModel.StopBeatAndAudio();
            if (Recorder.IsRecording)
            {
                Recorder.StopRecord();
            }
        }

        /// <summary>
        /// Ends the recording each time the current player raises Stopped.
        /// </summary>
        private void AudioPlayer_Stopped(object sender, EventArgs e)
        {
            Recorder.StopRecord();
        }

        public void Dispose()
        {
            // Setting null detaches the handlers from the player view model and its player.
            BeatAudioPlayerViewModel = null;
            Recorder?.Dispose();
        }
}
