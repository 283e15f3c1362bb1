/*
 * Tests that the MusicXML import builds a score model from one two-part partwise document,
 * checking tracks, master bars, tick timing, ties, chords and lyrics. Other tests check that
 * export followed by import keeps notes, keys and tempos, that the first track flattens into timed
 * notes, and that encrypted and malformed files are opened or refused. Each test instance gets its
 * own temporary folder, made in the constructor and deleted recursively in Dispose, and Write puts
 * every fixture there. Notes flattens every beat of every track into one compact string, so a
 * whole score compares in a single assertion.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Music.MusicXml.Enums;
using Music.MusicXml.Export;
using Music.MusicXml.Import;
using Music.MusicXml.Model;
using Xunit;

namespace Tests.Model
{
    public class ScoreImportTests : IDisposable
    {
        // Part 1 (3/4, G major, quarter = 90): D5 dotted quarter, F#5 eighth, G4 tied into bar 2;
        // bar 2 changes to F major at 120 and holds the tied G4, a rest and the chord C5+E5 on "la".
        // Part 2: the chord C3+G3 as a dotted half, then a whole-bar rest.
        private const string Xml = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<!DOCTYPE score-partwise PUBLIC ""-//Recordare//DTD MusicXML 3.0 Partwise//EN"" ""http://www.musicxml.org/dtds/partwise.dtd"">
<score-partwise version=""3.0"">
  <work><work-title>Test</work-title></work>
  <part-list>
    <score-part id=""P1""><part-name>Voice</part-name>
      <score-instrument id=""P1-I1""><instrument-name>Voice</instrument-name></score-instrument>
      <midi-instrument id=""P1-I1""><midi-channel>1</midi-channel><midi-program>54</midi-program></midi-instrument>
    </score-part>
    <score-part id=""P2""><part-name>Piano</part-name></score-part>
  </part-list>
  <part id=""P1"">
    <measure number=""1"">
      <attributes><divisions>2</divisions><key><fifths>1</fifths><mode>major</mode></key>
        <time><beats>3</beats><beat-type>4</beat-type></time><clef><sign>G</sign><line>2</line></clef></attributes>
      <direction placement=""above""><direction-type><metronome><beat-unit>quarter</beat-unit><per-minute>90</per-minute></metronome></direction-type><sound tempo=""90""/></direction>
      <note><pitch><step>D</step><octave>5</octave></pitch><duration>3</duration><voice>1</voice><type>quarter</type><dot/></note>
      <note><pitch><step>F</step><alter>1</alter><octave>5</octave></pitch><duration>1</duration><voice>1</voice><type>eighth</type></note>
      <note><pitch><step>G</step><octave>4</octave></pitch><duration>2</duration><tie type=""start""/><voice>1</voice><type>quarter</type></note>
    </measure>
    <measure number=""2"">
      <attributes><key><fifths>-1</fifths></key></attributes>
      <direction><sound tempo=""120""/></direction>
      <note><pitch><step>G</step><octave>4</octave></pitch><duration>2</duration><tie type=""stop""/><voice>1</voice><type>quarter</type></note>
      <note><rest/><duration>2</duration><voice>1</voice><type>quarter</type></note>
      <note><pitch><step>C</step><octave>5</octave></pitch><duration>2</duration><voice>1</voice><type>quarter</type><lyric number=""1""><syllabic>single</syllabic><text>la</text></lyric></note>
      <note><chord/><pitch><step>E</step><octave>5</octave></pitch><duration>2</duration><voice>1</voice><type>quarter</type></note>
      <barline location=""right""><bar-style>light-heavy</bar-style></barline>
    </measure>
  </part>
  <part id=""P2"">
    <measure number=""1"">
      <attributes><divisions>1</divisions><clef><sign>F</sign><line>4</line></clef></attributes>
      <note><pitch><step>C</step><octave>3</octave></pitch><duration>3</duration><voice>1</voice><type>half</type><dot/></note>
      <note><chord/><pitch><step>G</step><octave>3</octave></pitch><duration>3</duration><voice>1</voice><type>half</type><dot/></note>
    </measure>
    <measure number=""2"">
      <note><rest measure=""yes""/><duration>3</duration><voice>1</voice></note>
    </measure>
  </part>
</score-partwise>";

        /// <summary>
        /// Named with a fresh GUID so runs never share a folder; xUnit builds a new instance per
        /// test, so each test also gets its own folder.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "model-tests-" + Guid.NewGuid().ToString("N"));

        public ScoreImportTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes the out subfolder that the export test writes
            // into.
            Directory.Delete(_dir, true);
        }

        /// <summary>
        /// Returns the full path so a test can pass it straight to FromXmlFile.
        /// </summary>
        private string Write(string name, byte[] data)
        {
            var file = Path.Combine(_dir, name);
            File.WriteAllBytes(file, data);
            return file;
        }

        private string Write(string name, string text, bool bom = false)
        {
            // With bom set, the UTF-8 preamble goes in front of the text, so the importer must
            // cope with a byte order mark before the XML declaration.
            return Write(name, (bom ? Encoding.UTF8.GetPreamble() : new byte[0]).Concat(Encoding.UTF8.GetBytes(text)).ToArray());
        }

        private static string Notes(Score score)
        {
            // Walks tracks, then staffs, bars, voices and beats in order, so all of track one's
            // notes come before track two's. A rest prints as r plus its duration; otherwise the
            // beat's notes are joined by +, each as name/duration, one dot per dot and ~ on a tie
            // start. Duration is cast to int, so a quarter prints 4 and a dotted quarter D5 prints
            // D5/4.
            return string.Join(" ", score.Tracks.SelectMany(t => t.Staffs).SelectMany(s => s.Bars).SelectMany(b => b.Voices)
                .SelectMany(v => v.Beats).Select(b => b.IsRest
                    ? $"r{(int)b.Duration}"
                    : string.Join("+", b.Notes.Select(n => $"{n.NameWithAccidental}/{(int)b.Duration}{new string('.', b.Dots)}{(n.IsTieStart ? "~" : "")}"))));
        }

        [Fact]
        public void FromXmlFile_ReadsTracksMasterBarsBeatsAndNotes()
        {
            // The fixture is written with a BOM here, unlike in the other tests.
            var score = Score.FromXmlFile(Write("a.xml", Xml, bom: true));

            Assert.Equal("Test", score.Title);
            Assert.Equal(new[] { "Voice", "Piano" }, score.Tracks.Select(t => t.Name));
            // The text gives midi-program 54, and the model is expected to hold 53.
            Assert.Equal(53, score.Tracks[0].PlaybackInfo.Program);
            Assert.False(score.Tracks[0].PlaybackInfo.IsPiano);
            Assert.Equal("P1-I1", score.Tracks[0].ScoreInstrument.Single().Id);
            // Divisions stay per track: part one counts 2 per quarter, part two only 1.
            Assert.Equal(new[] { 2, 1 }, score.Tracks.Select(t => t.Divisions));

            Assert.Equal(2, score.MasterBars.Count);
            var (m1, m2) = (score.MasterBars[0], score.MasterBars[1]);
            Assert.Equal((3, 4, 1), (m1.TimeSignatureNumerator, m1.TimeSignatureDenominator, m1.KeySignature));
            // Bar two keeps the 3/4 time of bar one while its key changes to -1 fifths.
            Assert.Equal((3, 4, -1), (m2.TimeSignatureNumerator, m2.TimeSignatureDenominator, m2.KeySignature));
            Assert.Equal((90, "quarter", 90), (m1.TempoAutomation.Value, m1.BeatUnit, m1.PerMinute));
            Assert.Equal(120, m2.TempoAutomation.Value);
            Assert.Equal((BarLineLocation.Right, BarStyle.LightHeavy), (m2.BarlineLocaion, m2.BarStyle));
            Assert.Equal(90, score.Tempo);
            // Ticks do not depend on divisions: a 3/4 bar spans 2880, so a quarter is 960 ticks
            // and bar two ends at 5760.
            Assert.Equal((0L, 2880L, 5760L), (m1.StartTime, m2.StartTime, m2.EndTime));

            // The tied G4 carries ~ only on its first half, and the measure rest of part two is
            // expected as r2.
            Assert.Equal("D5/4. F#5/8 G4/4~ G4/4 r4 C5/4+E5/4 C3/2.+G3/2. r2", Notes(score));
            var bars = score.Tracks[0].Staffs[0].Bars;
            var stop = bars[1].Voices[0].Beats[0].Notes[0];
            Assert.True(stop.IsTieStop);
            // Same, not Equal: the stop note must link to the very start note object in the bar
            // before.
            Assert.Same(bars[0].Voices[0].Beats[2].Notes[0], stop.TieStartNote);
            var chord = bars[1].Voices[0].Beats[2];
            Assert.Equal((false, true), (chord.Notes[0].IsChordTone, chord.Notes[1].IsChordTone));
            Assert.Equal("la", chord.LyricText);
            Assert.Equal(Syllabic.Single, chord.MusicXmlLyrics[0].Syllabic);
            // A dotted quarter at 960 ticks per quarter gives 960 × 1.5 = 1440.
            Assert.Equal(1440, bars[0].Voices[0].Beats[0].CalculateDuration());
            // The F clef is declared only in bar one of part two, so bar two must inherit it.
            Assert.Equal(Clef.F4, score.Tracks[1].Staffs[0].Bars[1].Clef);
            // C3 is expected as 36 in this model's numbering, in which C5 is 60.
            Assert.Equal(36, score.Tracks[1].Staffs[0].Bars[0].Voices[0].Beats[0].Notes[0].RealValue);
        }

        [Fact]
        public void ExportThenImport_GivesTheSameNotesBack()
        {
            var score = Score.FromXmlFile(Write("a.xml", Xml));
            // No out folder is made here, so the export must create it before writing.
            var file = Path.Combine(_dir, "out", "b.musicXml");
            score.ToXmlFile(file);
            var again = Score.FromXmlFile(file);

            Assert.Equal(Notes(score), Notes(again));
            // The ?. keeps the comparison from throwing if a bar has no tempo automation.
            Assert.Equal(score.MasterBars.Select(m => (m.KeySignature, m.TimeSignatureNumerator, m.TempoAutomation?.Value)),
                again.MasterBars.Select(m => (m.KeySignature, m.TimeSignatureNumerator, m.TempoAutomation?.Value)));
            // The tie across the bar line must survive the round trip, not just the note names.
            Assert.True(again.Tracks[0].Staffs[0].Bars[1].Voices[0].Beats[0].Notes[0].IsTieStop);

            // A generated score opens the same way from its own MusicXML text.
            var generated = Music.MusicXml.FeatureExtract.ScoreGenerate.CreateScore(new[] { "4C0", "5B3" });
            // ToXmlText gives the MusicXML as a string, and writing it without a BOM and reading
            // it back checks that it parses as a file.
            var text = Score.FromXmlFile(Write("c.xml", generated.ToXmlText()));
            Assert.Equal("C4/1 Bb5/1", Notes(text));
        }

        [Fact]
        public void ResolveMusicXmlOfFirstTrack_GivesTheFirstVoiceTempoAndKey()
        {
            var score = Score.FromXmlFile(Write("a.xml", Xml));
            // Only the first track is read; tempo and key come from bar one even though bar two
            // changes both.
            var notes = score.ResolveMusicXmlOfFirstTrack(out var tempo, out var keySig);

            Assert.Equal((90, 1), (tempo, keySig));
            // Six entries from seven notes: the rest is kept with value 0, the tied G4 appears
            // twice, and of the chord only C5 is kept while the chord tone E5 is left out.
            Assert.Equal(new[] { 62, 66, 55, 55, 0, 60 }, notes.Select(n => n.RealValue));
            Assert.Equal(new[] { 0, 0, 0, 1, 1, 1 }, notes.Select(n => n.BarIndex));
            // Start times follow the durations: 0, then +1440 for the dotted quarter, +480 for the
            // eighth to reach 1920, +960 to the bar line at 2880, then quarters at 3840 and 4800.
            Assert.Equal(new long[] { 0, 1440, 1920, 2880, 3840, 4800 }, notes.Select(n => n.AbsoluteDisplayStartTime));
            // 4800 + 960 = 5760, the end of bar two.
            Assert.Equal(5760, notes[5].AbsoluteDisplayEndTime);
            // A note without a lyric gives an empty string, not null.
            Assert.Equal(("F#5", "la", ""), (notes[1].NoteName, notes[5].LyricText, notes[0].LyricText));
        }

        [Fact]
        public void FromXmlFile_OpensEncryptedScoresWithTheKeyAndRefusesOtherFiles()
        {
            const string key = "0123456789abcdef";
            // Builds fixtures the way the importer is expected to decrypt them: AES in ECB mode
            // with PKCS7 padding, keyed by the UTF-8 bytes of the 16-character key, which makes
            // AES-128.
            byte[] Encrypt(string text)
            {
                using var aes = Aes.Create();
                aes.Key = Encoding.UTF8.GetBytes(key);
                return aes.EncryptEcb(Encoding.UTF8.GetBytes(text), PaddingMode.PKCS7);
            }

            var encrypted = Score.FromXmlFile(Write("e.staff", Encrypt(Xml)), key);
            Assert.Equal(2, encrypted.Tracks.Count);

            // Each cause has its own failure: a missing path gives FileNotFoundException, and a
            // .txt extension or an empty file gives FileLoadException. A decrypted document whose
            // root is not a score gives FormatException. Non-XML text in a plain .xml file
            // surfaces as a CryptographicException or a subclass of it, hence ThrowsAny.
            Assert.Throws<FileNotFoundException>(() => Score.FromXmlFile(Path.Combine(_dir, "missing.xml")));
            Assert.Throws<FileLoadException>(() => Score.FromXmlFile(Write("a.txt", Xml)));
            Assert.Throws<FileLoadException>(() => Score.FromXmlFile(Write("empty.xml", new byte[0])));
            Assert.Throws<FormatException>(() => Score.FromXmlFile(Write("other.staff", Encrypt("<opus/>")), key));
            Assert.ThrowsAny<CryptographicException>(() => Score.FromXmlFile(Write("plain.xml", "no score here")));
        }
    }
}
