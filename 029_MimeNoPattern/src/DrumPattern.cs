/*
 * Wraps a Percussion model as an editable drum pattern. It reads and writes hits and intensities
 * for each track and step, manages the track list, and builds MusicSampleProvider objects that
 * voice one track's sample. Changes to the beat count, or a successful hit, raise PatternChanged.
 * Tempo, intensity and track edits raise nothing. PlayingAction only holds the callback handed to
 * the constructor, and this class never invokes it itself. Saving and loading pass straight
 * through to Percussion.
 */
using MimeNo.Pattern.Model;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;

namespace MimeNo.Pattern
{
    /// <summary>
    /// 鼓模式
    /// </summary>
    internal class DrumPattern
    {
        /// <summary>
        /// 模式
        /// </summary>
        private Percussion _percussion;

        /// <summary>
        /// 波形缓存
        /// </summary>
        private NAudio.Wave.WaveFormat _waveFormat;

        /// <summary>
        /// 播放项的PlayerEvent事件调用的函数指针.
        /// </summary>
        public Action<object, Structure.DrumPlayingEvent> PlayingAction;

        /// <summary>
        /// 模式改变触发
        /// </summary>
        public event EventHandler PatternChanged;

        #region 构造函数

        /// <summary>
        /// 实例化一个鼓模式实例
        /// </summary>
        /// <param name="beats">拍子数</param>
        /// <param name="playingAction">播放时的转调事件</param>
        public
        DrumPattern(
                   int beats,
                   Action<object, Structure.DrumPlayingEvent> playingAction
                   )
        {
            // The Percussion model is created with the beat count only. Tracks come later from
            // AddDrum, InsertDrum or LoadDrums.
            _percussion = new Percussion(beats);
            PlayingAction = playingAction;
        }

        #endregion


        /// <summary>
        /// 波形
        /// </summary>
        [XmlIgnore]
        public NAudio.Wave.WaveFormat WaveFormat
        {
            get
            {
                // The format is read lazily from the first track's sample source and then cached.
                // It stays null while there are no tracks. Once cached, it is kept even if tracks
                // are later replaced or removed.
                if(
                       _waveFormat == null &&
                       _percussion.AudioTracks != null &&
                       _percussion.AudioTracks.Count > 0
                       )
                {
                    _waveFormat = _percussion.AudioTracks.FirstOrDefault().MusicSource.SampleWaveFormat;
                }

                return(_waveFormat);
            }
        }


        /// <summary>
        /// 获取声道
        /// </summary>
        [XmlIgnore]
        public ObservableCollection<AudioTrack> Tracks
        {
            get
            {
                return(_percussion.AudioTracks);
            }
        }


        /// <summary>
        /// 获取小节的节奏次数,这个节奏次数为音符的次数(数个次数就是数个音符)
        /// </summary>
        [XmlIgnore]
        public int NoteCount
        {
            get
            {
                // Each beat is split into HitsPerBeat steps, so 4 beats give 4 * 4 = 16 steps in
                // the bar.
                return(_percussion.BeatCount * DrumConsts.HitsPerBeat);
            }
        }

        /// <summary>
        /// 获取或设置节拍数
        /// </summary>
        public int BeatCount
        {
            get
            {
                return(_percussion.BeatCount);
            }
            set
            {
                // Only a real change is written, so setting the same beat count again raises no
                // PatternChanged.
                if(_percussion.BeatCount != value)
                {
                    _percussion.BeatCount = value;
                    this.PatternChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 鼓数量
        /// </summary>
        [XmlIgnore]
        public int DrumCount
        {
            get
            {
                return(_percussion.AudioTracks.Count);
            }
        }

        /// <summary>
        /// 获取或设置演奏节奏
        /// </summary>
        public int Tempo
        {
            get
            {
                return(_percussion.Tempo);
            }
            set
            {
                // Unlike BeatCount, a tempo change is written unconditionally and raises no
                // PatternChanged.
                _percussion.Tempo = value;
            }
        }

        /// <summary>
        /// 获取或设置指定鼓和指定时候的演奏
        /// </summary>
        /// <param name="track">指定鼓的通道</param>
        /// <param name="step">演奏时刻</param>
        /// <returns></returns>
        public bool this[int track, int step]
        {
            get
            {
                return(_percussion.IsHit(track, step));
            }
            set
            {
                // Percussion.Hit returns a HitState code. Listeners are told only when it is
                // Success, so a rejected or no-op hit stays silent.
                if(_percussion.Hit(
                                         track,
                                         step,
                                         value
                                         ) == (int)HitState.Success)
                {
                    this.PatternChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 获取或设置指定鼓和指定时候的演奏
        /// </summary>
        /// <param name="trackName">指定鼓的通道名</param>
        /// <param name="step">演奏时刻</param>
        /// <returns></returns>
        public bool this[string trackName, int step]
        {
            get
            {
                return(_percussion.IsHit(
                                               trackName,
                                               step
                                               ));
            }
            set
            {
                // This follows the same rule as the numeric indexer, but Percussion looks the
                // track up by its name.
                if(_percussion.Hit(
                                         trackName,
                                         step,
                                         value
                                         ) == (int)HitState.Success)
                {
                    this.PatternChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// 获取声音提供器
        /// </summary>
        /// <param name="track">通道/鼓编号</param>
        /// <param name="note">演奏时刻号,如果这个输入负数,将不会播放并忽略返回值</param>
        /// <returns></returns>
        public MusicSampleProvider GetSampleProvider(
                                                                               int track,
                                                                               int note = -1
                                                                               )
        {
            // A non-negative note scales the volume by that step's intensity. A negative note
            // skips the lookup and leaves the provider at its own default volume.
            if(note >= 0)
            {
                // With MaxIntensity 4, an intensity of 3 gives a volume of 3 / 4 = 0.75 and an
                // intensity of 0 gives silence. The track index is used directly on AudioTracks in
                // both branches.
                var intensity = _percussion.GetIntensity(
                                                  track,
                                                  note
                                                  );

                // The step's intensity sets the volume, as a share of MaxIntensity.
                return(new MusicSampleProvider(
                                                           _percussion.AudioTracks[track].MusicSource
                                                           )
                {
                    Volume = (float)intensity / DrumConsts.MaxIntensity,
                });
            }

            // Each call returns a new provider over the track's shared MusicSource, so every hit
            // gets its own provider object.
            return(new MusicSampleProvider(
                                                       _percussion.AudioTracks[track].MusicSource
                                                       ));
        }

        /// <summary>
        /// 获取声音提供器
        /// </summary>
        /// <param name="track">通道/鼓编号</param>
        /// <param name="volume">音量</param>
        /// <param name="note">演奏时刻号,如果这个输入负数,将不会播放并忽略返回值</param>
        /// <returns></returns>
        public MusicSampleProvider GetSampleProvider(
                                                                               int track,
                                                                               float volume,
                                                                               int note = -1
                                                                               )
        {
            // Here the caller supplies the volume directly, and no intensity is looked up.
            return(new MusicSampleProvider(
                                                       _percussion.AudioTracks[track].MusicSource
                                                       )
            {
                Volume = volume,
            });
        }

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
            return(_percussion.GetIntensity(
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
            // Returns Percussion's own result code for the write. No PatternChanged is raised for
            // intensity changes.
            return(_percussion.Intensity(
                                                   track,
                                                   note,
                                                   value
                                                   ));
        }

        public bool AddDrum(Instrument instrument)
        {
            // Returns Percussion's success flag. Track changes at this level raise no
            // PatternChanged.
            return(_percussion.AddTrack(instrument));
        }

        public void RemoveDrum(string name)
        {
            _percussion.RemoveTrack(name);
        }

        public bool InsertDrum(
                                      int index,
                                      Instrument instrument
                                      )
        {
            return(_percussion.InsertTrack(index, instrument));
        }

        public bool ReplaceDrum(
                                       string oldName,
                                       Instrument instrument
                                       )
        {
            // A null instrument is refused with false before Percussion sees it.
            if(instrument == null)
                return(false);

            return(_percussion.ReplaceTrack(
                                                  oldName,
                                                  instrument
                                                  ));
        }

        public void SaveDrums(String fName)
        {
            // A missing model is reported as an ApplicationException rather than skipped.
            if(_percussion == null)
            {
                throw (new ApplicationException("_percussion 为空."));
            }

            _percussion?.Save(fName);
        }

        public void LoadDrums(
                                     String fName,
                                     bool isRhythm = false
                                     )
        {
            // Loading does nothing when there is no model. isRhythm is passed through to
            // Percussion.Load.
            _percussion?.Load(fName, isRhythm);
        }
    }
}
