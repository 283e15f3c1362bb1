/*
 * Holds a volume for one track index and rejects any value above 1 whenever Volume is set,
 * including through the constructor and GetClone.
 */
using System;

namespace Music.AudioBase
{
    /// <summary>
    /// 音轨音量
    /// </summary>
    public class TrackVolume
    {
        /// <summary>
        /// The initial 1 is always overwritten, because the constructor assigns through the setter.
        /// </summary>
        private float _volume = 1;

        public TrackVolume(int trackIndex, float volume)
        {
            TrackIndex = trackIndex;
            Volume = volume;
        }

        /// <summary>
        /// 获取克隆实例
        /// </summary>
        /// <returns></returns>
        public TrackVolume GetClone()
        {
            return new TrackVolume(TrackIndex, Volume);
        }

        /// <summary>
        /// 音轨序号
        /// </summary>
        public int TrackIndex { get; set; }

        /// <summary>
        /// 音量
        /// </summary>
        public float Volume
        {
            get => _volume;
            set
            {
                // Only the upper bound is checked: 1 passes and 1.01 throws, while 0 and negative
                // values are stored unchanged.
                if (value > 1)
                {
                    throw new ArgumentOutOfRangeException(nameof(Volume), $"超出范围的音量值 {value}");
                }

                _volume = value;
            }
        }

        public override string ToString()
        {
            return $"音轨:{TrackIndex},音量:{Volume}";
        }
    }
}
