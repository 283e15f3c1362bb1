using System;

namespace Music.MetronomeModule.Metronome
{
    /// <summary>
    /// 击拍事件参数
    /// </summary>
    public class HitBeatEventArgs : EventArgs
    {
        public HitBeatEventArgs(int times, int counting)
        {
            Times = times;
            Counting = counting;
        }

        /// <summary>
        /// 第几小节(从1开始)
        /// </summary>
        public int Times { get; }

        /// <summary>
        /// 小节中的第几拍(从1开始)
        /// </summary>
        public int Counting { get; }
    }
}
