using System.Collections.Generic;

namespace Music.MusicXml.Model
{
    /// <summary>
    /// Tracks joined by a MusicXML &lt;part-group&gt;.
    /// </summary>
    public class TrackGroup
    {
        public string Name { get; set; }
        public List<Track> Tracks { get; } = new List<Track>();
    }
}
