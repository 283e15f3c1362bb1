namespace Music.AudioBase
{
    /// <summary>
    /// Midi控制
    /// </summary>
    public interface IMidiController
    {
        /// <summary>
        /// Midi总时长
        /// </summary>
        /// <returns></returns>
        long GetLengthInMidiTickWithTempo();

        /// <summary>
        /// Midi播放位置(毫秒)
        /// </summary>
        /// <returns></returns>
        double GetPositionInMillisecondsByMidi();

        /// <summary>
        /// Midi播放位置(MIDI Tick)
        /// </summary>
        /// <returns></returns>
        long GetPositionInMidiTick();

        /// <summary>
        /// 导出midi到Wav或MP3
        /// </summary>
        /// <param name="midiFile">要导出的Midi文件路径</param>
        /// <param name="outputFile">目标输出文件路径</param>
        /// <param name="isMp3">是否导出为MP3</param>
        void ExportMidi2WavOrMp3(string midiFile, string outputFile, bool isMp3 = false);
    }
}
