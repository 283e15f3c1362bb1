/*
 * Plays a MIDI file. Setting MidiFile loads a MidiSequence and a MidiSequenceProvider and adopts
 * the file's tempo. Play attaches a MeltySynth synthesizer built from the shared SoundFont cache
 * to the provider and opens a WaveOutEvent that pulls samples from it. Tempo, Volume, the loop
 * window and the per-track gains are pushed into the provider by UpdateProvider whenever one of
 * them changes. Play, Pause, Resume and Stop run through CheckIsProcessingCommandAndDoAction,
 * which refuses a command while another is running. Output_PlaybackStopped tells the end of the
 * file apart from the player's own stops through _stopRequested. ExportMidi2WavOrMp3 renders with
 * a separate sequence, provider and synthesizer.
 */
namespace Music.Audio2.SoundPlay
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using Music.AudioBase;
    using Music.AudioBase.Enum;
    using Music.Audio2.SoundPlay.Tempo.Setting;
    using NAudio.Wave;

    /// <summary>
    /// MIDI 播放器: plays a .mid file through the first SoundFont of SoundFontLibrary whose file
    /// exists (MeltySynth), on the default output device (NAudio WaveOutEvent). Track 0 is the
    /// melody, the other tracks the accompaniment. The loop window (LoopStartPos/LoopEndPos) is in
    /// MIDI ticks; LoopEndPos -1 and LoopStartPos 0 play the file once.
    /// Status: Uninited until a file is set, Stopped when one is set or playback stops or ends,
    /// Playing, Pausing, and NoAudioFile when the file is cleared.
    /// </summary>
    public class InnerMidiPlayer : IAudioFilePlayer, IMidiController, IMultiTrackController
    {
        /// <summary>
        /// Shared by all players and keyed by path ignoring case. The Lazy wrapper means a file is
        /// parsed once even when several players ask for it at the same time.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Lazy<MeltySynth.SoundFont>> SoundFonts =
            new ConcurrentDictionary<string, Lazy<MeltySynth.SoundFont>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Held for the whole length of a command. See CheckIsProcessingCommandAndDoAction.
        /// </summary>
        private readonly object _workingLock = new object();
        private string _currentWorkingName;
        private string _midiFile;
        private MidiSequence _sequence;
        private MidiSequenceProvider _provider;
        private MeltySynth.Synthesizer _synthesizer;
        private IWavePlayer _output;
        /// <summary>
        /// Set by CloseOutput so that the PlaybackStopped raised by the player's own stop is not
        /// taken as the end of the file.
        /// </summary>
        private bool _stopRequested;

        #region 文件

        public IReadOnlyList<string> SupportedFileTypes { get; } = new List<string> { "mid" };

        public event EventHandler AudioFileChanged;

        public string AudioFile
        {
            get => MidiFile;
            set => MidiFile = value;
        }

        /// <summary>
        /// The MIDI file played; setting it reads the file and takes the file's tempo as Tempo.
        /// </summary>
        protected string MidiFile
        {
            get => _midiFile;
            set
            {
                // Assigning the same path again does not reload it, even if the file changed on
                // disk.
                if (_midiFile == value) return;
                // The old output is closed before the provider it reads from is dropped.
                if (PlayStatus == PlayStatus.Playing || PlayStatus == PlayStatus.Pausing) Stop();

                _midiFile = value;
                // If the file does not exist yet, these stay null, and Play loads the file once it
                // exists.
                _sequence = null;
                _provider = null;
                if (!string.IsNullOrWhiteSpace(value) && File.Exists(value))
                {
                    Load();
                }

                // A non-empty path gives Stopped even when the file is missing. Only an empty path
                // gives NoAudioFile.
                PlayStatus = string.IsNullOrWhiteSpace(value) ? PlayStatus.NoAudioFile : PlayStatus.Stopped;
                OnPropertyChanged(nameof(CountOfChannels));
                OnPropertyChanged(nameof(MidiFile));
                OnPropertyChanged(nameof(AudioFile));
                AudioFileChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Load()
        {
            _sequence = new MidiSequence(_midiFile);
            _provider = new MidiSequenceProvider(_sequence);
            // The Tempo setter returns early when the file's tempo equals the current one. The
            // UpdateProvider call below therefore still configures the new provider in that case.
            Tempo = _sequence.Tempo;
            UpdateProvider();
        }

        #endregion

        #region 速度 音量

        public event EventHandler TempoChanged;

        public bool CanChangeTempo => PlayStatus != PlayStatus.Playing && PlayStatus != PlayStatus.Pausing;

        private int _tempo = 120;

        /// <summary>
        /// 曲速(每分钟拍数); the file plays at Tempo / the file's own tempo times its speed.
        /// </summary>
        public int Tempo
        {
            get => _tempo;
            set
            {
                if (_tempo == value) return;
                _tempo = value;
                UpdateProvider();
                OnPropertyChanged();
                TempoChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private double Speed => TempoSetting.GetSpeed(Tempo, _sequence?.Tempo ?? 0);

        public event EventHandler VolumeChanged;

        private float _volume = 1;

        public float Volume
        {
            get => _volume;
            set
            {
                // The tolerance keeps tiny float differences from re-applying and re-notifying the
                // volume.
                if (Math.Abs(_volume - value) < 0.0001) return;
                _volume = value;
                UpdateProvider();
                OnPropertyChanged();
                VolumeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region 循环

        private long _loopStartPos;

        /// <summary>
        /// 循环开始位置(MIDI刻)
        /// </summary>
        public long LoopStartPos
        {
            get => _loopStartPos;
            set
            {
                if (_loopStartPos == value) return;
                _loopStartPos = value;
                UpdateProvider();
                OnPropertyChanged();
            }
        }

        private long _loopEndPos = -1;

        /// <summary>
        /// 循环结束位置(MIDI刻), -1: the end of the file
        /// </summary>
        public long LoopEndPos
        {
            get => _loopEndPos;
            set
            {
                if (_loopEndPos == value) return;
                _loopEndPos = value;
                UpdateProvider();
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The defaults, LoopStartPos 0 and LoopEndPos -1, mean no loop. Any other start, or any
        /// end ≥ 0, turns the loop on.
        /// </summary>
        private bool IsLoopSet => LoopStartPos > 0 || LoopEndPos >= 0;

        #endregion

        #region 音轨

        public int CountOfChannels => _sequence?.TrackCount ?? 0;

        private List<TrackVolume> _trackVolumes = new List<TrackVolume>();

        public List<TrackVolume> TrackVolumes
        {
            get => _trackVolumes;
            set
            {
                // Lists compare by reference here. Assigning the same list after changing its
                // items does nothing, so call ApplyTrackVolumes instead.
                if (Equals(_trackVolumes, value)) return;
                // A null list becomes empty, which gives every enabled track gain 1.
                _trackVolumes = value ?? new List<TrackVolume>();
                ApplyTrackVolumes();
                OnPropertyChanged();
            }
        }

        public event EventHandler MelodyEnableChanged;

        public bool CanChangeMelodyEnable => true;

        private bool _isMelodyEnable = true;

        public bool IsMelodyEnable
        {
            get => _isMelodyEnable;
            set
            {
                if (_isMelodyEnable == value) return;
                _isMelodyEnable = value;
                ApplyTrackVolumes();
                OnPropertyChanged();
                MelodyEnableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler AccompanyEnableChanged;

        public bool CanChangeAccompanyEnable => true;

        private bool _isAccompanyEnable = true;

        public bool IsAccompanyEnable
        {
            get => _isAccompanyEnable;
            set
            {
                if (_isAccompanyEnable == value) return;
                _isAccompanyEnable = value;
                ApplyTrackVolumes();
                OnPropertyChanged();
                AccompanyEnableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Hands TrackVolumes and the melody/accompaniment switches to the playing sound.
        /// </summary>
        public void ApplyTrackVolumes()
        {
            if (_provider != null) _provider.TrackGains = GetTrackGains(CountOfChannels);
        }

        private float[] GetTrackGains(int trackCount)
        {
            return Enumerable.Range(0, trackCount).Select(track =>
            {
                // Track 0 follows the melody switch. Every other track follows the accompaniment
                // switch.
                var enabled = track == 0 ? IsMelodyEnable : IsAccompanyEnable;
                var trackVolume = TrackVolumes.FirstOrDefault(v => v.TrackIndex == track);
                // For example, with 3 tracks, the melody off and TrackVolumes holding only
                // {TrackIndex 2, Volume 0.5}, the gains are [0, 1, 0.5].
                return enabled ? trackVolume?.Volume ?? 1f : 0f;
            }).ToArray();
        }

        private void UpdateProvider()
        {
            if (_provider == null) return;
            _provider.Speed = Speed;
            _provider.Volume = Volume;
            // Loop bounds in ticks are turned into milliseconds at the file's own tempo. With no
            // loop, start is 0 and end is -1. With only LoopStartPos 480 set, the window runs from
            // tick 480 to the file's full length.
            _provider.LoopStartMs = IsLoopSet ? _sequence.TicksToMilliseconds(LoopStartPos) : 0;
            _provider.LoopEndMs = !IsLoopSet ? -1
                : LoopEndPos >= 0 ? _sequence.TicksToMilliseconds(LoopEndPos) : _sequence.LengthInMilliseconds;
            ApplyTrackVolumes();
        }

        #endregion

        #region 播放状态

        public event EventHandler PlayStatusChanged;

        private PlayStatus _playStatus = PlayStatus.Uninited;

        public PlayStatus PlayStatus
        {
            get => _playStatus;
            private set
            {
                if (_playStatus == value) return;
                _playStatus = value;
                // The Can* properties depend on the status, so binders are told to re-read them.
                OnPropertyChanged(nameof(CanChangeTempo));
                OnPropertyChanged(nameof(CanPlay));
                OnPropertyChanged(nameof(CanPause));
                OnPropertyChanged(nameof(CanResume));
                OnPropertyChanged(nameof(CanStop));
                OnPropertyChanged();
                PlayStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler IsProcessingCommandChanged;

        private bool _isProcessingCommand;

        public bool IsProcessingCommand
        {
            get => _isProcessingCommand;
            private set
            {
                if (_isProcessingCommand == value) return;
                _isProcessingCommand = value;
                OnPropertyChanged(nameof(CanPlay));
                OnPropertyChanged(nameof(CanPause));
                OnPropertyChanged(nameof(CanResume));
                OnPropertyChanged(nameof(CanStop));
                IsProcessingCommandChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// File existence is checked on disk every time this is read.
        /// </summary>
        private bool HasFile => !string.IsNullOrWhiteSpace(MidiFile) && File.Exists(MidiFile);

        #endregion

        #region 播放 暂停 继续 停止

        public event EventHandler PlayStarted;
        public event EventHandler PlayComplete;
        public event EventHandler Paused;
        public event EventHandler Resumed;
        public event EventHandler Stopped;

        public bool CanPlay => !IsProcessingCommand && HasFile && PlayStatus != PlayStatus.Playing && PlayStatus != PlayStatus.Pausing;

        public bool CanPause => !IsProcessingCommand && HasFile && PlayStatus == PlayStatus.Playing;

        public bool CanResume => !IsProcessingCommand && HasFile && PlayStatus == PlayStatus.Pausing;

        public bool CanStop => !IsProcessingCommand && (PlayStatus == PlayStatus.Playing || PlayStatus == PlayStatus.Pausing);

        /// <summary>
        /// Runs at the start of Play, before the file is read: a subclass may write the file here.
        /// </summary>
        protected virtual void OnPlaying()
        {
        }

        /// <summary>
        /// Plays from the loop start (or the beginning) on the default output device.
        /// </summary>
        public void Play()
        {
            CheckIsProcessingCommandAndDoAction(() =>
            {
                // Playing while already playing or paused stops first and then starts again from
                // the beginning. InnerStop raises Stopped in that case.
                if (PlayStatus == PlayStatus.Playing || PlayStatus == PlayStatus.Pausing) InnerStop();

                // Runs before the existence check, so an override can create the file here.
                OnPlaying();
                if (!HasFile) throw new InvalidOperationException("播放失败,文件 " + MidiFile + " 不存在.");
                // Loads here when the file was missing at the time MidiFile was set.
                if (_sequence == null) Load();

                // Created once and reused by every later Play.
                _synthesizer ??= new MeltySynth.Synthesizer(GetSoundFont(), MidiSequenceProvider.SampleRate);
                // When a loop is set, playback starts at its start rather than at 0.
                _provider.Seek(_provider.IsLooping ? _provider.LoopStartMs : 0);
                _provider.Attach(_synthesizer);

                // Cleared before the new output starts, so that its own PlaybackStopped counts as
                // the end of the file.
                _stopRequested = false;
                _output = new WaveOutEvent();
                _output.PlaybackStopped += Output_PlaybackStopped;
                try
                {
                    _output.Init(_provider);
                    _output.Play();
                }
                catch
                {
                    // CloseOutput also sets _stopRequested and unhooks the handler before
                    // disposing the output.
                    CloseOutput();
                    throw;
                }

                PlayStatus = PlayStatus.Playing;
                PlayStarted?.Invoke(this, EventArgs.Empty);
            }, nameof(Play));
        }

        public void Pause()
        {
            CheckIsProcessingCommandAndDoAction(() =>
            {
                if (PlayStatus != PlayStatus.Playing) return;
                _output?.Pause();
                PlayStatus = PlayStatus.Pausing;
                Paused?.Invoke(this, EventArgs.Empty);
            }, nameof(Pause));
        }

        public void Resume()
        {
            CheckIsProcessingCommandAndDoAction(() =>
            {
                if (PlayStatus != PlayStatus.Pausing) return;
                _output?.Play();
                PlayStatus = PlayStatus.Playing;
                Resumed?.Invoke(this, EventArgs.Empty);
            }, nameof(Resume));
        }

        /// <summary>
        /// Stops playback; does nothing when not playing or paused.
        /// </summary>
        public virtual void Stop()
        {
            // The early return means a Stop with nothing to stop neither throws while another
            // command is busy nor raises Stopped.
            if (PlayStatus != PlayStatus.Playing && PlayStatus != PlayStatus.Pausing) return;
            CheckIsProcessingCommandAndDoAction(InnerStop, nameof(Stop));
        }

        private void InnerStop()
        {
            CloseOutput();
            PlayStatus = PlayStatus.Stopped;
            Stopped?.Invoke(this, EventArgs.Empty);
        }

        private void CloseOutput()
        {
            // The field is taken and cleared first, so a second call, or an event arriving during
            // disposal, finds no output.
            var output = _output;
            _output = null;
            if (output == null) return;
            // Set before Stop so that, besides the handler being unhooked, any PlaybackStopped
            // already on its way is ignored.
            _stopRequested = true;
            output.PlaybackStopped -= Output_PlaybackStopped;
            output.Stop();
            output.Dispose();
        }

        /// <summary>
        /// The output stops by itself at the end of the file (or on a device error).
        /// </summary>
        private void Output_PlaybackStopped(object sender, StoppedEventArgs e)
        {
            // Events after a requested stop, or from an output that has since been replaced, are
            // ignored.
            if (_stopRequested || !ReferenceEquals(sender, _output)) return;
            CloseOutput();
            PlayStatus = PlayStatus.Stopped;
            Stopped?.Invoke(this, EventArgs.Empty);
            // PlayComplete follows Stopped and is raised only for a stop the player did not
            // request.
            PlayComplete?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region 位置 长度

        /// <summary>
        /// 当前播放位置(毫秒), in played time at the current Tempo
        /// </summary>
        public double GetPositionInMilliseconds()
        {
            // Provider positions are in file time. With Speed 2, a provider position of 6000 ms
            // reads as 3000 ms here.
            return _provider == null ? 0 : _provider.PositionMs / Speed;
        }

        public void SetPositionInMilliseconds(double milliseconds)
        {
            // The inverse of GetPositionInMilliseconds. With Speed 2, asking for 3000 ms seeks the
            // provider to 6000 ms.
            _provider?.Seek(milliseconds * Speed);
        }

        /// <summary>
        /// 时长(毫秒) at the file's own tempo
        /// </summary>
        public double GetLengthInMilliseconds()
        {
            return _sequence?.LengthInMilliseconds ?? 0;
        }

        public double GetLengthInSecondsWithTempo()
        {
            return GetLengthInMillisecondsWithTempo() / 1000;
        }

        /// <summary>
        /// 时长(毫秒) at the current Tempo
        /// </summary>
        public double GetLengthInMillisecondsWithTempo()
        {
            return GetLengthInMilliseconds() / Speed;
        }

        public long GetLengthInMidiTickWithTempo()
        {
            // Tick counts do not depend on Speed, so this is the file's length in ticks.
            return _sequence?.LengthInTicks ?? 0;
        }

        /// <summary>
        /// 播放位置(毫秒) at the file's own tempo, whatever Tempo is
        /// </summary>
        public double GetPositionInMillisecondsByMidi()
        {
            return _provider?.PositionMs ?? 0;
        }

        public long GetPositionInMidiTick()
        {
            // The position is converted back to ticks through the sequence's own tempo map.
            return _provider == null ? 0 : _sequence.MillisecondsToTicks(_provider.PositionMs);
        }

        #endregion

        #region 导出

        /// <summary>
        /// Renders a MIDI file through the SoundFont at its own tempo, with this player's track
        /// volumes and melody/accompaniment switches, to a 16-bit WAV file, or to MP3 through
        /// LameWarp.
        /// </summary>
        public void ExportMidi2WavOrMp3(string midiFile, string outputFile, bool isMp3 = false)
        {
            var sequence = new MidiSequence(midiFile);
            // Only the track gains come from this player. Tempo, Volume and the loop window are
            // not applied to the export.
            var provider = new MidiSequenceProvider(sequence) { TrackGains = GetTrackGains(sequence.TrackCount) };
            provider.Attach(new MeltySynth.Synthesizer(GetSoundFont(), MidiSequenceProvider.SampleRate));
            // MP3 output goes through a temporary WAV file.
            var wavFile = isMp3 ? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".wav") : outputFile;
            WaveFileWriter.CreateWaveFile16(wavFile, provider);
            if (!isMp3) return;
            try
            {
                LameWarp.WavToMp3(wavFile, outputFile);
            }
            finally
            {
                // The temporary WAV is deleted even when the MP3 conversion throws.
                File.Delete(wavFile);
            }
        }

        #endregion

        /// <summary>
        /// The first SoundFont of SoundFontLibrary whose file exists, read once per file.
        /// </summary>
        protected static MeltySynth.SoundFont GetSoundFont()
        {
            // Throws when the list is null or none of its files exists on disk.
            var info = SoundFontLibrary.SoundFontList?.FirstOrDefault(v => File.Exists(v.FileName))
                       ?? throw new ApplicationException("未找到音色库文件.");
            return SoundFonts.GetOrAdd(info.FileName, file => new Lazy<MeltySynth.SoundFont>(() => new MeltySynth.SoundFont(file))).Value;
        }

        protected void CheckIsProcessingCommandAndDoAction(Action action, string currentWorkingName)
        {
            lock (_workingLock)
            {
                // The monitor is re-entrant. A command started from inside another command on the
                // same thread, for example from a PlayStarted handler, reaches this throw. A
                // command on another thread instead waits for the lock and then runs.
                if (IsProcessingCommand)
                {
                    throw new InvalidOperationException($"当前正在忙于任务 {_currentWorkingName},无法执行命令.");
                }

                _currentWorkingName = currentWorkingName;
                IsProcessingCommand = true;
                try
                {
                    action.Invoke();
                }
                finally
                {
                    // The busy flag is cleared even when the action throws, so a failed command
                    // does not block later ones.
                    IsProcessingCommand = false;
                    _currentWorkingName = "";
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Dispose()
        {
            Stop();
            // Closes any output that Stop left alone because the status was neither Playing nor
            // Pausing.
            CloseOutput();
        }
    }
}
