using System.Collections.Generic;
using MimeNo.Pattern.Structure;

namespace MimeNo.Pattern
{
    /// <summary>
    /// 模式序列器: walks the pattern step by step at the tempo, hands out one sample provider for
    /// each hit that starts in the next block (delayed to its exact sample) and reports each step
    /// through the pattern's PlayingAction.
    /// </summary>
    internal class PatternSequencer
    {
        /// <summary>
        /// 模式
        /// </summary>
        private readonly DrumPattern _pattern;

        /// <summary>
        /// 距下一步开始的帧数(相对于下一块的开头)
        /// </summary>
        private double _framesToNextStep;

        /// <summary>
        /// 节奏
        /// </summary>
        public int Tempo { get; set; }

        /// <summary>
        /// 每节拍的步数,0 时用 DrumConsts.HitsPerBeat
        /// </summary>
        public int PerBeatSteps { get; set; }

        /// <summary>
        /// 下一步的位置(步号),设为0即回到模式开头
        /// </summary>
        public int PatternPosition
        {
            get => _patternPosition;
            set
            {
                _patternPosition = value;
                _framesToNextStep = 0;
            }
        }

        private int _patternPosition;

        public PatternSequencer(DrumPattern pattern)
        {
            _pattern = pattern;
            Tempo = pattern.Tempo;
        }

        /// <summary>
        /// 取得在接下来 sampleCount 个采样内开始的打击
        /// </summary>
        /// <param name="sampleCount">采样数(所有声道合计)</param>
        public IEnumerable<MusicSampleProvider> GetNextMixerInputs(int sampleCount)
        {
            var inputs = new List<MusicSampleProvider>();
            var noteCount = _pattern.NoteCount;
            var waveFormat = _pattern.WaveFormat;
            if (noteCount <= 0 || waveFormat == null || Tempo <= 0)
            {
                return inputs;
            }

            var channels = waveFormat.Channels;
            var frames = sampleCount / channels;
            var stepsPerBeat = PerBeatSteps > 0 ? PerBeatSteps : DrumConsts.HitsPerBeat;
            var framesPerStep = waveFormat.SampleRate * 60.0 / Tempo / stepsPerBeat;

            while (_framesToNextStep < frames)
            {
                var step = _patternPosition % noteCount;
                var delay = (int)_framesToNextStep * channels;
                for (var track = 0; track < _pattern.DrumCount; track++)
                {
                    if (_pattern.Tracks[track].IsEnabled && _pattern[track, step])
                    {
                        var input = _pattern.GetSampleProvider(track, step);
                        input.DelayBy = delay;
                        inputs.Add(input);
                    }
                }

                _pattern.PlayingAction?.Invoke(_pattern, new DrumPlayingEvent
                {
                    NoteCount = noteCount,
                    NoteStep = step,
                    Position = step * framesPerStep / waveFormat.SampleRate,
                    PositionRate = (double)step / noteCount,
                });

                _patternPosition = (step + 1) % noteCount;
                _framesToNextStep += framesPerStep;
            }

            _framesToNextStep -= frames;
            return inputs;
        }
    }
}
