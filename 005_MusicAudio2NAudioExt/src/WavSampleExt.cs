/*
 * Copies and trims lists of WavSample, where a sample counts as voiced when its pitch value
 * exceeds 0.0001.
 */
using System.Collections.Generic;
using System.Linq;

namespace Music.Audio2.NAudioExt
{
    /// <summary>
    /// 采样扩展类
    /// </summary>
    public static class WavSampleExt
    {
        /// <summary>
        /// 深度克隆
        /// </summary>
        /// <param name="sourceList"></param>
        /// <returns></returns>
        public static List<WavSample> GetCloneList(this List<WavSample> sourceList)
        {
            var rt = new WavSample[sourceList.Count];
            for (int i = 0; i < sourceList.Count; i++)
            {
                // WavSample.GetClone copies pitch, index, volume and times but not Data, so clones
                // carry no audio bytes.
                rt[i] = sourceList[i].GetClone();
            }
            return rt.ToList();
        }

        /// <summary>
        /// 去掉分析数据的头尾静音(有声数据开始,有声数据结束)
        /// </summary>
        /// <param name="wavSamples"></param>
        public static List<WavSample> TrimSamples(this List<WavSample> wavSamples)
        {
            // Example: pitch values 0, 0, 220, 0, 330, 0 keep 220, 0, 330. A list with no voiced
            // sample comes back empty, because the right trim returns an empty list.
            return wavSamples.TrimLeftSamples().TrimRightSamples();
        }

        /// <summary>
        /// 去掉分析数据的头静音段(有声数据开始,无声数据开始)
        /// </summary>
        /// <param name="wavSamples"></param>
        public static List<WavSample> TrimLeftSamples(this List<WavSample> wavSamples)
        {
            var index = wavSamples.FindIndex(v => v.PitchInfo.PitchValue > 0.0001);
            if (index != -1)
            {
                // GetRange makes a new list, but the WavSample objects are shared with the input.
                return wavSamples.GetRange(index, wavSamples.Count - index);
            }
            // With no voiced sample the left trim keeps everything, unlike the right trim.
            return new List<WavSample>(wavSamples);
        }

        /// <summary>
        /// 去掉分析数据的尾静音段(有声数据开始,无声数据开始)
        /// </summary>
        /// <param name="wavSamples"></param>
        public static List<WavSample> TrimRightSamples(this List<WavSample> wavSamples)
        {
            var index = wavSamples.FindLastIndex(v => v.PitchInfo.PitchValue > 0.0001);
            if (index != -1)
            {
                return wavSamples.GetRange(0, index + 1);
            }
            return new List<WavSample>();
        }
    }
}
