namespace Music.MusicXml.Model
{
    /// <summary>
    /// The words of a master bar's direction, e.g. a section name.
    /// </summary>
    public class Section
    {
        public string Text { get; set; } = string.Empty;
    }
}
