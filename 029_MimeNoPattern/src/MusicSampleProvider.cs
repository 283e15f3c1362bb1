using System;
using NAudio.Wave;

namespace MimeNo.Pattern
{
    /// <summary>
    /// Plays one drum sample once: DelayBy samples of silence, then SampleData[StartIndex..StartIndex+Length]
    /// scaled by Volume. It ends (reads short) when the sample is over, so the mixer drops it.
    /// </summary>
    public class MusicSampleProvider : ISampleProvider
    {
        /// <summary>
        /// 声音来源
        /// </summary>
        private readonly SampleSource _sampleSource;

        /// <summary>
        /// 已读出的采样数(含延迟)
        /// </summary>
        private int _position;

        /// <summary>
        /// 音量(1.0为原音量)
        /// </summary>
        public float Volume { get; set; } = 1.0f;

        /// <summary>
        /// 开始发声前的静音采样数(所有声道合计)
        /// </summary>
        public int DelayBy { get; set; }

        public WaveFormat WaveFormat => _sampleSource.SampleWaveFormat;

        public MusicSampleProvider(SampleSource sampleSource)
        {
            _sampleSource = sampleSource;
        }

        public int Read(float[] buffer, int offset, int count)
        {
            var written = 0;
            while (written < count && _position < DelayBy)
            {
                buffer[offset + written++] = 0;
                _position++;
            }

            var sampleIndex = _position - DelayBy;
            var samplesToCopy = Math.Min(_sampleSource.Length - sampleIndex, count - written);
            for (var n = 0; n < samplesToCopy; n++)
            {
                buffer[offset + written++] = _sampleSource.SampleData[_sampleSource.StartIndex + sampleIndex + n] * Volume;
            }

            _position += Math.Max(samplesToCopy, 0);
            return written;
        }
    }
}
