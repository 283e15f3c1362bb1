namespace MimeNo.VideoPlayer
{
    /// <summary>
    /// Class FilePart.
    /// </summary>
    public class FilePart
    {
        /// <summary>
        /// Pairs a display name with the name of its file.
        /// </summary>
        public string Name { get; set; }

        public string FileName { get; set; }
    }
}
