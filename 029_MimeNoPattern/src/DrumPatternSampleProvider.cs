/*
 * Turns a drum pattern into a continuous float sample stream for NAudio. Each Read asks
 * PatternSequencer which inputs to start within the requested span, adds them to a
 * MixingSampleProvider at the current volume, and mixes them. Tempo, PerBeatSteps and Position
 * pass straight through to the sequencer, while Volume is applied here.
 */
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace MimeNo.Pattern
{
    internal class DrumPatternSampleProvider : ISampleProvider
    {
        /// <summary>
        /// 采样混音器
        /// </summary>
        private readonly MixingSampleProvider _mixer;

        /// <summary>
        /// 模式序列器
        /// </summary>
        private readonly PatternSequencer _sequencer;

        /// <summary>
        /// 节奏
        /// </summary>
        public int Tempo
        {
            get
            {
                return _sequencer.Tempo;
            }
            set
            {
                _sequencer.Tempo = value;
            }
        }

        /// <summary>
        /// 每节拍的节数
        /// </summary>
        public int PerBeatSteps
        {
            get
            {
                return _sequencer.PerBeatSteps;
            }
            set
            {
                _sequencer.PerBeatSteps = value;
            }
        }

        /// <summary>
        /// 波形格式
        /// </summary>
        public WaveFormat WaveFormat { get; }

        /// <summary>
        /// 采样位置
        /// </summary>
        public int Position
        {
            get
            {
                return _sequencer.PatternPosition;
            }
            set
            {
                _sequencer.PatternPosition = value;
            }
        }

        /// <summary>
        /// 音量(0-100)
        /// </summary>
        public int Volume { get; set; } = 100;

        public DrumPatternSampleProvider(DrumPattern pattern)
        {
            _sequencer = new PatternSequencer(pattern);
            // The output format is the pattern's cached format, taken from its first track, and
            // the mixer is built on it. The mixer accepts only inputs that share that format.
            WaveFormat = pattern.WaveFormat;

            _mixer = new MixingSampleProvider(WaveFormat);
        }

        public int Read(
                           float[] buffer,
                           int offset,
                           int count
                           )
        {
            var mixerInputs = _sequencer.GetNextMixerInputs(count);
            foreach(var mixerInput in mixerInputs)
            {
                _mixer.AddMixerInput(mixerInput);
                // A Volume from 0 to 100 becomes a gain of Volume / 100, so 80 gives 0.8 and the
                // export value 120 gives 1.2.
                mixerInput.Volume = Volume / 100f;
            }

            var read = _mixer.Read(
                           buffer,
                           offset,
                           count
                           );

            // The tail is zero-filled so Read always returns count. A shorter result would be
            // taken as the end of the stream.
            while(read < count)
            {
                buffer[offset + read++] = 0;
            }

            return(read);
        }
    }
}
