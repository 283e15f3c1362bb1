/*
 * Plays one MIDI file through several MidiPlayer instances at once, held in a dictionary keyed by
 * name, and presents them as a single player. Shared settings (file, tempo, volume, melody and
 * accompaniment switches, loop points) live here and are pushed onto every child, some at once and
 * some only when Play runs. The main player is the entry the dictionary enumerates first: position
 * and length queries read from it alone, and only its completion ends playback for the whole
 * group. Play, Pause, Resume and Stop each run inside CheckIsProcessingCommandAndDoAction, which
 * serializes them and exposes IsProcessingCommand. PlayStatus moves between Ready, Playing and
 * Pausing, and every change re-announces the Can* properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Music.AudioBase;
using Music.AudioBase.Enum;
using Music.Audio2.SoundPlay;

namespace Music.Audio2.Controls
{
    /// <summary>
    /// 多 <see cref="MidiPlayer"></see>播放器<br/>
    /// 可让多个 <see cref="MidiPlayer"></see> 并行播放同一个 midi 文件.<br/>
    /// </summary>
    public partial class MultiMidiPlayer : IAudioFilePlayer, IMidiController, IMultiTrackController
    {
        #region 公共属性实现

        #region #音乐文件  AudioFile 实现

        private string _audioFile;

        public event EventHandler AudioFileChanged;

        /// <summary>
        /// Changing the path re-announces CanPlay, CanPause, CanResume and CanStop because all four
        /// test this path and whether the file exists; children receive the path only when Play
        /// runs.
        /// </summary>
        public string AudioFile
        {
            get { return _audioFile; }
            set
            {
                if (_audioFile == value) return;

                _audioFile = value;

                OnPropertyChanged(nameof(CanPlay));
                OnPropertyChanged(nameof(CanPause));
                OnPropertyChanged(nameof(CanResume));
                OnPropertyChanged(nameof(CanStop));
                OnPropertyChanged();

                AudioFileChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region #MIDI播放器管理

        /// <summary>
        /// Keys must be unique: Dictionary.Add throws on a duplicate key and leaves the dictionary
        /// unchanged.
        /// </summary>
        private readonly Dictionary<string, MidiPlayerRelatedDataSets> _midiPlayerDictionary =
                         new Dictionary<string, MidiPlayerRelatedDataSets>();

        /// <summary>
        /// Each read wraps the live dictionary in a new ReadOnlyDictionary view, so later adds and
        /// removes show through it.
        /// </summary>
        public ReadOnlyDictionary<string, MidiPlayerRelatedDataSets> MidiPlayerDictionary
        {
            get
            {
                return new ReadOnlyDictionary<string, MidiPlayerRelatedDataSets>(_midiPlayerDictionary);
            }
        }

        /// <summary>
        /// The new player gets the current Volume and Tempo before it is stored, so a player added
        /// while stopped matches the group. A duplicate key throws after those two assignments but
        /// before anything is stored.
        /// </summary>
        public MidiPlayerRelatedDataSets AddMidiPlayer(string key, MidiPlayer midiPlayer)
        {
            midiPlayer.Volume = Volume;
            midiPlayer.Tempo = Tempo;
            var midiPlayerRelatedDataSets = new MidiPlayerRelatedDataSets(midiPlayer, false);
            // Captured before the add so that any case where the new entry becomes the first one
            // enumerated, including the very first add, is detected.
            var previousMainMidiPlayer = MainMidiPlayer;
            _midiPlayerDictionary.Add(key, midiPlayerRelatedDataSets);

            // Only the main player (the entry the dictionary enumerates first) has its PlayComplete
            // reach MidiPlayer_PlayComplete. The other players' completion raises nothing here.
            if (MainMidiPlayer != previousMainMidiPlayer)
            {
                if (previousMainMidiPlayer != null)
                {
                    previousMainMidiPlayer.PlayComplete -= MidiPlayer_PlayComplete;
                }
                MainMidiPlayer.PlayComplete += MidiPlayer_PlayComplete;

                MainMidiPlayerChanged?.Invoke(this, EventArgs.Empty);

                OnPropertyChanged(nameof(MainMidiPlayer));
            }

            return midiPlayerRelatedDataSets;
        }

        /// <summary>
        /// An unknown key is ignored. When the removed entry was the main player, its PlayComplete
        /// subscription moves to whichever entry is now first, if any remain.
        /// </summary>
        public void RemoveMidiPlayer(string key)
        {
            if (_midiPlayerDictionary.TryGetValue(key, out var dataSets))
            {
                // Must be decided before Remove, because afterwards MainMidiPlayer already names
                // the next entry.
                bool isMainMidiPlayer = dataSets.MidiPlayer == MainMidiPlayer;
                _midiPlayerDictionary.Remove(key);

                if (isMainMidiPlayer)
                {
                    dataSets.MidiPlayer.PlayComplete -= MidiPlayer_PlayComplete;
                    if (MainMidiPlayer != null)
                    {
                        MainMidiPlayer.PlayComplete += MidiPlayer_PlayComplete;
                    }

                    MainMidiPlayerChanged?.Invoke(this, EventArgs.Empty);

                    OnPropertyChanged(nameof(MainMidiPlayer));
                }
            }
        }

        public event EventHandler MainMidiPlayerChanged;

        //当前正在播放的音频.一般是第一个播放器.
        public MidiPlayer MainMidiPlayer
        {
            get
            {
                var item = _midiPlayerDictionary.FirstOrDefault();
                if (item.Key == null && item.Value == null) return null;
                return _midiPlayerDictionary.First().Value.MidiPlayer;
            }
        }

        /// <summary>
        /// Called by Play. With no players it adds one named "Arachno" and marks it to output every
        /// track, so SetVolumesForEachTracks hands it the full volume list. It returns early
        /// because AddMidiPlayer already copied Tempo; otherwise Tempo is reapplied to every
        /// existing player.
        /// </summary>
        private void MakeSureMainMidiPlayerExists()
        {
            if (!_midiPlayerDictionary.Any())
            {
                var arachno = AddMidiPlayer("Arachno", new MidiPlayer() { });
                arachno.IsOutputAllTracks = true;
                return;
            }

            foreach (var dataSetsVal in _midiPlayerDictionary.Values.ToList())
            {
                dataSetsVal.MidiPlayer.Tempo = Tempo;
            }
        }

        /// <summary>
        /// Wired only to the main player. It calls InnerStop directly rather than through
        /// CheckIsProcessingCommandAndDoAction, so it stops every child and resets PlayStatus even
        /// while a command holds the busy flag.
        /// </summary>
        private void MidiPlayer_PlayComplete(object sender, EventArgs e)
        {
            InnerStop();
            PlayComplete?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region #速度倍增 Tempo 实现

        /// <summary>
        /// True only in Ready or Invalid; the Tempo setter itself does not consult this.
        /// </summary>
        public bool CanChangeTempo =>
            PlayStatus == PlayStatus.Ready || PlayStatus == PlayStatus.Invalid;

        public event EventHandler TempoChanged;

        private int _tempo = 60;

        /// <summary>
        /// A new value is copied to every child immediately, whatever the play status.
        /// </summary>
        public virtual int Tempo
        {
            get { return _tempo; }
            set
            {
                if (_tempo == value) return;

                _tempo = value;
                OnPropertyChanged();

                foreach (var item in MidiPlayerDictionary.Values)
                {
                    item.MidiPlayer.Tempo = _tempo;
                }

                TempoChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region #主音量 Volume 实现

        public event EventHandler VolumeChanged;

        private float _volume = 1.0f;

        public float Volume
        {
            get { return _volume; }
            set
            {
                // Exact equality returns first. A difference of 0.0001 or less is also dropped, so
                // 1.0 to 1.00005 keeps 1.0 and raises no events.
                if (_volume == value) return;

                //减少不必要的播放器调整次数
                if (Math.Abs(_volume - value) > 0.0001)
                {
                    _volume = value;
                    OnPropertyChanged();

                    foreach (var item in MidiPlayerDictionary.Values)
                    {
                        item.MidiPlayer.Volume = _volume;
                    }

                    VolumeChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        #endregion

        #region #旋律轨 IsMelodyEnable 实现

        public event EventHandler MelodyEnableChanged;

        public bool CanChangeMelodyEnable => true;

        private bool _isMelodyEnable = true;

        /// <summary>
        /// The flag is always stored, but children are updated only while Playing or Pausing, and
        /// only those that output track 0, the melody track in GetBaseTracksValues. In Ready the
        /// new value takes effect at the next Play through GetBaseTracksValues.
        /// </summary>
        public bool IsMelodyEnable
        {
            get { return _isMelodyEnable; }
            set
            {
                if (_isMelodyEnable == value) return;
                _isMelodyEnable = value;
                OnPropertyChanged();

                if (PlayStatus == PlayStatus.Playing || PlayStatus == PlayStatus.Pausing)
                {
                    foreach (var item in MidiPlayerDictionary.Values)
                    {
                        if (item.GetIsTrackOutput(0))
                        {
                            item.MidiPlayer.IsMelodyEnable = value;
                            item.MidiPlayer.ApplyTrackVolumes();
                        }
                    }
                }

                OnCanPlayMelodyChanged();

                MelodyEnableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Override hook called after every change of IsMelodyEnable, whether or not any child was
        /// updated.
        /// </summary>
        protected virtual void OnCanPlayMelodyChanged()
        {
        }

        #endregion

        #region #伴奏轨 IsAccompanyEnable 实现

        public event EventHandler AccompanyEnableChanged;

        public bool CanChangeAccompanyEnable => true;

        private bool _isAccompanyEnable = true;

        /// <summary>
        /// While Playing or Pausing, each child is visited once per channel index from 0 to its
        /// CountOfChannels minus one, and every index it outputs sets the flag and calls
        /// ApplyTrackVolumes again. A child that outputs no channel is left unchanged, and in Ready
        /// nothing is pushed until the next Play.
        /// </summary>
        public bool IsAccompanyEnable
        {
            get { return _isAccompanyEnable; }
            set
            {
                if (_isAccompanyEnable == value) return;
                _isAccompanyEnable = value;
                OnPropertyChanged();

                foreach (var item in MidiPlayerDictionary.Values)
                {
                    for (int i = 0; i < item.MidiPlayer.CountOfChannels; i++)
                    {
                        if (PlayStatus == PlayStatus.Playing || PlayStatus == PlayStatus.Pausing)
                        {
                            if (item.GetIsTrackOutput(i))
                            {
                                item.MidiPlayer.IsAccompanyEnable = value;
                                item.MidiPlayer.ApplyTrackVolumes();
                            }
                        }
                    }
                }

                AccompanyEnableChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region #声道数量 CountOfChannels 实现

        /// <summary>
        /// Reads the main player's count and throws ApplicationException when no player has been
        /// added.
        /// </summary>
        public int CountOfChannels
        {
            get
            {
                if (MainMidiPlayer == null) throw new ApplicationException("未加载主midi播放器,无法获取音轨数量.");
                return MainMidiPlayer.CountOfChannels;
            }
        }

        #endregion

        #region ##轨音量列表 IMultiTrackController.TrackVolumes 实现

        private List<TrackVolume> _trackVolumes;

        /// <summary>
        /// List does not override Equals, so a new list with the same contents still counts as a
        /// change. Play builds children's lists from GetBaseTracksValues, not from this property.
        /// </summary>
        public List<TrackVolume> TrackVolumes
        {
            get { return _trackVolumes; }
            set
            {
                if (object.Equals(TrackVolumes, value)) return;
                _trackVolumes = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region #获取或设置循环开始点

        private long _loopStartPos;

        /// <summary>
        /// Copied onto every child at the start of Play; changing it during playback is not passed
        /// on.
        /// </summary>
        public long LoopStartPos
        {
            get { return _loopStartPos; }
            set
            {
                if (_loopStartPos == value) return;
                _loopStartPos = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region #获取或设置循环结束点

        private long _loopEndPos = -1;

        /// <summary>
        /// Like LoopStartPos, pushed to children only when Play runs.
        /// </summary>
        public long LoopEndPos
        {
            get { return _loopEndPos; }
            set
            {
                if (_loopEndPos == value) return;
                _loopEndPos = value;
                OnPropertyChanged();
            }
        }

        #endregion

        #region #当日期处理指令时 IsProcessingCommand 实现

        public event EventHandler IsProcessingCommandChanged;

        private bool _isProcessingCommand;

        /// <summary>
        /// Only CheckIsProcessingCommandAndDoAction sets this. The Can* properties are re-announced
        /// because each requires it to be false.
        /// </summary>
        public bool IsProcessingCommand
        {
            get { return _isProcessingCommand; }
            private set
            {
                if (_isProcessingCommand == value) return;

                _isProcessingCommand = value;

                OnPropertyChanged(nameof(CanPlay));
                OnPropertyChanged(nameof(CanPause));
                OnPropertyChanged(nameof(CanResume));
                OnPropertyChanged(nameof(CanStop));
                OnIsProcessingCommandChanged();
                IsProcessingCommandChanged?.Invoke(this, EventArgs.Empty);
                OnPropertyChanged();
            }
        }

        protected virtual void OnIsProcessingCommandChanged()
        {
        }

        #endregion

        #region #播放状态 PlayStatus 实现

        public event EventHandler PlayStatusChanged;

        private PlayStatus _playStatus = PlayStatus.Ready;

        /// <summary>
        /// Setting Invalid throws InvalidEnumArgumentException. Listeners are notified in this
        /// order: Can* properties, the OnPlayStateChanged hook, PlayStatus itself, then
        /// PlayStatusChanged.
        /// </summary>
        public PlayStatus PlayStatus
        {
            get { return _playStatus; }
            private set
            {
                if (_playStatus == value) return;

                if (value == PlayStatus.Invalid)
                {
                    throw new InvalidEnumArgumentException($"不接受 {value}.");
                }

                _playStatus = value;

                OnPropertyChanged(nameof(CanChangeTempo));

                OnPropertyChanged(nameof(CanPlay));
                OnPropertyChanged(nameof(CanPause));
                OnPropertyChanged(nameof(CanResume));
                OnPropertyChanged(nameof(CanStop));

                OnPlayStateChanged();
                OnPropertyChanged();

                PlayStatusChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        protected virtual void OnPlayStateChanged()
        {
        }

        #endregion

        #region #播放 Play 实现

        public event EventHandler PlayStarted;

        /// <summary>
        /// File.Exists checks the disk on every read, so the result can change without any property
        /// change being raised.
        /// </summary>
        public virtual bool CanPlay =>
            !IsProcessingCommand
            && !string.IsNullOrWhiteSpace(AudioFile)
            && File.Exists(AudioFile)
            && PlayStatus == PlayStatus.Ready;

        /// <summary>
        /// Play also restarts: when not Ready, every child is stopped first. The path checks come
        /// after that, so a missing file leaves the group stopped, and the exception reaches the
        /// caller after the busy flag is cleared. "PlayAsync" is the name shown in the busy
        /// message.
        /// </summary>
        public void Play()
        {
            CheckIsProcessingCommandAndDoAction(() =>
            {
                if (PlayStatus != PlayStatus.Ready)
                {
                    InnerStop();
                }

                if (string.IsNullOrWhiteSpace(AudioFile))
                {
                    throw new InvalidOperationException("未打开Midi时无法执行播放操作.");
                }

                if (!File.Exists(AudioFile))
                {
                    throw new InvalidOperationException("播放失败,文件 " + AudioFile + " 不存在.");
                }

                MakeSureMainMidiPlayerExists();

                // Loop points are set before any child starts so every child plays the same range.
                foreach (var item in MidiPlayerDictionary.Values)
                {
                    item.MidiPlayer.LoopStartPos = LoopStartPos;
                    item.MidiPlayer.LoopEndPos = LoopEndPos;
                }

                //必须放在创建音轨之前. 
                _midiPlayerDictionary.Values.ToList().ForEach(v =>
                {
                    // Each child receives the file and is started before track volumes exist.
                    v.MidiPlayer.AudioFile = AudioFile;
                    v.MidiPlayer.Play();
                });
                // Runs between the two Play passes, so the channel count is read from
                // MainMidiPlayer only after the file has been handed to it and started.
                SetVolumesForEachTracks();
                // Each child gets a second Play call after its TrackVolumes were assigned.
                _midiPlayerDictionary.Values.ToList().ForEach(v => v.MidiPlayer.Play());
                

                // Set only after every child's calls returned; if any call throws, PlayStatus
                // keeps its previous value.
                PlayStatus = PlayStatus.Playing;
                PlayStarted?.Invoke(this, EventArgs.Empty);
            }, "PlayAsync");
        }


        /// <summary>
        /// 轨音量列表
        /// </summary>
        private void SetVolumesForEachTracks()
        {
            List<TrackVolume> trackVolumes = GetBaseTracksValues(MainMidiPlayer.CountOfChannels);

            foreach (var dataSets in MidiPlayerDictionary.Values)
            {
                if (dataSets.IsOutputAllTracks)
                {
                    dataSets.MidiPlayer.TrackVolumes = trackVolumes;
                }
                else
                {
                    var tempTrackVolumes = trackVolumes.Select(v => v.GetClone()).ToList();

                    for (int i = 0; i < tempTrackVolumes.Count; i++)
                    {
                        var trackVolume = tempTrackVolumes[i];
                        if (!dataSets.GetIsTrackOutput(i))
                        {
                            trackVolume.Volume = 0f;
                        }
                    }

                    dataSets.MidiPlayer.TrackVolumes = tempTrackVolumes;
                }
            }
        }

        /// <summary>
        /// Entry 0 is the melody volume and every later entry the accompaniment volume, each 1.0 or
        /// 0. A count of 0 or less still yields one entry, because the initializer always adds
        /// track 0. Override to supply other base volumes.
        /// </summary>
        protected virtual List<TrackVolume> GetBaseTracksValues(int countOfChannels)
        {
            List<TrackVolume> trackVolumes = new List<TrackVolume>(countOfChannels)
            {
                new TrackVolume(0, IsMelodyEnable ? 1.0f : 0f)
            };

            for (var i = 1; i < countOfChannels; i++)
            {
                trackVolumes.Add(new TrackVolume(i, IsAccompanyEnable ? 1.0f : 0f));
            }

            return trackVolumes;
        }

        #endregion

        #region #暂停 Pause 实现

        public event EventHandler Paused;

        public virtual bool CanPause =>
            !IsProcessingCommand
            && !string.IsNullOrWhiteSpace(AudioFile)
            && File.Exists(AudioFile)
            && PlayStatus == PlayStatus.Playing;

        /// <summary>
        /// Unlike Resume, this does not check PlayStatus; it pauses every child and sets Pausing
        /// whatever the prior state.
        /// </summary>
        public void Pause()
        {
            CheckIsProcessingCommandAndDoAction(() =>
                {
                    foreach (var item in MidiPlayerDictionary.Values)
                    {
                        item.MidiPlayer.Pause();
                    }

                    PlayStatus = PlayStatus.Pausing;
                    Paused?.Invoke(this, EventArgs.Empty);
                }
                , nameof(Pause));
        }

        #endregion

        #region #继续播放 Resume 实现

        public event EventHandler Resumed;

        public virtual bool CanResume =>
            !IsProcessingCommand
                        && !String.IsNullOrWhiteSpace(AudioFile)
                        && File.Exists(AudioFile)
                        && PlayStatus == PlayStatus.Pausing;

        /// <summary>
        /// The first check returns quietly without taking the lock; the same check inside the lock
        /// throws instead, should the status no longer be Pausing there.
        /// </summary>
        public void Resume()
        {
            if (PlayStatus != PlayStatus.Pausing)
                return;

            CheckIsProcessingCommandAndDoAction(() =>
                {
                    if (PlayStatus != PlayStatus.Pausing)
                    {
                        throw new InvalidOperationException("仅能在暂停状态时执行继续播放操作.");
                    }

                    foreach (var item in MidiPlayerDictionary.Values)
                    {
                        item.MidiPlayer.Resume();
                    }

                    PlayStatus = PlayStatus.Playing;
                    Resumed?.Invoke(this, EventArgs.Empty);
                }
                , nameof(Resume));
        }

        #endregion

        #region #停止 Stop 实现

        public event EventHandler Stopped;

        public virtual bool CanStop =>
            !IsProcessingCommand
            && !string.IsNullOrWhiteSpace(AudioFile)
            && File.Exists(AudioFile)
            && (PlayStatus == PlayStatus.Playing || PlayStatus == PlayStatus.Pausing);

        /// <summary>
        /// Ready returns without taking the lock; otherwise InnerStop runs as a command and throws
        /// when another command is in progress.
        /// </summary>
        public void Stop()
        {
            if (PlayStatus == PlayStatus.Ready)
                return;

            CheckIsProcessingCommandAndDoAction(InnerStop, nameof(Stop));
        }

        /// <summary>
        /// Shared by Play, Stop and the main player's completion. Children already in Ready are
        /// skipped, then the group is set to Ready and Stopped is raised on every path, including
        /// natural completion.
        /// </summary>
        private void InnerStop()
        {
            foreach (var item in MidiPlayerDictionary.Values)
            {
                if (item.MidiPlayer.PlayStatus != PlayStatus.Ready)
                {
                    item.MidiPlayer.Stop();
                }
            }

            PlayStatus = PlayStatus.Ready;
            OnStopped();
            Stopped?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnStopped()
        {
        }

        #endregion

        #region #获取当前播放位置 GetPositionInMilliseconds 实现

        /// <summary>
        /// Reads MainMidiPlayer without a null check, so with no players this throws
        /// NullReferenceException, as do the two length methods below; the tick and MIDI-position
        /// methods return 0 instead.
        /// </summary>
        public double GetPositionInMilliseconds()
        {
            return MainMidiPlayer.GetPositionInMilliseconds();
        }

        #endregion

        #region #设置当前播放位置 SetPositionInMilliseconds 实现

        /// <summary>
        /// Every child receives the same position so the players stay aligned.
        /// </summary>
        public void SetPositionInMilliseconds(double milliseconds)
        {
            foreach (var item in MidiPlayerDictionary.Values)
            {
                item.MidiPlayer.SetPositionInMilliseconds(milliseconds);
            }
        }

        #endregion

        #region #获取音频长度 GetLengthInMilliseconds 实现

        public double GetLengthInMilliseconds()
        {
            return MainMidiPlayer.GetLengthInMilliseconds();
        }

        #endregion

        #region #获取根据 IAudioPlayer.Tempo 调整后的长度(单位为秒) GetLengthInSecondsWithTempo 方法实现

        /// <summary>
        /// Example: 90000 ms from the main player becomes 90 seconds.
        /// </summary>
        public double GetLengthInSecondsWithTempo()
        {
            //获取毫秒数
            var result = GetLengthInMillisecondsWithTempo();
            //秒
            result = result / 1000;
            return result;
        }

        #endregion

        #region #获取根据 IAudioPlayer.Tempo 调整后的长度(单位为毫秒) GetLengthInMillisecondsWithTempo 方法实现

        public double GetLengthInMillisecondsWithTempo()
        {
            return MainMidiPlayer.GetLengthInMillisecondsWithTempo();
        }

        #endregion

        #region #获取根据 IAudioPlayer.Tempo 调整后的音轨刻度长度(单位为MIDI刻) GetLengthInMidiTickWithTempo 方法实现

        public long GetLengthInMidiTickWithTempo()
        {
            return MainMidiPlayer?.GetLengthInMidiTickWithTempo() ?? 0;
        }

        #endregion

        #region #获取当前播放时间,此值可平滑变化,且不受 IAudioPlayer.Tempo 的变化影响 GetPositionInMillisecondsByMidi 方法实现

        public double GetPositionInMillisecondsByMidi()
        {
            return MainMidiPlayer?.GetPositionInMillisecondsByMidi() ?? 0;
        }

        #endregion

        #region #GetPositionInMidiTick 方法实现

        public long GetPositionInMidiTick()
        {
            return MainMidiPlayer?.GetPositionInMidiTick() ?? 0;
        }

        #endregion

        #endregion

        #region 事件实现

        #region #当播放完成时 PlayComplete 实现

        public event EventHandler PlayComplete;
        #endregion

        #endregion

        #region 附加实例方法


        /// <summary>
        /// The lock makes commands from other threads wait their turn. The Monitor lock is
        /// reentrant, so a command started on the same thread, such as Stop from a PlayStarted or
        /// PropertyChanged handler, gets past the lock and fails the IsProcessingCommand check
        /// instead. The finally block clears the flag even when the action throws.
        /// </summary>
        protected void CheckIsProcessingCommandAndDoAction(Action action, string currentWorkingName)
        {
            lock (_workingLock)
            {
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
                    IsProcessingCommand = false;
                    _currentWorkingName = "";
                }
            }
        }

        #endregion

        #region 附加事件处理实现

        #region #属性变化事件接口 INotifyPropertyChanged 接口事件处理实现

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when none is passed.
        /// </summary>
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region 对象处理练习事件处理实现

        /// <summary>
        /// Stops playback, then removes the completion handler from every player; removing a
        /// handler that was never attached does nothing. The players stay in the dictionary.
        /// </summary>
        public virtual void Dispose()
        {
            Stop();

            foreach (var item in _midiPlayerDictionary)
            {
                item.Value.MidiPlayer.PlayComplete -= MidiPlayer_PlayComplete;
            }
        }

        #endregion

        #endregion

        #region 附加公共属性实现



        /// <summary>
        /// Extensions are listed without a dot; CanPlay and Play do not consult this list.
        /// </summary>
        public IReadOnlyList<string>  SupportedFileTypes { get; } = new List<string>()
        {
            "mid",
        };

        #endregion

        #region 检查和回调处理

        /// <summary>
        /// Holds the running command's name for the busy message; cleared after each command.
        /// </summary>
        private string _currentWorkingName;

        /// <summary>
        /// Guards CheckIsProcessingCommandAndDoAction so commands from different threads run one at
        /// a time.
        /// </summary>
        private readonly object _workingLock = new object();

        #endregion
    }
}
