/*
 * Converts a frequency in hertz to a fractional MIDI note number where 440 Hz gives 69 and each
 * semitone adds 1; for example, 880 Hz gives 81.
 */
using System;

namespace Music.AudioBase
{
    /// <summary>
    /// 计算相关
    /// </summary>
    public static class Theorem
    {
        /// <summary>
        /// 根据频率计算最接近的音符
        /// </summary>
        /// <param name="freq">频率</param>
        /// <returns></returns>
        public static double FreqToNote(double freq)
        {
            // NaN and frequencies outside (0, 8000) return 0; results in range are not rounded.
            if (!(freq > 0) || !(freq < 8000))
            {
                return 0;
            }

            return 69 + 12 * Math.Log(freq / 440.0, 2);
        }
    }
}
