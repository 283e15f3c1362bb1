/*
 * Turns audio files into analysis frames in two ways. One gives raw 16 kHz mono byte frames with
 * pitch, peak volume and millisecond start and end times; the other gives float frames passed
 * through a Hamming window and NAudio's FFT, producing per-bin FftResult lists. Files are opened
 * with AudioFileReader and sent through MediaFoundationResampler whenever their format differs
 * from the target. Byte-to-float conversion normalizes 16-, 24- and 32-bit samples to roughly [-1,
 * 1]. Calls into TrackPitchApi while samples are built are serialized through one static lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Music.PitchTrack4CS;
using NAudio.Dsp;
using NAudio.Wave;
using NAudio.Wave.SampleProviders;

namespace Music.Audio2.NAudioExt
{
    /// <summary>
    /// NAudio三方库扩展
    /// </summary>
    public static class NAudioExt
    {
        /// <summary>
        /// 默认参数的音频格式(44100Hz,16位,单声道)
        /// </summary>
        public static readonly WaveFormat DefWaveFormat = new WaveFormat(44100, 16, 1);

        /// <summary>
        /// 16000Hz,16位,单声道的音频格式
        /// </summary>
        public static readonly WaveFormat WaveFormat16000 = new WaveFormat(16000, 16, 1);


        /// <summary>
        /// 把wav文件转为音频分析采样
        /// </summary>
        /// <param name="wavFile">wav文件</param>
        /// <param name="bytesPerSample"></param>
        /// <returns></returns>
        public static List<WavSample> GetWavSamples(string wavFile, int bytesPerSample)
        {
            // Frames are read as 16 kHz, 16-bit mono whatever the file's own format, so a
            // bytesPerSample of 3200 means 100 ms per frame.
            var dataList = GetWavByteData(wavFile, bytesPerSample, WaveFormat16000);
            var rt = new List<WavSample>();
            // The lock is shared by every caller, so only one thread at a time runs pitch
            // extraction and the Uninstall1 call that follows it.
            lock (GetWavSamplesLockObject)
            {
                rt = dataList.Select(v => v.GetWavSample(WaveFormat16000)).ToList();
                //释放内存
                TrackPitchApi.Uninstall1();
            }

            // Indexes follow read order starting at 0 and are set after the whole list exists.
            for (var i = 0; i < rt.Count; i++)
            {
                rt[i].Index = i;
            }

            return SetWavSampleListTimes(bytesPerSample, WaveFormat16000, rt);
        }

        private static List<WavSample> SetWavSampleListTimes(int bytesPerSample, WaveFormat waveFormat,
            List<WavSample> wavSampleList)
        {
            // Milliseconds per full frame, found as bytes divided by bytes per millisecond. At
            // 16000 Hz and 16 bits that is 32 bytes/ms, so 3200 bytes gives 100 ms and frame 3
            // spans 300 to 400.
            var sampleTime = bytesPerSample / (waveFormat.SampleRate * waveFormat.BitsPerSample / 1000.0 / 8.0);
            for (var index = 0; index < wavSampleList.Count; index++)
            {
                wavSampleList[index].StartTime = index * sampleTime;
                // A frame shorter than bytesPerSample ends early in proportion to its length; for
                // example 1600 of 3200 bytes lasts 50 ms.
                if (wavSampleList[index].Data.Length == bytesPerSample)
                {
                    wavSampleList[index].EndTime = (index + 1) * sampleTime;
                }
                else
                {
                    wavSampleList[index].EndTime = wavSampleList[index].StartTime +
                                                   sampleTime * (wavSampleList[index].Data.Length / (double)bytesPerSample);
                }
            }

            return wavSampleList;
        }

        /// <summary>
        /// 获取wav文件二进制数据
        /// </summary>
        /// <param name="file">wav文件</param>
        /// <param name="bytesPerSample">每帧读多少字节</param>
        /// <returns></returns>
        public static List<byte[]> GetWavByteData(string file, int bytesPerSample)
        {
            return GetWavByteData(file, bytesPerSample, WaveFormat16000);
        }

        /// <summary>
        /// 获取wav文件二进制数据
        /// </summary>
        /// <param name="file">wav文件</param>
        /// <param name="bytesPerSample">每帧读多少字节</param>
        /// <returns></returns>
        public static List<byte[]> GetWavByteData(string file, int bytesPerSample, WaveFormat waveFormat)
        {
            // Both readers are disposed when the method returns, but the returned arrays are
            // copies and stay valid.
            using (var reader = new AudioFileReader(file))
            {
                if (reader.WaveFormat.Equals(waveFormat))
                {
                    return reader.GetWavByteData(bytesPerSample);
                }

                // Any format mismatch, including sample rate, bit depth, encoding or channel
                // count, sends the stream through the resampler into the requested format.
                using (var resampler = new MediaFoundationResampler(reader, waveFormat))
                {
                    return resampler.GetWavByteData(bytesPerSample);
                }
            }
        }

        /// <summary>
        /// WaveStream转二进制,按缓冲区大小分帧
        /// </summary>
        /// <param name="waveProvider"></param>
        /// <param name="bytesPerSample"></param>
        /// <returns></returns>
        public static List<byte[]> GetWavByteData(this IWaveProvider waveProvider, int bytesPerSample)
        {
            // One buffer is reused for every read, and each frame is copied out with ToArray so
            // later reads don't overwrite earlier entries.
            var buffer = new byte[bytesPerSample];
            var byteBufferList = new List<byte[]>();
            int readCount;
            // The loop stops at the first short read, so a trailing partial frame is dropped and
            // every returned array has exactly bytesPerSample bytes. A stream shorter than one
            // frame gives an empty list.
            while ((readCount = waveProvider.Read(buffer, 0, bytesPerSample)) == bytesPerSample)
            {
                byteBufferList.Add(buffer.Take(readCount).ToArray());
            }

            return byteBufferList;
        }

        /// <summary>
        /// 获取wav文件float数据
        /// </summary>
        /// <param name="wavFile">wav文件</param>
        /// <param name="floatsPerSample">每帧读多少个float</param>
        /// <returns></returns>
        public static List<float[]> GetWavFloatData(string wavFile, int floatsPerSample)
        {
            return GetWavFloatData(wavFile, floatsPerSample, WaveFormat16000);
        }

        /// <summary>
        /// 获取wav文件float数据
        /// </summary>
        /// <param name="wavFile">wav文件</param>
        /// <param name="floatsPerSample">每帧读多少个float</param>
        /// <param name="waveFormat">转成指定音频参数的文件流</param>
        /// <returns></returns>
        public static List<float[]> GetWavFloatData(string wavFile, int floatsPerSample, WaveFormat waveFormat)
        {
            using (var reader = new AudioFileReader(wavFile))
            {
                if (reader.WaveFormat.Equals(waveFormat))
                {
                    return reader.GetWavFloatData(floatsPerSample);
                }

                // The resampler yields bytes in the target format and Pcm16BitToSampleProvider
                // reads them as 16-bit PCM, so this branch expects a 16-bit target such as either
                // predefined format.
                using (var resampler = new MediaFoundationResampler(reader, waveFormat))
                {
                    return new Pcm16BitToSampleProvider(resampler).GetWavFloatData(floatsPerSample);
                }
            }
        }

        /// <summary>
        /// 获取wav文件float数据
        /// </summary>
        /// <param name="sampleProvider"></param>
        /// <param name="floatsPerSample"></param>
        /// <returns></returns>
        public static List<float[]> GetWavFloatData(this ISampleProvider sampleProvider, int floatsPerSample)
        {
            var floatBuffer = new float[floatsPerSample];
            var floatBufferList = new List<float[]>();
            int readCount;
            // Unlike the byte version, reading continues while any samples come back, so the last
            // frame may be shorter than floatsPerSample. GetFftResult filters such frames out.
            while ((readCount = sampleProvider.Read(floatBuffer, 0, floatBuffer.Length)) > 0)
            {
                floatBufferList.Add(floatBuffer.Take(readCount).ToArray());
            }

            return floatBufferList;
        }

        /// <summary>
        /// 多声道数据获取声道0数据
        /// </summary>
        /// <param name="source"></param>
        /// <param name="floatsPerSample"></param>
        /// <returns></returns>
        public static List<float[]> GetFirstChannelData(this ISampleProvider source, int floatsPerSample)
        {
            // Floats arrive interleaved, so reading floatsPerSample times channelCount gives each
            // frame floatsPerSample values per channel.
            var channelCount = source.WaveFormat.Channels;
            var floatDataList = source.GetWavFloatData(floatsPerSample * channelCount);
            if (channelCount == 1)
            {
                return floatDataList;
            }

            var rt = new List<float[]>();
            foreach (var floatData in floatDataList)
            {
                var floatsPerChannel = new float[floatsPerSample];
                // Every channelCount-th value starting at 0 belongs to channel 0. For stereo with
                // floatsPerSample 512, indexes 0, 2, 4 … 1022 fill positions 0 to 511. A short
                // last frame leaves the tail of its array at 0.
                for (var index = 0; index < floatData.Length; index = index + channelCount)
                {
                    floatsPerChannel[index / channelCount] = floatData[index];
                }
                rt.Add(floatsPerChannel);
            }
                
            return rt;
        }

        /// <summary>
        /// 获取采样的一些参数信息
        /// </summary>
        /// <param name="sampleBytes"></param>
        /// <param name="waveFormat"></param>
        /// <returns></returns>
        public static WavSample GetWavSample(this byte[] sampleBytes, WaveFormat waveFormat)
        {
            // Volume is the peak sample scaled by 100, so a peak of 0.5 is stored as 50. Pitch
            // comes from TrackPitchApi working on the raw bytes.
            return new WavSample
            {
                Data = sampleBytes,
                PitchInfo = sampleBytes.GetSamplePitchInfo(),
                Volume = sampleBytes.GetVolume(waveFormat) * 100
            };
        }

        /// <summary>
        /// 获取音高
        /// </summary>
        /// <param name="sampleBytes"></param>
        /// <returns></returns>
        public static PitchInfo GetSamplePitchInfo(this byte[] sampleBytes)
        {
            return TrackPitchApi.GetPitch(sampleBytes);
        }

        /// <summary>
        /// 获取采样音量
        /// </summary>
        /// <param name="sampleBytes"></param>
        /// <param name="waveFormat"></param>
        /// <returns></returns>
        public static double GetVolume(this byte[] sampleBytes, WaveFormat waveFormat)
        {
            // Takes the largest signed channel-0 value, so only positive peaks count. Max throws
            // on an empty sequence, which happens when the conversion returns no samples.
            return sampleBytes.ByteArrayToFloatArray(waveFormat).Select(v => v).Max();
        }


        /// <summary>
        /// 音频转为采样率16000,位深16,单声道
        /// </summary>
        /// <param name="sourceFileName"></param>
        /// <param name="targetFileName"></param>
        public static void ToWave16000(string sourceFileName, string targetFileName)
        {
            using (var reader = new AudioFileReader(sourceFileName))
            {
                using (var resampler = new MediaFoundationResampler(reader, WaveFormat16000))
                {
                    // CreateWaveFile pulls from the resampler until it is exhausted and writes a
                    // 16 kHz, 16-bit mono WAV file.
                    WaveFileWriter.CreateWaveFile(targetFileName, resampler);
                }
            }
        }


        /// <summary>
        /// byte数据转为[-1,1]的float数据
        /// </summary>
        /// <param name="sampleBytes"></param>
        /// <returns></returns>
        public static float[] ByteArrayToFloatArray(this byte[] sampleBytes)
        {
            // Assumes 44100 Hz, 16-bit mono data when no format is given.
            return sampleBytes.ByteArrayToFloatArray(DefWaveFormat);
        }


        /// <summary>
        /// byte数据转为[-1,1]的float数据
        /// </summary>
        /// <param name="sampleBytes"></param>
        /// <param name="waveFormat"></param>
        /// <returns></returns>
        public static float[] ByteArrayToFloatArray(this byte[] sampleBytes, WaveFormat waveFormat)
        {
            var sampleSets = new List<float[]>();
            // Counts samples as total bits divided by channels and bit depth; 3200 bytes of 16-bit
            // mono gives 1600.
            var samplesPerChannel = sampleBytes.Length * 8 / waveFormat.Channels / waveFormat.BitsPerSample;

            // Any bit depth other than 16, 24 or 32 matches no case and yields an empty array.
            switch (waveFormat.BitsPerSample)
            {
                //WAV 文件的 byte[] 数据读取实际上用的是 短整型 ，对应的是 C# 中的 short （16 位）。
                case 16:
                {
                    for (var i = 0; i < samplesPerChannel; i += waveFormat.Channels)
                    {
                        var singleSamples = new float[waveFormat.Channels];
                        for (var j = 0; j < waveFormat.Channels; j++)
                        {
                            // For mono, BlockAlign is 2, so sample i is read at byte 2·i. Dividing
                            // by 32768 maps -32768…32767 to -1…just under 1.
                            var value = BitConverter.ToInt16(sampleBytes, waveFormat.BlockAlign * (j + i));
                            singleSamples[j] = value / 32768f;
                        }

                        sampleSets.Add(singleSamples);
                    }

                    break;
                }
                //24位
                case 24:
                {
                    for (var i = 0; i < samplesPerChannel; i += waveFormat.Channels)
                    {
                        var singleSamples = new float[waveFormat.Channels];
                        for (var j = 0; j < waveFormat.Channels; j++)
                        {
                            var offset = waveFormat.BlockAlign * (j + i);
                            // Little-endian 24-bit sample. Casting the top byte to sbyte
                            // sign-extends it before the shift, so bytes 00 00 80 give -8388608,
                            // which divides to -1.
                            singleSamples[j] = ((sbyte)sampleBytes[offset + 2] << 16 |
                                                sampleBytes[offset + 1] << 8 | sampleBytes[offset]) 
                                               / 8388608f;
                        }

                        sampleSets.Add(singleSamples);
                    }

                    break;
                }
                //WAVE_FORMAT_EXTENSIBLE 文件的 byte[] 数据读取实际上用的是 浮点型 ，对应的是 C# 中的 float （32 位）。
                case 32:
                {
                    // 32-bit data is read as IEEE floats when the encoding says so; otherwise it
                    // is read as signed 32-bit integers scaled by 2^31.
                    if (waveFormat.Encoding == WaveFormatEncoding.IeeeFloat)
                    {
                        //自带float
                        for (var i = 0; i < samplesPerChannel; i += waveFormat.Channels)
                        {
                            var singleSamples = new float[waveFormat.Channels];
                            for (var j = 0; j < waveFormat.Channels; j++)
                            {
                                singleSamples[j] = BitConverter.ToSingle(sampleBytes,
                                    waveFormat.BlockAlign * (j + i));
                            }

                            sampleSets.Add(singleSamples);
                        }
                    }
                    else
                    {
                        for (var i = 0; i < samplesPerChannel; i += waveFormat.Channels)
                        {
                            var singleSamples = new float[waveFormat.Channels];
                            for (var j = 0; j < waveFormat.Channels; j++)
                            {
                                var value = BitConverter.ToInt32(sampleBytes,
                                    waveFormat.BlockAlign * (j + i));
                                singleSamples[j] = (float)(value / 2147483648.0);
                            }

                            sampleSets.Add(singleSamples);
                        }
                    }

                    break;
                }
            }

            // Only the first value of each set is returned, so the result holds a single channel.
            return sampleSets.Select(i => i.FirstOrDefault()).ToArray();
        }

        /// <summary>
        /// 判断是否为2的幂
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        internal static bool IsPowerOfTwo(int x)
        {
            // Clears the lowest set bit: 1024 & 1023 is 0 so 1024 passes, while 1000 & 999 is not
            // 0. An input of 0 also passes.
            return (x & (x - 1)) == 0;
        }

        /// <summary>
        /// 获取傅里叶变换的每帧数据
        /// </summary>
        /// <param name="wavFile"></param>
        /// <param name="fftLength">变换宽度,必须为2的幂</param>
        /// <param name="waveFormat">转成指定音频参数的文件流</param>
        /// <returns></returns>
        public static List<List<FftResult>> GetFftResult(string wavFile, int fftLength = 1024, WaveFormat waveFormat = null)
        {
            if (!IsPowerOfTwo(fftLength))
            {
                throw new ArgumentException("傅里叶变换宽度必须为2的幂");
            }
            if (waveFormat == null)
            {
                waveFormat = DefWaveFormat;
            }
            // Frames shorter than fftLength, normally only the last one, are discarded so every
            // FFT gets a full power-of-two input.
            var wavFloatData = GetWavFloatData(wavFile, fftLength, waveFormat).Where(v => v.Length == fftLength).ToList();
            
            // Pairs each frame with its position so every bin records which frame it came from in
            // SourceDataIndex.
            return wavFloatData.Zip(Enumerable.Range(0, wavFloatData.Count()),
                (v, i) => GetFftResultFromWaveData(v, waveFormat.SampleRate, i)).ToList();
        }

        /// <summary>
        /// 获取傅里叶变换的list结果
        /// </summary>
        /// <param name="wavData"></param>
        /// <param name="sampleRate"></param>
        /// <param name="index">数据源序号</param>
        /// <returns></returns>
        public static List<FftResult> GetFftResultFromWaveData(float[] wavData, int sampleRate, int index = -1)
        {
            // The frame length is the FFT size. With 1024 samples the transform order is 10 and
            // the kept half holds 512 bins.
            var fftLength = wavData.Length;

            if (!IsPowerOfTwo(fftLength))
            {
                throw new ArgumentException("傅里叶变换宽度必须为2的幂");
            }

            //创建fft复数结构数据
            var fftBuffer = CreateFftBuffer(wavData);
            //变换阶数(以2为底的长度对数)
            var m = (int)Math.Log(fftLength, 2);
            //快速傅立叶变换
            fftBuffer = Fft(m, fftBuffer);
            //关于原函数对称处理
            fftBuffer = fftBuffer.Take(fftLength / 2).ToArray();
            //获取傅里叶变换结果
            var fftResults = CreateFftResults(fftLength, fftBuffer, sampleRate);

            // The index is -1 when the caller doesn't supply one.
            fftResults.ForEach(v => v.SourceDataIndex = index);

            return fftResults;
        }

        private static Complex[] CreateFftBuffer(float[] floatDataArray)
        {
            // Complex is a struct, so the assignments below change the array elements in place.
            var fftBuffer = new Complex[floatDataArray.Length];
            for (var i = 0; i < floatDataArray.Length; i++)
            {
                // Each sample is weighted by a Hamming window over the frame length to reduce
                // spectral leakage from cutting the signal into frames. The imaginary part is 0
                // for real input.
                fftBuffer[i].X = (float)(floatDataArray[i] * FastFourierTransform.HammingWindow(i, floatDataArray.Length));
                fftBuffer[i].Y = 0;
            }

            return fftBuffer;
        }

        private static Complex[] Fft(int m, Complex[] fftBuffer)
        {
            // true selects the forward transform. The buffer is transformed in place and the same
            // array is returned.
            FastFourierTransform.FFT(true, m, fftBuffer);
            return fftBuffer;
        }

        private static List<FftResult> CreateFftResults(int fftLength, IReadOnlyCollection<Complex> fftData,
            int sampleRate)
        {
            // Receives only the first half of the spectrum, so its count is fftLength / 2, which
            // is still a power of two when fftLength is 2 or more.
            if (!IsPowerOfTwo(fftData.Count))
            {
                throw new ArgumentException("傅里叶变换宽度必须为2的幂");
            }

            return Enumerable.Range(0, fftData.Count).Zip(fftData, (i, v) =>
            {
                // Bin i is centred on i·sampleRate/fftLength; bin 0 is the DC term (0 Hz, Pitch 0).
                var frequency = (double)(i * sampleRate) / fftData.Count / 2;
                // Magnitude of the bin. With 44100 Hz and 512 kept bins, bin 10 sits at
                // 44100·10/512/2 ≈ 430.7 Hz.
                var intensity = Math.Sqrt(v.X * v.X + v.Y * v.Y);
                // Power is the squared magnitude and is stored separately from Intensity.
                var power = v.X * v.X + v.Y * v.Y;
                return new FftResult(frequency, intensity, power);
            }).ToList();
        }


        /// <summary>
        /// Static, so it serializes GetWavSamples across all threads and calls.
        /// </summary>
        private static readonly object GetWavSamplesLockObject = new object();
    }
}
