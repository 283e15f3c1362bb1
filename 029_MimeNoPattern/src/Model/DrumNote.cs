/*
 * One step of a track: whether it is hit, and its intensity, both freely settable.
 */
namespace MimeNo.Pattern.Model
{
    /// <summary>
    /// 鼓点：特定时间点上，特定的打击乐设备的一击（音符）
    /// </summary>
    public class DrumNote
    {
        public bool IsHit { get; set; }
        public int Intensity { get; set; }

        internal DrumNote(bool bChecked, int intensity)
        {
            IsHit = bChecked;
            Intensity = intensity;
        }
    }
}
