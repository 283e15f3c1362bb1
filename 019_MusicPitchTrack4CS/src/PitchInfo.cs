namespace Music.PitchTrack4CS
{
    /// <summary>
    /// 音高检测结果。
    /// </summary>
    public class PitchInfo
    {
        /// <summary>
        /// 获取或设置一个值，该值指示是否检测到音高。
        /// </summary>
        public bool HasPitch { get; set; }

        /// <summary>
        /// 获取或设置音高值（单位：MIDI 音符号，可带小数，440 Hz 为 69；无音高为 0）。
        /// </summary>
        public double PitchValue { get; set; }

        /// <summary>
        /// Tab-separated so the flag and value can be split into columns when logged.
        /// </summary>
        public override string ToString()
        {
            return string.Format("检测到音高\t{0}\t音高值\t{1}", HasPitch, PitchValue);
        }

        public PitchInfo()
        { } // End Constructor

        /// <summary>
        /// haveVoice becomes HasPitch; pitchValue is a fractional MIDI note number (69 for 440 Hz).
        /// </summary>
        public PitchInfo(bool haveVoice, double pitchValue)
        {
            this.HasPitch = haveVoice;
            this.PitchValue = pitchValue;
        } // End Constructor

        /// <summary>
        /// Shallow copy is enough because both members are value types.
        /// </summary>
        public PitchInfo GetClone() => new PitchInfo { HasPitch = this.HasPitch, PitchValue = this.PitchValue };
    }
}
