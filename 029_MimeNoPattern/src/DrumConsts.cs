namespace MimeNo.Pattern
{
    /// <summary>
    /// 鼓模式使用的常
    /// </summary>
    public class DrumConsts
    {
        /// <summary>
        /// 用于一节拍最多拆分成音符数
        /// 每音符份额称为步.
        /// 每一拍的音符内容为0或1,0是无声,1是有声.
        /// 用二进制存储时,用long存储,因此定义为64个步
        /// </summary>
        public static readonly int MaxNoteCount = 64;

        /// <summary>
        /// 强度值为无声
        /// </summary>
        public static readonly int NullIntensity = 0;

        /// <summary>
        /// 强度值为小声
        /// </summary>
        public static readonly int LowIntensity = 1;

        /// <summary>
        /// 强度值为中声
        /// </summary>
        public static readonly int MiddleIntensity = 2;

        /// <summary>
        /// 强度值为大声
        /// </summary>
        public static readonly int HighIntensity = 3;

        /// <summary>
        /// 强度值最大值
        /// </summary>
        public static readonly int MaxIntensity = 4;

        /// <summary>
        /// 强度值默认值(用于绘图)
        /// </summary>
        public static readonly int DefaultIntensity = 3;


        /// <summary>
        /// 鼓的种类数量的最大值
        /// </summary>
        public static readonly int MaxTrackCount = 8;

        /// <summary>
        /// 默认的演奏节奏
        /// </summary>
        public static readonly int DefaultTempo = 80;

        /// <summary>
        /// 每节拍演奏的音数
        /// </summary>
        public static readonly int HitsPerBeat = 4;

        /// <summary>
        /// 默认的拍子数
        /// </summary>
        public static readonly int DefaultBeatCount = 4;
    }
}
