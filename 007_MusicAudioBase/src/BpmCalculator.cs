namespace Music.AudioBase
{
    /// <summary>
    /// Integer conversions built on 60,000,000, the number of microseconds in a minute. Zero input
    /// throws DivideByZeroException.
    /// </summary>
    public static class BpmCalculator
    {
        /// <summary>
        /// BPM转换到Tempo
        /// </summary>
        /// <param name="bpm"></param>
        /// <returns></returns>
        public static int Bpm2Tempo(int bpm)
        {
            // Result is microseconds per beat, truncated. For example, 120 gives 500000 and 7
            // gives 8571428.
            return 60000000 / bpm;
        }

        /// <summary>
        /// Tempo转换到BPM
        /// </summary>
        /// <param name="tempo"></param>
        /// <returns></returns>
        public static int Tempo2Bpm(int tempo)
        {
            // Inverse of Bpm2Tempo, also truncated. For example, 500000 gives 120.
            return 60000000 / tempo;
        }
    }
}
