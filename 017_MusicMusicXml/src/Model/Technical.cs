namespace Music.MusicXml.Model
{
    /// <summary>
    /// One child of MusicXML &lt;technical&gt;: TechnicalType is the element name (e.g. "fingering"),
    /// Text its content.
    /// </summary>
    public class Technical
    {
        public string TechnicalType { get; set; } = string.Empty;
        public string Text { get; set; } = string.Empty;
    }
}
