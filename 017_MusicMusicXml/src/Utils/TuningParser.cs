/*
 * Parses tuning names such as "E4" into a note name and an octave number. Parse walks the string
 * once, collecting letters and '#' into the note and digits into the octave, and returns null as
 * soon as anything is invalid. IsTuning and GetTuningForText both go through Parse;
 * GetTuningForText turns null into -1 and otherwise returns the result's RealValue. GetToneForText
 * maps a note name to its semitone offset from C.
 */
using BaseExtensions;
using MoreLinq;
using Music.MusicXml.Model;

namespace Music.MusicXml.Utils
{
    public static class TuningParser
    {
        public static bool IsTuning(string strName)
        {
            return Parse(strName) != null;
        }

        private static TuningParseResult Parse(string strName)
        {
            var strNote = string.Empty;
            var strOctave = string.Empty;

            var intLength = strName.Length;
            for (var i = 0; i < intLength; i++)
            {
                var c = strName[i];
                if (c.IsCharNumber(false))
                {
                    // A digit before any letter rejects the string, so "4E" returns null.
                    if (string.IsNullOrEmpty(strNote))
                        return null;
                    strOctave += ModelUtils.StringFromCharCode(c);
                }
                else if (((c >= 0x41 && c <= 0x5A)) || // upper alpha
                    ((c >= 0x61 && c <= 0x7A)) || // lower alpha
                    (c == 0x23)) // sharp
                {
                    // Letters after digits still join the note, so "E4b" yields note "eb" with
                    // octave 4.
                    strNote += ModelUtils.StringFromCharCode(c);
                }
                else return null;
            }

            // Both parts are required: "E" or "4" alone returns null.
            if (string.IsNullOrEmpty(strOctave) || string.IsNullOrEmpty(strNote))
                return null;

            var result = new TuningParseResult
            {
                Octave = InternalCommon.ParseInt(strOctave),
                Note = strNote.ToLower(),
            };
            // The note is already lowercased here. An unrecognized name such as "x" gets 0, the
            // same as "c", so "x4" still parses.
            result.NoteValue = GetToneForText(result.Note);

            return result;
        }

        public static int GetTuningForText(string strText)
        {
            var result = Parse(strText);
            if (result == null)
                return -1;
            return result.RealValue;
        }

        /// <summary>
        /// Sharps and flats that sound the same share a value in 0 to 11, for example "Bb" and "A#"
        /// both give 10.
        /// </summary>
        public static int GetToneForText(string strNote)
        {
            switch (strNote.ToLower())
            {
                case "c": return 0x00;
                case "c#":
                case "db": return 0x01;
                case "d": return 0x02;
                case "d#":
                case "eb": return 0x03;
                case "e": return 0x04;
                case "f": return 0x05;
                case "f#":
                case "gb": return 0x06;
                case "g": return 0x07;
                case "g#":
                case "ab": return 0x08;
                case "a": return 0x09;
                case "a#":
                case "bb": return 0x0A;
                case "b": return 0x0B;
                default: return 0; // valor inválido
            }
        }
    }
}
