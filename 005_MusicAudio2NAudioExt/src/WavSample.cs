using System;

namespace Music.Audio2.NAudioExt
{
    /// <summary>
    /// 采样信息
    /// </summary>
    public class WavSample
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 采样数据
        /// </summary>
        public byte[] Data { get; internal set; }

        /// <summary>
        /// 音高
        /// </summary>
        public PitchTrack4CS.PitchInfo PitchInfo { get; set; }

        /// <summary>
        /// 音量
        /// </summary>
        public double Volume { get; set; }

        /// <summary>
        /// 开始时间
        /// </summary>
        public double StartTime { get; set; }

        /// <summary>
        /// 结束时间
        /// </summary>
        public double EndTime { get; set; }

        /// <summary>
        /// 时长
        /// </summary>
        public double TimeLength => EndTime - StartTime;

        public override string ToString()
        {
            // Times are in milliseconds, as set when the frame list is built.
            return $"Index:\t{Index} 时间段:\t{StartTime}-{EndTime} \t时长:\t{TimeLength} \t音量:\t{Volume} \t{PitchInfo}";
        }

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public WavSample GetClone()
        {
            // Data is not copied, so a clone has Data set to null. A null PitchInfo makes this
            // throw.
            return new WavSample
            {
                PitchInfo = PitchInfo.GetClone(),
                Index = Index,
                Volume = Volume,
                StartTime = StartTime,
                EndTime = EndTime,
            };
        }
    }
}
