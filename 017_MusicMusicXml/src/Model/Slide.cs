namespace Music.MusicXml.Model
{
    /// <summary>
    /// MusicXML &lt;slide&gt;: Type is start or stop.
    /// </summary>
    public class Slide
    {
        public string Type { get; set; } = string.Empty;
        public int Number { get; set; } = -1;

        public Slide Clone()
        {
            return (Slide)MemberwiseClone();
        }
    }
}
