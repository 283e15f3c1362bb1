/*
 * Renders a spectrogram bitmap from per-frame FFT bins, with one column per frame and one row per
 * bin, low frequencies at the bottom. Each bin's intensity is normalized by the largest intensity
 * in the whole set and mapped onto a ramp that fills red, then green, then blue. Bins rejected by
 * the optional filter, or whose red value comes out at zero, stay black. The file overload
 * computes the bins through NAudioExt.GetFftResult, optionally scales them, and hands them back
 * through the out parameter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using NAudio.Wave;

namespace Music.Audio2.NAudioExt
{
    /// <summary>
    /// 色谱图创建帮助类
    /// </summary>
    public static class SpectralCreator
    {
        /// <summary>
        /// 创建色谱图
        /// </summary>
        /// <param name="wavFile">Wav文件</param>
        /// <param name="fftResults">返回的傅里叶变化结果</param>
        /// <param name="fftLength">变换宽度,必须为2的幂</param>
        /// <param name="waveFormat">转成指定音频参数的文件流</param>
        /// <param name="filter">过滤条件,根据傅里叶变化结果进行过滤</param>
        /// <param name="colorScale">色彩比例,会裁剪色彩</param>
        /// <param name="intensityScale">傅里叶变化强度数据缩放比例</param>
        /// <returns></returns>
        public static Bitmap CreateSpectral(string wavFile, out List<List<FftResult>> fftResults
            , int fftLength = 1024, WaveFormat waveFormat = null
            , Func<FftResult, bool> filter = null, float colorScale = 1, float intensityScale = 1)
        {
            // The caller receives these same FftResult objects, including any intensity scaling
            // applied below.
            fftResults = NAudioExt.GetFftResult(wavFile, fftLength, waveFormat);

            //调整强度
            if (Math.Abs(intensityScale - 1) > 0.00001)
            {
                fftResults.ForEach(v => v.ForEach(x => x.Intensity = x.Intensity * intensityScale));
            }

            return fftResults.CreateSpectral(filter, colorScale);
        }

        /// <summary>
        /// 傅里叶变换数据图片化
        /// 宽度是时间,高度是不同范围的频率振幅数据
        /// </summary>
        /// <param name="fftDataSet"></param>
        /// <param name="filter"></param>
        /// <param name="colorScale">色彩比例,会裁剪色彩</param>
        public static Bitmap CreateSpectral(this List<List<FftResult>> fftDataSet, Func<FftResult, bool> filter = null, float colorScale = 1)
        {
            var fftColumnMaxCount = fftDataSet.Count();
            // Height follows the longest frame, so frames with different bin counts all fit.
            var fftRowMaxCount = fftDataSet.Max(v => v.Count());
            var bitmap = new Bitmap(fftColumnMaxCount, fftRowMaxCount, PixelFormat.Format32bppPArgb);

            //取最大强度
            var maxIntensity = fftDataSet.SelectMany(v => v).Max(v => v.Intensity);

            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(Color.Black);
                for (var index = 0; index < fftDataSet.Count; index++)
                {
                    for (var yIndex = 0; yIndex < fftDataSet[index].Count; yIndex++)
                    {
                        var fftValue = fftDataSet[index][yIndex];
                        if (filter != null && !filter(fftValue))
                        {
                            continue;
                        }

                        //红色占满前768振幅(3*256),元素null默认0
                        var redValue = (int)(768 * (fftValue.Intensity / maxIntensity) * colorScale);
                        //如果红色占满后则绿色开始,
                        var greenValue = 0;
                        //绿色占满则蓝色开始
                        var blueValue = 0;
                        // Example: a bin at half the maximum with colorScale 1 gives red 384,
                        // which becomes red 255 and green 129. At the maximum, 768 becomes 255,
                        // 255, 255 after clamping.
                        if (redValue > 255)
                        {
                            //红色占满
                            greenValue = redValue - 255;
                            redValue = 255;

                            //绿色占满
                            if (greenValue > 255)
                            {
                                blueValue = greenValue - 255;
                                greenValue = 255;

                                //爆表
                                if (blueValue > 255)
                                {
                                    blueValue = 255;
                                }
                            }
                        }

                        // Bins whose scaled value is 0 or below draw nothing and keep the black
                        // background.
                        if (redValue > 0)
                        {
                            var color = Color.FromArgb(255, redValue, greenValue, blueValue);
                            try
                            {
                                //位图索引从左上角开始,取反使低频显示在下方
                                bitmap.SetPixel(index, fftRowMaxCount - yIndex - 1, color);
                            }
                            catch (Exception e)
                            {
                                // Logs the failure and rethrows it unchanged.
                                Console.WriteLine(e);
                                throw;
                            }
                        }
                    }
                }

                return bitmap;
            }
        }
    }
}
