/*
 * Parses MusicXML text as int or double, returning the caller's fallback for null, blank or
 * malformed text. The element overloads pass the element's Value (null when the element is
 * missing) to the string overloads, which trim and parse in the invariant culture.
 */
using System.Globalization;
using System.Xml.Linq;

namespace Music.MusicXml.Internal
{
    /// <summary>
    /// Numbers read from MusicXML text, with a fallback for a missing or malformed value.
    /// </summary>
    internal static class XmlValue
    {
        public static int ToInt(XElement element, int fallback)
        {
            return ToInt(element?.Value, fallback);
        }

        public static int ToInt(string text, int fallback)
        {
            // Integer style rejects a decimal point, so "2.0" yields the fallback.
            return int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : fallback;
        }

        public static double ToDouble(XElement element, double fallback)
        {
            return ToDouble(element?.Value, fallback);
        }

        public static double ToDouble(string text, double fallback)
        {
            // Float style allows a sign, decimal point and exponent but no thousands separator, so
            // "1,5" yields the fallback.
            return double.TryParse(text?.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : fallback;
        }
    }
}
