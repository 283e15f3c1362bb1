using System;
using System.IO;
using Music.MusicXml.Enums;
using Music.MusicXml.FeatureExtract;
using Music.MusicXml.Model;

namespace Tests.Audio
{
    /// <summary>
    /// Points SoundFontLibrary at Debian's GM SoundFont (package timgm6mb-soundfont) through the
    /// SoundFontLibrary.json that it reads beside the executable, before its first use.
    /// </summary>
    internal static class AudioTestFiles
    {
        public const string SoundFontFile = "/usr/share/sounds/sf2/TimGM6mb.sf2";

        private static readonly Lazy<bool> LibraryWritten = new Lazy<bool>(() =>
        {
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SoundFontLibrary.json"),
                "[{\"Name\":\"TimGM6mb\",\"FileName\":\"" + SoundFontFile + "\",\"Instruments\":[" +
                "{\"MidiInstrumentId\":0,\"InstrumentName\":\"Piano\"},{\"MidiInstrumentId\":40,\"InstrumentName\":\"Violin\",\"AlternateName1\":\"V\"}]}]");
            return true;
        });

        public static void UseTestSoundFont() => _ = LibraryWritten.Value;

        /// <summary>
        /// Two bars of 4/4 at 120: a melody track of quarter notes C4 D4 E4 F4 | G4 A4 B4 C5 and an
        /// accompaniment track of whole notes C3 | G2.
        /// </summary>
        public static Score CreateScore()
        {
            var score = ScoreGenerate.CreateBlankScore(2, 4, 4, 0, 120);
            score.Tempo = 120;
            var melody = new[] { "4C0", "4D0", "4E0", "4F0", "4G0", "4A0", "4B0", "5C0" };
            for (int i = 0; i < melody.Length; i++)
            {
                var beat = ScoreGenerate.CreateBeat(Duration.Quarter);
                score.Tracks[0].Staffs[0].Bars[i / 4].Voices[0].AddBeat(beat);
                beat.AddNote(ScoreGenerate.CreateNote(melody[i]));
            }

            var accompaniment = new Track(1);
            score.AddTrack(accompaniment);
            foreach (var code in new[] { "3C0", "2G0" })
            {
                var bar = ScoreGenerate.CreateBar();
                accompaniment.Staffs[0].AddBar(bar);
                var beat = ScoreGenerate.CreateBeat(Duration.Whole);
                bar.Voices[0].AddBeat(beat);
                beat.AddNote(ScoreGenerate.CreateNote(code));
            }

            return score.Finish();
        }

        public static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
    }
}
