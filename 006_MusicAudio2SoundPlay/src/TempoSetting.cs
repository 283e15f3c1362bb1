namespace Music.Audio2.SoundPlay.Tempo.Setting
{
    /// <summary>
    /// 速度设置: how a chosen tempo turns into a playback speed.
    /// </summary>
    public static class TempoSetting
    {
        /// <summary>
        /// 速度比例: the tempo chosen over the file's own tempo; 1 for a file without a tempo.
        /// </summary>
        public static double GetSpeed(int tempo, int fileTempo)
        {
            return fileTempo <= 0 ? 1 : (double)tempo / fileTempo;
        }
    }
}
