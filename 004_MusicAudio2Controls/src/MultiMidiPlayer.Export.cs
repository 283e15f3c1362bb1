namespace Music.Audio2.Controls
{
    public partial class MultiMidiPlayer
    {
        #region #导出 ExportMidi2WavOrMp3 实现

        /// <summary>
        /// Exported through the main player, which is added first when there is none.
        /// </summary>
        public void ExportMidi2WavOrMp3(string midiFile, string outputFile, bool isMp3 = false)
        {
            MakeSureMainMidiPlayerExists();
            MainMidiPlayer.ExportMidi2WavOrMp3(midiFile, outputFile, isMp3);
        }

        #endregion
    }
}
