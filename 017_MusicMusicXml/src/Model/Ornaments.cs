/*
 * Stores one ornament as plain strings: its type, its text, and the long, approach, departure and
 * slash attributes. Each starts as an empty string. Clone creates a fresh instance and fills it
 * through CopyTo, which copies every field.
 */
using System;

namespace Music.MusicXml.Model
{
    /// <summary>
    /// 波音
    /// </summary>
    public class Ornaments
    {
        /// <summary>
        /// 波音类型
        /// </summary>
        public string OrnamentType { get; set; }

        /// <summary>
        /// 颤音类型
        /// </summary>
        public string AttType { get; set; }

        public string Text { get; set; }

        public string AttLong { get; set; }
        public string AttApproach { get; set; }
        public string AttDeparture { get; set; }
        public string AttSlash { get; set; }

        public Ornaments()
        {
            OrnamentType = String.Empty;
            AttType = string.Empty;
            Text = String.Empty;
            AttLong = string.Empty;
            AttApproach = string.Empty;
            AttDeparture = string.Empty;
            AttSlash = string.Empty;
        }

        /// <summary>
        /// A null src is ignored and dst is left as it was. dst must not be null because its fields
        /// are assigned directly.
        /// </summary>
        public static void CopyTo(Ornaments src,Ornaments dst)
        {
            if (src == null) return;
            dst.OrnamentType = src.OrnamentType;
            dst.AttType = src.AttType;
            dst.Text = src.Text;
            dst.AttLong = src.AttLong;
            dst.AttApproach = src.AttApproach;
            dst.AttDeparture = src.AttDeparture;
            dst.AttSlash = src.AttSlash;
        }

        public Ornaments Clone()
        {
            var dst= new Ornaments();
            CopyTo(this, dst);

            return dst;
        }
    }
}
