namespace Music.MusicXml.Model
{
    /// <summary>
    /// MusicXML &lt;slur&gt;: Type is start, continue or stop. Strings start empty and Number at
    /// -1, like Tuplet.
    /// </summary>
    public class Slur
    {
        public string Type { get; set; } = string.Empty;
        public int Number { get; set; } = -1;
        public string Position { get; set; } = string.Empty;
        public string Placement { get; set; } = string.Empty;
        public string Orientation { get; set; } = string.Empty;

        public Slur Clone()
        {
            return (Slur)MemberwiseClone();
        }
    }
}
