/*
 * ScorePlayer turns an assigned score into a MIDI file and plays it through the inherited MIDI
 * player, with optional looping over a range of bars. Setting Score deletes the file at MidiFile,
 * copies the score's tempo to the player and generates a new file. Loop bars are stored as
 * zero-based bar indices, with -1 meaning unset. The SetLoop…ByBar methods toggle these indices
 * and keep start no later than end. Before playback, OnPlaying rebuilds the MIDI with the player's
 * current tempo and converts the loop bars to time positions; Dispose deletes the file.
 */
using System;
using System.Linq;
using Music.Audio2.SoundPlay;
using Music.MusicXml.Model;
using Music.Audio2.Midi;
using System.IO;
using Music.AudioBase;

namespace Music.Audio2.Controls
{
    public class ScorePlayer : InnerMidiPlayer, IScorePlayer
    {
        private Score _score;

        public Score Score
        {
            get => _score;
            set
            {
                // Object.Equals also covers null on either side, so assigning the same score (or
                // null twice) skips file deletion, regeneration and the change notification.
                if (Object.Equals(_score, value))
                {
                    return;
                }

                //如果存在临时文件，则删除之.
                if (!string.IsNullOrWhiteSpace(MidiFile)) File.Delete(MidiFile);

                _score = value;

                OnPropertyChanged(nameof(Score));

                // With a null score no tempo is copied and no new MIDI file is generated.
                if (_score != null)
                {
                    Tempo = _score.Tempo;
                    MidiFile = MusicXmlToAudio.ToMidi(_score);
                }

            }
        }

        /// <summary>
        /// 根据小节号设置循环开始位置。
        ///
        /// 规则：如果 barId 与当前值不同(或者 NULL)，则设置为指定的值。如果 barId 与当前值相同，则取消循环开始位置(设为 -1)。
        ///       如果设置为指定的值，则同时检测 LoopEndBarId 是否已设置，如果已设置，且其值比 LoopStartBarId 要小，
        ///       则将 LoopEndBarId 设置为 LoopStartBarId。
        /// </summary>
        /// <param name="barId">小节数。NULL(或<0)将设定循环开始位置为无效。</param>
        /// <remarks>
        /// 不可以在 LoopStartBarIdChanged 方法中调用此方法，会发生死循环。
        /// </remarks>
        public void SetLoopStartByBar(int? barId)
        {
            // A repeated value toggles the start off: with start 3, calling with 3 sets -1. Null
            // while start is already -1 compares unequal, but it stores -1 again, which the setter
            // ignores.
            if (LoopStartBarId == barId)
            {
                LoopStartBarId = -1;
            }
            else
            {
                LoopStartBarId = barId ?? -1;

                // Pulls the end forward so the range is never reversed: with end 4, calling with 5
                // sets both start and end to 5.
                if (LoopEndBarId != -1 && LoopEndBarId < LoopStartBarId)
                    LoopEndBarId = LoopStartBarId;
            }
        }

        /// <summary>
        /// 侦测循环开始位置(小节号)发生改变.
        /// </summary>
        public event EventHandler<PropertyChangedArgs<int>> LoopStartBarIdChanged;

        private int _loopStartBarId = -1;

        /// <summary>
        /// 获取或设置开始循环位置(小节ID).
        /// 设置为 -1 表示不循环。
        /// </summary>
        /// <remarks>
        /// 建议使用 SetLoopStartByBar 方法，而不是直接设置本属性，这可以避免一些问题。
        /// </remarks>
        public int LoopStartBarId
        {
            get => _loopStartBarId;
            set
            {
                // Events fire only on a real change, so direct sets of the same value raise no
                // notification.
                if (_loopStartBarId != value)
                {
                    int old = _loopStartBarId;
                    _loopStartBarId = value;

                    OnPropertyChanged(nameof(LoopStartBarId));

                    LoopStartBarIdChanged?.Invoke(this, new PropertyChangedArgs<int>() { NewValue = value, OldValue = old });
                }
            }
        }



        /// <summary>
        /// 根据小节号设置循环结束位置。
        ///
        /// 如果小节号与当前值不同(或者 NULL)，则设置为指定的值。如果 barId 与当前值相同，则取消循环结束位置(设为 -1)。
        ///
        /// 如果设置为指定的值，则同时检测 LoopStartBarId 是否已设置，如果已设置，且其值比 LoopEndBarId 要大，
        /// 则将 LoopStartBarId 设置为 LoopEndBarId。
        /// </summary>
        /// <param name="barId">小节数。NULL(或<0)将设定循环结束位置为无效。</param>
        /// <remarks>
        /// 不可以在 LoopEndBarIdChanged 方法中调用此方法，会发生死循环。
        /// </remarks>
        public void SetLoopEndByBar(int? barId)
        {
            if (LoopEndBarId == barId)
            {
                LoopEndBarId = -1;
            }
            else
            {
                LoopEndBarId = barId ?? -1;

                // Mirrors the start rule: with start 6, calling with 2 sets both end and start to
                // 2.
                if (LoopStartBarId != -1 && LoopStartBarId > LoopEndBarId)
                    LoopStartBarId = LoopEndBarId;
            }
        }

        /// <summary>
        /// 侦测循环结束位置(小节号)发生改变.
        /// </summary>
        public event EventHandler<PropertyChangedArgs<int>> LoopEndBarIdChanged;

        private int _loopEndBarId = -1;

        /// <summary>
        /// 获取或设置结束循环位置(小节ID).
        /// 设置为 -1 表示不循环。
        /// </summary>
        /// <remarks>
        /// 建议使用 SetLoopEndByBar 方法，而不是直接设置本属性，这可以避免一些问题。
        /// </remarks>
        public int LoopEndBarId
        {
            get => _loopEndBarId;
            set
            {
                // Unlike LoopStartBarId, this uses an early return; the braced block below runs
                // only when the value changed.
                if (_loopEndBarId == value) return;
                {
                    int old = _loopEndBarId;
                    _loopEndBarId = value;

                    OnPropertyChanged(nameof(LoopEndBarId));

                    LoopEndBarIdChanged?.Invoke(this, new PropertyChangedArgs<int>() { NewValue = value, OldValue = old });
                }
            }
        }

        #region 重写方法

        protected override void OnPlaying()
        {

            //如果存在临时文件，则删除之.
            if (!string.IsNullOrWhiteSpace(MidiFile)) File.Delete(MidiFile);

            if (Score != null)
            {
                // The player's Tempo is written back into the score so tempo changes made after
                // assignment reach the regenerated MIDI; this changes the Score object itself.
                Score.Tempo = Tempo;
                MidiFile = MusicXmlToAudio.ToMidi(Score);
            }

            if (LoopStartBarId >= 0 && Score != null)
            {
                // Indices at or beyond MasterBars.Count throw here, when playback starts, rather
                // than when the property is set.
                if (LoopStartBarId >= Score.MasterBars.Count)
                    throw new InvalidOperationException("属性 LoopStartBarId 值超出了曲谱小节数量.");

                // The start uses the bar's StartTime and the end uses its EndTime, so start 2 and
                // end 2 loop over all of bar 2.
                LoopStartPos = Score.MasterBars[LoopStartBarId].StartTime;
            }
            else
            {
                // Without a valid start bar or a score, looping starts at position 0.
                LoopStartPos = 0;
            }

            if (LoopEndBarId >= 0 && Score != null)
            {
                if (LoopEndBarId >= Score.MasterBars.Count)
                    throw new InvalidOperationException("属性 LoopEndBarId 值超出了曲谱小节数量.");

                LoopEndPos = Score.MasterBars[LoopEndBarId].EndTime;
            }
            else
            {
                // Without a valid end bar or a score, LoopEndPos takes the -1 unset value.
                LoopEndPos = -1;
            }

        }

        /// <summary>
        /// The MIDI file is deleted before base disposal.
        /// </summary>
        public override void Dispose()
        {
            //如果存在临时文件，则删除之.
            if (!string.IsNullOrWhiteSpace(MidiFile)) File.Delete(MidiFile);

            base.Dispose();
        }
        #endregion
    }
}
