using Music.MusicXml.Model;

namespace Music.MusicXml
{
    /// <summary>
    /// Prepares a score for the MusicXML that the other side reads: measures numbered from 1 in
    /// list order, each bar linked to its neighbours and master bar, durations filled in.
    /// </summary>
    public static class CompatibilityFixer
    {
        /// <summary>
        /// Returns a fixed, finished copy; the score passed in is only read, so a score that
        /// borrows master bars or bars from another score leaves that score as it was.
        /// </summary>
        public static Score FixCompatibility(Score score)
        {
            var result = score.DeepClone();
            foreach (var track in result.Tracks)
            {
                if (track.Divisions <= 0)
                {
                    track.Divisions = Utils.Utils.QuarterTimeInTick;
                }
            }
            return result.Finish();
        }
    }
}
