using Music.MusicXml.Utils;

namespace Music.MusicXml.Model
{
    /// <summary>
    /// How a track sounds: MIDI program (0-based, 0 = piano) and channel (0-based).
    /// </summary>
    public class PlaybackInfo
    {
        public int Program { get; set; }
        public int Channel { get; set; }

        /// <summary>
        /// Programs 0-7 are the General MIDI piano family; the percussion channel never is.
        /// </summary>
        public bool IsPiano => Channel != Utils.Utils.PercussionChannel && Program >= 0 && Program < 8;

        public PlaybackInfo Clone()
        {
            return (PlaybackInfo)MemberwiseClone();
        }
    }
}
