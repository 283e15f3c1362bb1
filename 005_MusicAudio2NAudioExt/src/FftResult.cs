/*
 * Holds one frequency bin of a spectrum and keeps derived values in step with their inputs:
 * setting Frequency recomputes the MIDI-style Pitch, and setting Intensity recomputes Db, which
 * IsSignificant then tests.
 */
using System;

namespace Music.Audio2.NAudioExt
{
    /// <summary>
    /// 快速傅里叶变换结果
    /// </summary>
    public class FftResult
    {
        private double _frequency;
        private double _intensity;

        /// <summary>
        /// 音高
        /// </summary>
        public double Pitch { get; private set; }

        /// <summary>
        /// 频率 Hz
        /// </summary>
        public double Frequency
        {
            get => _frequency;
            set
            {
                _frequency = value;
                UpdatePitch();
            }
        }

        /// <summary>
        /// 显著(有意义的?)
        /// </summary>
        public bool IsSignificant => Db > -20;

        /// <summary>
        /// Decibel form of Intensity as 10·log10. An intensity of 0.01 gives -20 dB, which
        /// IsSignificant rejects because it needs strictly more than -20. An intensity of 0 gives
        /// negative infinity.
        /// </summary>
        public double Db { get; private set; }

        /// <summary>
        /// 强度
        /// </summary>
        public double Intensity
        {
            get => _intensity;
            set
            {
                _intensity = value;
                Db = 10 * Math.Log10(Intensity);
            }
        }

        /// <summary>
        /// 功率
        /// </summary>
        public double Power { get; set; }

        /// <summary>
        /// 数据源下标
        /// </summary>
        public int SourceDataIndex { get; set; }

        public FftResult(double frequency, double intensity, double power)
        {
            Frequency = frequency;
            Intensity = intensity;
            Power = power;
            UpdatePitch();
        }

        private void UpdatePitch()
        {
            // MIDI note number: 440 Hz gives 69 and 220 Hz gives 57. Frequencies outside the open
            // range 0 to 33000 give 0.
            Pitch = (Frequency > 0 && Frequency < 33000) ? (69 + 12 * Math.Log(Frequency / 440, 2)) : 0;
            // Frequencies below about 8.2 Hz would give a negative note number, so they are
            // clamped to 0 as well.
            if (Pitch < 0)
            {
                Pitch = 0;
            }
        }

        public override string ToString()
        {
            return $"强度\t{Intensity},Pitch\t{Pitch}";
        }
    }
}
