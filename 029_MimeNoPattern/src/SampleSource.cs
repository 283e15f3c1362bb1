/*
 * Holds a whole sound decoded into a float array, together with its format, plus a start index and
 * length for the part to use. CreateFromWaveFile reads a WAV file completely into memory this way.
 */
using NAudio.Wave;

namespace MimeNo.Pattern
{
    public class SampleSource
    {
        /// <summary>
        /// 采样
        /// </summary>
        public float[] SampleData { get; private set; }

        /// <summary>
        /// 波长格式
        /// </summary>
        public WaveFormat SampleWaveFormat { get; private set; }


        /// <summary>
        /// 起始索引
        /// </summary>
        public int StartIndex { get; private set; }

        /// <summary>
        /// 长度
        /// </summary>
        public int Length { get; private set; }


        /// <summary>
        /// Uses the whole array: start 0 and a length equal to the sample count.
        /// </summary>
        public SampleSource(float[] sampleData, WaveFormat waveFormat) : this(sampleData, waveFormat, 0, sampleData.Length)
        {
        }
        public SampleSource(float[] sampleData, WaveFormat waveFormat, int startIndex, int length)
        {
            SampleData = sampleData;
            SampleWaveFormat = waveFormat;
            StartIndex = startIndex;
            Length = length;
        }

        /// <summary>
        /// 从声音文件中创建 SampleSource 对象.
        /// </summary>
        /// <param name="fileName">文件名</param>
        /// <returns>声音来源</returns>
        static public SampleSource CreateFromWaveFile(string fileName)
        {
            using (var reader = new WaveFileReader(fileName))
            {
                var sampleProvide = reader.ToSampleProvider();
                // Counts samples across all channels from the byte length. For example, 88200
                // bytes of 16-bit audio give 88200 / 2 = 44100 floats.
                int sampleCount = (int)(reader.Length / (reader.WaveFormat.BitsPerSample / 8));

                float[] sampleData = new float[sampleCount];
                // The stored format is the sample provider's IEEE float format, not the file's
                // original encoding.
                sampleProvide.Read(sampleData, 0, sampleData.Length);
                return new SampleSource(sampleData, sampleProvide.WaveFormat);
            }
        }
    }
}
