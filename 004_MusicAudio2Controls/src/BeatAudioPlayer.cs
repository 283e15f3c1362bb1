/*
 * Couples an audio player with two metronome beats: a count-in beat that plays a set number of
 * loops before the audio starts, and a main beat that runs alongside the audio.
 * PlayBeatAndAudioAsync copies the time signature, device and the audio player's tempo onto both
 * beats, awaits the count-in if it is enabled, and then starts the audio and the main beat. After
 * that, status changes from the audio player drive the beats: playing resumes, pausing pauses, and
 * stop or ready states stop both beats. Each count-in hit updates PreparedCurrentValue and
 * IsPreparedLastLoop. Setters raise notifications only when the value really changes.
 */
using Music.AudioBase;
using Music.AudioBase.Enum;
using Music.MetronomeModule.Metronome;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Music.Audio2.Controls
{
    public class BeatAudioPlayer : INotifyPropertyChanged, IDisposable
    {
        #region AudioPlayer

        private IAudioPlayer _audioPlayer;
        public event EventHandler<PropertyChangedArgs<IAudioPlayer>> AudioPlayerChanged;
        public IAudioPlayer AudioPlayer
        {
            get { return _audioPlayer; }
            set
            {
                // The static Equals treats two nulls as equal, so assigning null over null does
                // nothing.
                if (Equals(_audioPlayer, value)) { return; }
                var oldValue = _audioPlayer;

                // Detaching from the old player first keeps its status changes from driving this
                // instance's beats after the swap.
                if (oldValue != null) { oldValue.PlayStatusChanged -= AudioPlayer_PlayStatusChanged; }
                _audioPlayer = value;
                OnPropertyChanged();
                if (_audioPlayer != null) { _audioPlayer.PlayStatusChanged += AudioPlayer_PlayStatusChanged; }

                OnAudioPlayerChanged(oldValue, _audioPlayer);
                AudioPlayerChanged?.Invoke(this, new PropertyChangedArgs<IAudioPlayer> { OldValue = oldValue, NewValue = _audioPlayer });
            }
        }


        /// <summary>
        /// Subclass hook, called after the new player is stored and subscribed but before
        /// AudioPlayerChanged is raised.
        /// </summary>
        protected virtual void OnAudioPlayerChanged(IAudioPlayer oldAudioPlayer, IAudioPlayer newAudioPlayer)
        { }

        private void AudioPlayer_PlayStatusChanged(object sender, EventArgs e)
        {
            // Reads the status from the current AudioPlayer rather than the sender. NoAudioFile
            // leaves both beats as they are, and a status outside the listed values throws.
            switch (AudioPlayer.PlayStatus)
            {

                case PlayStatus.Playing:
                    MusicBeat.Resume();
                    break;
                case PlayStatus.Pausing:
                    MusicBeat.Pause();
                    break;
                case PlayStatus.Stopping:
                case PlayStatus.Stopped:
                case PlayStatus.Ready:
                    MusicBeat.Stop();
                    PreparedBeat.Stop();
                    break;
                case PlayStatus.NoAudioFile:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        #endregion

        #region TimeSignature

        /// <summary>
        /// The time signature is copied onto the beats only in PlayBeatAndAudioAsync, so changing
        /// it while playing does not alter running beats.
        /// </summary>
        private int _timeSignatureNumerator = 4;
        private int _timeSignatureDenominator = 4;
        #endregion

        #region PreparedBeat
        /// <summary>
        /// The 4/4 values here are overwritten from the time signature properties on every start.
        /// </summary>
        public MusicBeat PreparedBeat { get; } = new MusicBeat()
        {
            Numerator = 4,
            Denominator = 4,
        };

        /// <summary>
        /// Reset to 1 at each start, then set from the Counting of each count-in hit.
        /// </summary>
        private int _preparedCurrentValue = 2;
        private int _preparedBeatLoopTimes = 2;
        private bool _isPreparedBeatEnable = true;
        #endregion

        #region MusicBeat

        public MusicBeat MusicBeat { get; } = new MusicBeat()
        {
            Numerator = 4,
            Denominator = 4,
        };

        public BeatAudioPlayer()
        {
            // Hits of the count-in are the only source for PreparedCurrentValue and
            // IsPreparedLastLoop.
            PreparedBeat.HitBeatEvent += PreparedBeat_HitBeatEvent;
        }
        #endregion

        /// <summary>
        /// Applied to both beats only when playback starts.
        /// </summary>
        public Guid DeviceGuid
        {
            get { return _deviceGuid; }
            set
            {
                if (_deviceGuid == value) { return; }
                _deviceGuid = value;
                OnPropertyChanged();
            }
        }

        #region TimeSignatureNumerator

        public event EventHandler TimeSignatureNumeratorChanged;

        public int TimeSignatureNumerator
        {
            get { return _timeSignatureNumerator; }
            set
            {
                if (_timeSignatureNumerator != value)
                {
                    _timeSignatureNumerator = value;
                    OnPropertyChanged();
                    TimeSignatureNumeratorChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        #region TimeSignatureDenominator

        public event EventHandler TimeSignatureDenominatorChanged;
        public int TimeSignatureDenominator
        {
            get { return _timeSignatureDenominator; }
            set
            {
                if (_timeSignatureDenominator != value)
                {
                    _timeSignatureDenominator = value;
                    OnPropertyChanged();
                    TimeSignatureDenominatorChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        public event EventHandler PreparedCurrentValueChanged;

        public int PreparedCurrentValue
        {
            get { return _preparedCurrentValue; }
            set
            {
                if (_preparedCurrentValue != value)
                {
                    _preparedCurrentValue = value;
                    OnPropertyChanged();
                    PreparedCurrentValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler PreparedBeatLoopTimesChanged;
        public int PreparedBeatLoopTimes
        {
            get { return _preparedBeatLoopTimes; }
            set
            {
                if (_preparedBeatLoopTimes != value)
                {
                    _preparedBeatLoopTimes = value;
                    OnPropertyChanged();
                    PreparedBeatLoopTimesChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Also serves as the cancel flag: StopBeatAndAudio clears it, and the start method checks
        /// it after the count-in.
        /// </summary>
        private bool _isPreparing;
        /// <summary>
        /// 指示PreparedBeat是否正在播放
        /// </summary>
        public bool IsPreparing
        {
            get { return _isPreparing; }
            private set
            {
                if (_isPreparing == value) { return; }
                _isPreparing = value;
                OnPropertyChanged();
            }
        }


        public event EventHandler IsPreparedLastLoopChanged;

        private bool _isPreparedLastLoop;
        /// <summary>
        /// 指示当前是否正在播放PreparedBeat最后一次提示循环
        /// </summary>
        public bool IsPreparedLastLoop
        {
            get { return _isPreparedLastLoop; }
            private set
            {
                if (_isPreparedLastLoop != value)
                {
                    _isPreparedLastLoop = value;
                    OnPropertyChanged();
                    IsPreparedLastLoopChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler IsPreparedBeatEnableChanged;

        /// <summary>
        /// 指示是否启用预备拍
        /// </summary>
        public bool IsPreparedBeatEnable
        {
            get { return _isPreparedBeatEnable; }
            set {
                if (_isPreparedBeatEnable == value) { return; }
                _isPreparedBeatEnable = value;
                OnPropertyChanged();
                IsPreparedBeatEnableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void PreparedBeat_HitBeatEvent(object sender, HitBeatEventArgs e)
        {
            // With PreparedBeatLoopTimes = 2, a hit with Times 1 gives false and a hit with Times
            // 2 gives true; a hit with Counting 3 sets PreparedCurrentValue to 3.
            IsPreparedLastLoop = e.Times == PreparedBeatLoopTimes;
            PreparedCurrentValue = e.Counting;
        }

        public event EventHandler IsBeatEnableChanged;

        private bool _isBeatEnable;
        private Guid _deviceGuid;

        /// <summary>
        /// 是否启用大节拍
        /// </summary>
        public bool IsBeatEnable
        {
            get { return _isBeatEnable; }
            set
            {
                if (_isBeatEnable != value)
                {
                    _isBeatEnable = value;
                    OnPropertyChanged();
                    // Muting rather than stopping lets the main beat be silenced or restored while
                    // it keeps running.
                    MusicBeat.IsMute = !_isBeatEnable;
                    IsBeatEnableChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Raised after both beats are configured, before the count-in or the audio starts.
        /// </summary>
        public event EventHandler Stared;

        public async Task PlayBeatAndAudioAsync()
        {
            // The audio player is required because its tempo sets both beats and it is started at
            // the end.
            if (AudioPlayer == null) { throw new ApplicationException("没有设置可用的 AudioPlayer"); }

            MusicBeat.IsMute = !IsBeatEnable;
            MusicBeat.Numerator = TimeSignatureNumerator;
            MusicBeat.Denominator = TimeSignatureDenominator;
            MusicBeat.Tempo = _audioPlayer.Tempo;
            // With int.MaxValue the main beat keeps going until it is stopped or paused through
            // the audio player's status.
            MusicBeat.BeatTimes = int.MaxValue;
            MusicBeat.DeviceGuid = DeviceGuid;

            PreparedCurrentValue = 1;
            // The count-in plays exactly PreparedBeatLoopTimes loops, which is what the last-loop
            // check in the hit handler compares against.
            PreparedBeat.BeatTimes = PreparedBeatLoopTimes;
            PreparedBeat.Numerator = TimeSignatureNumerator;
            PreparedBeat.Denominator = TimeSignatureDenominator;
            PreparedBeat.DeviceGuid = DeviceGuid;
            IsPreparedLastLoop = false;
            PreparedBeat.Tempo = _audioPlayer.Tempo;

            Stared?.Invoke(this, EventArgs.Empty);

            if (IsPreparedBeatEnable)
            {
                IsPreparing = true;
                // Completes when the count-in finishes or is stopped. Hit events update the
                // count-in values while this is awaited.
                await PreparedBeat.PlayAsync();
                // StopBeatAndAudio during the count-in ends the start here.
                if (!IsPreparing) { return; }
                IsPreparing = false;
            }

            // Audio and main beat start one after the other with no await between them. If the
            // count-in is disabled they start right after Stared.
            AudioPlayer.Play();
            MusicBeat.Play();
        }

        public virtual void StopBeatAndAudio()
        {
            // The count-in is stopped only while it is running, and then the audio does not start.
            // The main beat and the audio are always stopped.
            if (IsPreparing) { PreparedBeat.Stop(); IsPreparing = false; }
            // The main beat and the audio are stopped even if they were never started.
            MusicBeat.Stop();
            AudioPlayer.Stop();
        }
        /// <summary>
        /// Disposes both beats and detaches from the audio player's status event. The audio player
        /// itself is not disposed here, because it is assigned from outside.
        /// </summary>
        public virtual void Dispose()
        {
            PreparedBeat?.Dispose();
            MusicBeat?.Dispose();
            if (_audioPlayer != null) { _audioPlayer.PlayStatusChanged -= AudioPlayer_PlayStatusChanged; }
        }

        /// <summary>
        /// OnPropertyChanged takes the setter's property name through CallerMemberName, so setters
        /// call it with no argument.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// 触发PropertyChanged事件
        /// </summary>
        /// <param name="propertyName">属性名称</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName)); }
    }
}
