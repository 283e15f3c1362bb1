/*
 * Loads a score from a file, stream or byte buffer, all funnelling into the byte overload, which
 * parses MusicXML text directly and otherwise decrypts with AES and tries again before handing the
 * text to the importer and optional compatibility fixer. ResolveMusicXmlOfFirstTrack then flattens
 * the first track, staff and voice into one summary per rest or sounding beat, plus tempo and the
 * first key signature.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using BaseExtensions;
using Music.MusicXml.Model;

namespace Music.MusicXml.Import
{
    public static class ScoreLoader
    {
        /// <summary>
        /// Existence and non-empty content are checked before the extension, so a missing file
        /// reports FileNotFoundException even when its extension is wrong.
        /// </summary>
        internal static Model.Score LoadScore(string musicXmlFile, string aesKey = "", bool compatibleWithJava = true)
        {
            var fileExists = File.Exists(musicXmlFile);
            if (!fileExists)
            {
                throw new FileNotFoundException("文件不存在.", musicXmlFile);
            }
            var buffer = File.ReadAllBytes(musicXmlFile);
            if (buffer == null || buffer.Length == 0)
            {
                throw new FileLoadException("无法读取指定的曲谱文件:" + musicXmlFile, nameof(musicXmlFile));
            }

            var ext = Path.GetExtension(musicXmlFile);
            // The extension test ignores case and accepts .xml, .staff and .musicXml, so
            // "song.MUSICXML" passes while "song.txt" throws.
            if (string.Compare(ext, ".xml", StringComparison.OrdinalIgnoreCase) != 0)
            {
                if (string.Compare(ext, ".staff", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    if (string.Compare(ext, ".musicXml", StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        throw new FileLoadException($"文件扩展名错误,应该为 .xml 或 .staff 或 .musicXml", nameof(musicXmlFile));
                    }
                }
            }

            return LoadScore(buffer, aesKey, compatibleWithJava);
        }

        internal static Model.Score LoadScore(Stream stream, string aesKey = "", bool compatibleWithJava = true)
        {
            // The buffer is sized from the stream's Length, so the stream must support seeking.
            var buffer = new byte[stream.Length];
            stream.Read(buffer, 0, buffer.Length);
            return LoadScore(buffer, aesKey, compatibleWithJava);
        }

        internal static Model.Score LoadScore(byte[] byteData, string aesKey = "", bool compatibleWithJava = true)
        {
            if (byteData == null)
            {
                throw new ArgumentNullException(nameof(byteData));
            }
            if (byteData.Length == 0)
            {
                throw new FileLoadException("无效的曲谱数据,数据为长度为0.", nameof(byteData));
            }

            // Plain MusicXML is recognised by the "score-partwise" element name anywhere in the
            // UTF-8 text, and any other content is treated as encrypted.
            var text = Encoding.UTF8.GetString(byteData, 0, byteData.Length);
            if (text.Contains("score-partwise"))
            {
                return LoadMusicXmlScoreFromText(text, compatibleWithJava);
            }

            if (string.IsNullOrEmpty(aesKey))
            {
                aesKey = "YOUR_AES_KEY";
            }
            if (string.IsNullOrEmpty(aesKey))
            {
                throw new FormatException("曲谱文件格式错误,无法识别是文件数据.");
            }

            // The decrypted bytes are decoded again and checked for the same marker, and if it is
            // still absent the data is rejected with FormatException.
            byteData = AesHelper.Decrypt(byteData, aesKey);
            text = InternalCommon.ToString(byteData);
            if (text.Contains("score-partwise"))
            {
                return LoadMusicXmlScoreFromText(text, true);
            }

            throw new FormatException("曲谱文件格式错误,无法识别是文件数据.");
        }

        internal static Model.Score LoadMusicXmlScoreFromText(string xmlText, bool compatibleWithJava = true)
        {
            // A null importer result becomes a FormatException.
            var score = MusicXml2Importer.ReadScore(xmlText);
            if (score != null)
            {
                if (compatibleWithJava)
                {
                    CompatibilityFixer.FixCompatibility(score);
                }
                return score;
            }
            throw new FormatException("给定的曲谱数据异常,无法读取曲谱.");
        }

        /// <summary>
        /// Returns null, not an empty list, when the first staff has no bars, and tempo and keySig
        /// then stay 0.
        /// </summary>
        public static List<NoteSummary> ResolveMusicXmlOfFirstTrack(this Model.Score score, out int tempo, out int keySig)
        {
            tempo = 0;
            keySig = 0;
            var musicTrack = score?.Tracks?.FirstOrDefault();
            var staff = musicTrack?.Staffs?.FirstOrDefault();
            var bars = staff?.Bars;
            if (bars == null || bars.Count == 0)
            {
                return null;
            }

            var noteId = 0;

            tempo = score.GetTempo();
            keySig = score.MasterBars[0].KeySignature;

            var notes = new List<NoteSummary>();
            var barIndex = 0;
            foreach (var bar in bars)
            {
                // Only the first voice of each bar is read, and a bar whose first voice has no
                // beats adds nothing but still advances barIndex.
                var beats = bar.Voices?.FirstOrDefault()?.Beats;
                if (beats != null && beats.Count > 0)
                {
                    foreach (var beat in beats)
                    {
                        NoteSummary note = null;
                        var lyricText = beat.LyricText ?? string.Empty;
                        // A rest becomes a summary with RealValue 0, IsX false and no NoteName.
                        if (beat.IsRest)
                        {
                            note = new NoteSummary(noteId, barIndex, 0, beat.AbsoluteDisplayStartTime, beat.AbsoluteDisplayEndTime, lyricText, false);
                            notes.Add(note);
                        }
                        else
                        {
                            // Only the first note of a chord is kept, and a non-rest beat with no
                            // notes yields no summary.
                            var first = beat.Notes?.FirstOrDefault();
                            if (first != null)
                            {
                                var X = false;
                                if (first.NoteHead?.Type != null)
                                {
                                    // The head type is lowercased before the comparison, so "X"
                                    // and "x" both set IsX.
                                    X = first.NoteHead.Type.ToLower() == "x";
                                }
                                note = new NoteSummary(noteId, barIndex, first.RealValue, beat.AbsoluteDisplayStartTime, beat.AbsoluteDisplayEndTime, lyricText, X)
                                {
                                    NoteName = first.NameWithAccidental
                                };
                                notes.Add(note);
                            }
                        }
                        // The id advances for every beat, including skipped empty ones, so ids can
                        // have gaps: if the third beat has no notes, the summaries carry ids 0, 1
                        // and 3.
                        noteId++;
                    }
                }
                barIndex++;
            }

            return notes;
        }
    }
}
