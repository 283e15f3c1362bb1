/*
 * Drives a drum pattern for a user interface. It owns a DrumPattern, forwards hit, intensity and
 * track edits to it, and raises DrumChanged so the view can redraw. Play builds a fresh
 * DrumPatternSampleProvider over the pattern and feeds it to a DirectSound output. Tempo,
 * PlayerVolume and PerBeatSteps are kept here and copied into that sequencer, which Stop discards.
 * Loading first fills tracks from InstrumentLoader's default list and then reads a .drum file.
 * Exports render the pattern offline into a WAV file, which can then be converted to MP3.
 */
using Music.AudioBase;
using MimeNo.Pattern.Model;
using MimeNo.Pattern.Structure;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;

namespace MimeNo.Pattern
{
    /// <summary>
    /// 鼓编辑器
    /// </summary>
    public class DrumPatternEditor : IDisposable
    {
        /// <summary>
        /// 发声播放器
        /// </summary>
        private IWavePlayer _waveOut;


        /// <summary>
        /// 模式
        /// </summary>
        private DrumPattern _pattern;

        /// <summary>
        /// 自动播放
        /// </summary>
        private DrumPatternSampleProvider _patternSequencer;

        /// <summary>
        /// 模式改变触发
        /// </summary>
        public event EventHandler DrumChanged;

        /// <summary>
        /// 播放触发...如当演奏开始和结束是执行的操作
        /// </summary>
        public event PlayRoutedEventHandler PlayEvent;

        /// <summary>
        /// 演奏中触发
        /// </summary>
        public event PlayingRoutedEventHandler PlayingEvent;


        /// <summary>
        /// 是否可以进行重绘
        /// </summary>
        public bool Initialized { get; set; } = false;

        /// <summary>
        /// 获取或设置是否能触发重绘事件
        /// </summary>
        public bool CanUserReDrawing { get; set; }

        /// <summary>
        /// 获取鼓机器是否有加载过文件
        /// </summary>
        public bool LoadedFile
        {
            get;
            private set;
        }

        /// <summary>
        /// 获取鼓机器是否有保存过文件
        /// </summary>
        public bool SavedFile
        {
            get;
            private set;
        }

        /// <summary>
        /// 鼓的数量
        /// </summary>
        public int DrumCount
        {
            get
            {
                return(_pattern.DrumCount);
            }
        }

        /// <summary>
        /// 小节里演奏音的总数
        /// </summary>
        public int NoteCount
        {
            get
            {
                // This is the same count as DrumPattern.NoteCount, beats times HitsPerBeat, so 3
                // beats give 12 steps.
                return(_pattern.BeatCount * DrumConsts.HitsPerBeat);
            }
        }

        /// <summary>
        /// 演奏节奏
        /// </summary>
        public int Tempo
        {
            get
            {
                return(this._pattern.Tempo);
            }
            set
            {
                // Only a change is applied. A running playback's sequencer gets the new tempo at
                // once; otherwise the value is picked up by the next Play.
                if(this._pattern.Tempo != value)
                {
                    this._pattern.Tempo = value;

                    if(this._patternSequencer != null)
                    {
                        this._patternSequencer.Tempo = value;
                    }
                }
            }
        }

        private int _playerVolume = 100;

        /// <summary>
        /// 获取或设置音量(值应该在0-100之间)
        /// 这个音量的值仅适用于播放
        /// </summary>
        public int PlayerVolume
        {
            get
            {
                // Reading the property also pushes the stored value into a live sequencer whose
                // volume differs, so a read resyncs playback volume.
                if(
                       this._patternSequencer != null &&
                       this._patternSequencer.Volume != _playerVolume
                       )
                {
                    this._patternSequencer.Volume = _playerVolume;
                }

                return(_playerVolume); //0-100
            }
            set
            {
                // The value is kept here even with no sequencer, and Play copies it into the next
                // one. DrumPatternSampleProvider.Read turns it into a gain of Volume / 100, so 50
                // plays at half gain.
                if(
                       this._patternSequencer != null &&
                       this._patternSequencer.Volume != value
                       )
                {
                    this._patternSequencer.Volume = value;
                }

                _playerVolume = value;
            }
        }

        /// <summary>
        /// 获取或设置小节里演奏音的总数
        /// </summary>
        public int BeatCount
        {
            get
            {
                return(this._pattern.BeatCount);
            }
            set
            {
                // Unlike Tempo, this always raises DrumChanged, even when the value is unchanged,
                // and it ignores CanUserReDrawing.
                this._pattern.BeatCount = value;
                this.DrumChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 取或设置文件名
        /// </summary>
        public string FileName
        {
            get;
            set;
        } = string.Empty;

        /// <summary>
        /// 返回鼓的权重集合
        /// </summary>
        public ObservableCollection<AudioTrack> AudioTracks
        {
            get
            {
                // Returns null when _pattern is null, which Dispose can cause.
                return(this._pattern?.Tracks);
            }
        }

        /// <summary>
        /// 音符播放的数量,2个音符播放一拍然后为8个节奏
        /// </summary>
        private int _perBeatSteps;

        /// <summary>
        /// 每一节拍音符数量
        /// </summary>
        public int PerBeatSteps
        {
            get
            {
                return(this._perBeatSteps);
            }
            set
            {
                // The field starts at 0 until set. It is copied into any live sequencer here and
                // into each new one built by Play or an export, and it always raises DrumChanged.
                this._perBeatSteps = value;

                if(this._patternSequencer != null)
                {
                    this._patternSequencer.PerBeatSteps = value;
                }

                DrumChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Writes go through DrumPattern, which raises its own PatternChanged but not this class's
        /// DrumChanged.
        /// </summary>
        public bool this[string noteName, int step]
        {
            get
            {
                return(_pattern[noteName, step]);
            }
            set
            {
                _pattern[noteName, step] = value;
            }
        }

        public bool this[int note, int step]
        {
            get
            {
                return(_pattern[note, step]);
            }
            set
            {
                _pattern[note, step] = value;
            }
        }

        #region 构造函数

        /// <summary>
        /// 鼓编辑器类
        /// </summary>
        /// <param name="beatCount">节奏有几步,比如一个节奏1/8</param>
        /// <param name="tempo">节奏数</param>
        public
        DrumPatternEditor(
                                 int beatCount,
                                 int tempo
                                 )
        {
            // PlayingAction is handed in as a method group, so pattern callbacks come back out
            // through this editor's PlayingEvent.
            _pattern = new DrumPattern(
                                                 beatCount,
                                                 PlayingAction
            );

            // This runs through the Tempo setter. It writes to the model only when the value
            // differs from the model's tempo, and _patternSequencer is still null at this point.
            Tempo = tempo;
        }
        #endregion

        /// <summary>
        /// 获取强度
        /// </summary>
        /// <param name="track">通道/鼓编号</param>
        /// <param name="note">演奏时刻</param>
        /// <returns>强度值</returns>
        public int GetIntensity(
                                       int track,
                                       int note
                                       )
        {
            return(_pattern.GetIntensity(
                                                track,
                                                note
                                                ));
        }

        /// <summary>
        /// 设置强度
        /// </summary>
        /// <param name="track">通道/鼓编号</param>
        /// <param name="note">演奏时刻</param>
        /// <param name="value">音量值</param>
        /// <returns></returns>
        public int Intensity(
                                       int track,
                                       int note,
                                       int value
                                       )
        {
            // Intensity writes raise no DrumChanged. The return value is the pattern's result
            // code.
            return(_pattern.Intensity(
                                                track,
                                                note,
                                                value
                                                ));
        }

        /// <summary>
        /// 演奏
        /// </summary>
        public void Play()
        {
            // Any previous output device is disposed first, so calling Play again starts a new
            // sequencer rather than resuming the old one.
            if(this._waveOut != null)
            {
                this._waveOut.Dispose();
                this._waveOut = null;
            }

            this._waveOut = new DirectSoundOut();


            // Each Play call builds a new sequencer that takes the current Tempo, PlayerVolume and PerBeatSteps.
            this._patternSequencer = new DrumPatternSampleProvider(_pattern)
            {
                Tempo = this.Tempo,
                Volume = this.PlayerVolume,
                PerBeatSteps = this.PerBeatSteps,
            };


            this._waveOut.Init(this._patternSequencer);

            // A freshly initialised DirectSoundOut reports Stopped, so listeners get
            // PlayEvent(Play) before the sound starts.
            if(this._waveOut.PlaybackState == PlaybackState.Stopped)
            {
                PlayEvent?.Invoke(
                                         this,
                                         PlayCommand.Play
                                         );

                this._waveOut.Play();
            }
        }
        /// <summary>
        /// 停止跑位
        /// </summary>
        public void Stop()
        {
            // Without an output device nothing happens here, not even PlayEvent(Stop).
            if(this._waveOut != null)
            {
                PlayEvent?.Invoke(
                                         this,
                                         PlayCommand.Stop
                                         );

                this._waveOut.Stop();

                if(_patternSequencer != null)
                {
                    // Rewinds the sequencer and sends a PlayingEvent at step 0 and position 0, so
                    // listeners can reset their playhead before the sequencer is dropped.
                    this._patternSequencer.Position = 0;

                    PlayingEvent?.Invoke(
                                            _pattern,
                                            new Structure.DrumPlayingEvent
                                            {
                                                NoteCount = _pattern.NoteCount,
                                                NoteStep = 0,
                                                Position = 0,
                                                PositionRate = 0,
                                            });
                }

                // With no sequencer left, later Tempo, PlayerVolume and PerBeatSteps changes are
                // only stored until the next Play.
                this._patternSequencer = null;
            }
        }

        /// <summary>
        /// 跑位
        /// </summary>
        public void Pause()
        {
            // PlayEvent(Pause) is raised even if nothing was ever played. The pause call itself is
            // skipped when there is no output.
            PlayEvent?.Invoke(
                                     this,
                                     PlayCommand.Pause
                                     );

            this._waveOut?.Pause();
        }

        /// <summary>
        /// 添加鼓类型
        /// </summary>
        /// <param name="instrument">乐器</param>
        public void AddDrum(Instrument instrument)
        {
            _pattern.AddDrum(instrument);

            // Notification depends on CanUserReDrawing. LoadDefaultDrum switches it off so that
            // adding each default drum does not fire DrumChanged once per drum.
            if(this.CanUserReDrawing)
            {
                //钩子是为了通知用户控制进行绘制.
                this.DrumChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 设置某个输入类型和时刻的内容
        /// </summary>
        /// <param name="name">鼓目录</param>
        /// <param name="step">演奏时刻</param>
        /// <param name="bchecked">是否打开演奏时刻</param>
        /// <param name="intensity">演奏时刻的强度</param>
        public void SetNote(
                                       string name,
                                       int step,
                                       bool bchecked,
                                       double intensity
                                       )
        {
            // Sets the hit first, then the intensity of the same step. The track index comes from
            // the first track whose TrackName matches and is -1 when none does. The double is
            // truncated, so 2.9 becomes intensity 2.
            _pattern[name, step] = bchecked;
            _pattern.Intensity(_pattern.Tracks.IndexOf(_pattern.Tracks.FirstOrDefault(t => t.TrackName == name)), step, (int)intensity);
        }

        /// <summary>
        /// 删除指定鼓类型对应的名称
        /// </summary>
        /// <param name="name">要删除的鼓类型的名称</param>
        public void RemoveDrum(string name)
        {
            // As with AddDrum, listeners are notified only when CanUserReDrawing is true.
            _pattern.RemoveDrum(name);

            if(this.CanUserReDrawing)
            {
                //钩子是为了通知用户控制进行绘制.
                this.DrumChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 替换指定的Drum为新的名称(不能重复)
        /// </summary>
        /// <param name="sourceName">要更换的旧鼓名称</param>
        /// <param name="item">更换后的新乐器</param>
        public void ReplaceDrum(
                                       string sourceName,
                                       Instrument item
                                       )
        {
            // The pattern refuses a null instrument. Its result is ignored here, so DrumChanged
            // can still fire after a refused replacement.
            _pattern.ReplaceDrum(
                                          sourceName,
                                          item
                                          );

            if(this.CanUserReDrawing)
            {
                //钩子是为了通知用户控制进行绘制.
                this.DrumChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 将指定的鼓插入始终的索引
        /// </summary>
        /// <param name="index">插入索引</param>
        /// <param name="instrument">乐器</param>
        public void InsertDrum(
                                      int index,
                                      Instrument instrument
                                      )
        {
            // Percussion's success flag is ignored here as well, and the same CanUserReDrawing
            // rule applies.
            _pattern.InsertDrum(
                                         index,
                                         instrument
                                         );

            if(this.CanUserReDrawing)
            {
                //钩子是为了通知用户控制进行绘制.
                this.DrumChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 清空节点
        /// </summary>
        public void ClearDrum()
        {
            // Turns off every step of every track through the pattern indexer. Each successful
            // change can raise the pattern's PatternChanged.
            for(int t = 0; t < this.AudioTracks.Count; t++)
            {
                for(int s = 0; s < this.NoteCount; s++)
                {
                    this._pattern[t, s] = false;
                }
            }

            // DrumChanged fires regardless of CanUserReDrawing. Redrawing is switched on only when
            // something is subscribed.
            if(DrumChanged != null)
            {
                DrumChanged(this, EventArgs.Empty);
                CanUserReDrawing = true;
            }
        }


        #region Dispose成员

        /// <summary>
        /// 释放
        /// </summary>
        public void Dispose()
        {
            // The pattern and sequencer are released only when an output device exists. An editor
            // that never played keeps its pattern after Dispose.
            if(this._waveOut != null)
            {
                this._waveOut.Dispose();
                this._waveOut = null;
                _pattern = null;
                _patternSequencer = null;
            }
        }

        #endregion Dispose成员

        /// <summary>
        /// 保存鼓音文件
        /// </summary>
        /// <param name="fName"></param>
        public void SaveDrums(String fName)
        {
            // SavedFile is set only after the pattern's save returns, so an exception leaves the
            // flag unchanged.
            this._pattern.SaveDrums(fName);
            SavedFile = true;
        }

        /// <summary>
        /// 保存为wav声音
        /// </summary>
        /// <param name="waveFile"></param>
        public void SaveWaveFile(
                                       string waveFile,
                                       int times
                                       )
        {
            // The export uses its own sequencer, separate from live playback. Volume 120 becomes a
            // gain of 1.2 on each mixer input.
            DrumPatternSampleProvider sampleProvider = new DrumPatternSampleProvider(_pattern)
            {
                Volume = 120,
            };

            SaveSampleProviderToWavFile(
                                                   waveFile,
                                                   times,
                                                   sampleProvider
                                                   );

            // Afterwards a PlayingEvent at step 0 resets listeners' playhead, as Stop does.
            PlayingEvent?.Invoke(
                                    _pattern,
                                    new Structure.DrumPlayingEvent
                                    {
                                        NoteCount = _pattern.NoteCount,
                                        NoteStep = 0,
                                        Position = 0,
                                        PositionRate = 0,
                                    });
        }

        private void SaveSampleProviderToWavFile(
            string waveFile,
            int times,
            DrumPatternSampleProvider sampleProvider)
        {
            // Copies the editor's step and tempo settings, so the export follows the same timing
            // as playback.
            sampleProvider.PerBeatSteps = PerBeatSteps;
            sampleProvider.Tempo = Tempo;

            //播放总的秒数:音符总数*每音符播放秒数
            double waveLengthInSeconds = BeatCount * 60.0 / Tempo * times * 0.96;

            // The length is beats times seconds per beat times repetitions, scaled by 0.96. For
            // example, 4 beats at tempo 80 played twice give 4 * 60 / 80 * 2 * 0.96 = 5.76
            // seconds.
            using(WaveFileWriter writer = new WaveFileWriter(waveFile, sampleProvider.WaveFormat))
            {
                SampleToWaveProvider provider = new SampleToWaveProvider(
                    sampleProvider);
                // Output is produced in 0.1-second blocks, so at 176400 bytes per second a block
                // is 17640 bytes. The total byte count is the length in seconds times the same
                // rate, truncated to int.
                int bytesPerBlock = (int)(sampleProvider.WaveFormat.AverageBytesPerSecond * 0.1);
                int remainingBytes = (int)(waveLengthInSeconds *
                                           sampleProvider.WaveFormat.AverageBytesPerSecond);

                while(remainingBytes > 0)
                {
                    int bytesToCopy = Math.Min(remainingBytes,
                        bytesPerBlock);
                    byte[] buffer = new byte[bytesToCopy];
                    int bytesRead = provider.Read(buffer, 0, buffer.Length);
                    writer.Write(buffer, 0, bytesRead);
                    // The budget drops by the bytes requested, not the bytes read. Because the
                    // sample provider pads short reads with silence, the loop ends after a fixed
                    // number of blocks.
                    remainingBytes -= bytesToCopy;
                }
            }
            // Rewinds the export sequencer once the file is closed.
            sampleProvider.Position = 0;
        }

        /// <summary>
        /// 保存为MP3声音
        /// </summary>
        /// <param name="mp3File"></param>
        public void SaveMp3File(
                                       string mp3File,
                                       int times
                                       )
        {
            var sampleProvider = new DrumPatternSampleProvider(_pattern)
            {
                Volume = 120,
            };

            // The WAV is rendered to a temporary file named by GetTmpWavFile, then converted to
            // MP3 by LameWarp.WavToMp3.
            var wavFile = GetTmpWavFile();

            SaveSampleProviderToWavFile(
                                                   wavFile,
                                                   times,
                                                   sampleProvider
                                                   );

            Music.AudioBase.LameWarp.WavToMp3(wavFile, mp3File);

            PlayingEvent?.Invoke(
                                   _pattern,
                                   new Structure.DrumPlayingEvent
                                   {
                                       NoteCount = _pattern.NoteCount,
                                       NoteStep = 0,
                                       Position = 0,
                                       PositionRate = 0,
                                   });
        }

        /// <summary>
        /// 加载默认鼓音
        /// </summary>
        /// <param name="defaultFile">文件</param>
        /// <param name="isRhythm">是否是节奏</param>
        public void LoadDefaultDrum(
                                           String defaultFile,
                                           bool isRhythm
                                           )
        {
            // Recreates a pattern with DefaultBeatCount beats when none exists, for example after
            // Dispose cleared it.
            if(_pattern == null)
            {
                _pattern = new DrumPattern(
                                                     DrumConsts.DefaultBeatCount,
                                                     PlayingAction
                );
            }

            // Redraw is switched off so each AddDrum below stays silent, and one DrumChanged is
            // raised at the end instead. CanUserReDrawing stays false afterwards.
            this.CanUserReDrawing = false;

            this.AudioTracks?.Clear();

            // This is the WPF design-mode check. In the designer the instrument file is not read,
            // and whatever InstrumentLoader already holds is used.
            if(!((bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(
                                                                          typeof(DependencyObject)
                                                                      ).DefaultValue))
            {
                InstrumentLoader.Instance.Load(defaultFile);
            }


            if(isRhythm)
            {
                // Rhythm mode takes only instruments flagged IsRhythm, ordered by DrumInst. The
                // other branch adds those flagged DefaultUsed, in loader order.
                var defaultInstruments =
                    InstrumentLoader.Instance.Instruments?.
                        Where(item => item.IsRhythm)?.
                        OrderBy(item => item.DrumInst)?.
                        ToList();

                // With no instrument list the method returns early. No DrumChanged is raised and
                // Initialized stays false.
                if(defaultInstruments == null)
                    return;

                foreach(var item in defaultInstruments)
                {
                    this.AddDrum(item);
                }
            }
            else
            {
                for(int i = 0; i < InstrumentLoader.Instance.Instruments.Count; i++)
                {
                    if(
                           InstrumentLoader.Instance.
                                            Instruments[i].
                                            DefaultUsed
                           )
                    {
                        this.AddDrum(InstrumentLoader.Instance.Instruments[i]);
                    }
                }
            }

            this.SavedFile = false;
            this.DrumChanged?.Invoke(this, EventArgs.Empty);

            // Initialized tells LoadDrums the default tracks are in place, so a later load does
            // not reload them.
            Initialized = true;
        }

        /// <summary>
        /// 加载鼓音文件
        /// </summary>
        /// <param name="fileName">文件路径</param>
        public void LoadDrums(
                                     string fileName,
                                     bool isRhythm = false
                                     )
        {
            #region 加载路径判断

            if(string.IsNullOrWhiteSpace(fileName))
            {
                throw (new ArgumentNullException(nameof(fileName)));
            }

            // The extension check is exact and case-sensitive, so "a.DRUM" is rejected.
            if(Path.GetExtension(fileName) != ".drum")
            {
                throw (new FileFormatException(
                                                     new Uri(fileName),
                                                     "仅支持扩展名为.drum的文件."
                                                     ));
            }

            #endregion


            // The first load fills default tracks from "drums.json", so the .drum file is read
            // into a pattern that already has its tracks.
            if(!this.Initialized)
            {
                this.LoadDefaultDrum("drums.json", isRhythm);
            }

            _pattern.LoadDrums(fileName, isRhythm);
            this.LoadedFile = true;
            this.SavedFile = false;
            this.FileName = fileName;
            // DrumChanged is raised directly here. Redrawing on later track edits is enabled only
            // after it.
            this.DrumChanged?.Invoke(this, EventArgs.Empty);
            this.CanUserReDrawing = true;
        }

        /// <summary>
        /// 播放模式的转发器
        /// </summary>
        void PlayingAction(
                          object sender,
                          Structure.DrumPlayingEvent e
                          )
        {
            // Forwards pattern callbacks unchanged, keeping the original sender rather than this
            // editor.
            PlayingEvent?.Invoke(
                                        sender,
                                        e);
        }

        /// <summary>
        /// 获取临时WAV文件
        /// </summary>
        /// <returns></returns>
        protected static string GetTmpWavFile()
        {
            String tempDirectory = System.IO.Path.GetTempPath();
            // Adds a trailing backslash when the temp path lacks one.
            tempDirectory =
                tempDirectory.Substring(
                    tempDirectory.Length - 1,
                    1) == "\\"
                    ? tempDirectory
                    : tempDirectory + "\\";

            var sb = new StringBuilder();
            sb.Append(tempDirectory);
            // The name is the current local time to the millisecond, 17 digits, followed by
            // ".wav".
            sb.Append(DateTime.Now.ToString("yyyyMMddHHmmssfff"));
            sb.Append(".wav");

            var file = sb.ToString();
            sb.Clear();
            return file;
        }
    }
}
