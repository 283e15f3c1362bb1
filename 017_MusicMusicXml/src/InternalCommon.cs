using System.Globalization;
using System.Text;

namespace Music.MusicXml
{
    /// <summary>
    /// Text helpers of the importer.
    /// </summary>
    internal static class InternalCommon
    {
        /// <summary>
        /// Decodes UTF-8 bytes; a leading byte-order mark is dropped.
        /// </summary>
        public static string ToString(byte[] data)
        {
            return Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
        }

        /// <summary>
        /// The integer in the text, or 0 when it holds none.
        /// </summary>
        public static int ParseInt(string text)
        {
            return int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
        }
    }

    internal static class ModelUtils
    {
        public static string StringFromCharCode(char c)
        {
            return c.ToString();
        }
    }
}
