namespace Music.MusicXml.Configure
{
    /// <summary>
    /// Drawing defaults of the score views.
    /// </summary>
    public static class Defaults
    {
        /// <summary>
        /// Zoom factor of the staff drawing; sizes given for scale 1 are multiplied by it.
        /// </summary>
        public static float Scale { get; set; } = 1.0f;
    }
}
