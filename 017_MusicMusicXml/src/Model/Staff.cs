using System.Collections.Generic;
using System.Linq;

namespace Music.MusicXml.Model
{
    /// <summary>
    /// One staff of a track; its bars line up by index with the score's master bars.
    /// </summary>
    public class Staff
    {
        public Track ParentTrack { get; set; }
        public List<Bar> Bars { get; } = new List<Bar>();

        /// <summary>
        /// Appends the bar and links it to the previous one.
        /// </summary>
        public void AddBar(Bar bar)
        {
            bar.ParentStaff = this;
            bar.IndexInStaff = Bars.Count;
            bar.PreviousBar = Bars.LastOrDefault();
            bar.NextBar = null;
            if (bar.PreviousBar != null)
            {
                bar.PreviousBar.NextBar = bar;
            }
            Bars.Add(bar);
        }
    }
}
