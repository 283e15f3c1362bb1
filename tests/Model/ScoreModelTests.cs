/*
 * Tests for the score model and its helpers. The tests build scores from note codes with
 * ScoreGenerate and then check several things: bar and beat timing and linking, beat durations,
 * renumbering after edits, ties across clones and bar moves, MusicXML output, feature extraction,
 * rhythm-pattern names, interval and key lookups, and tuning-text parsing. Most tests use a fresh
 * score from the shared Codes array, and each one calls Finish before checking ties or times on a
 * hand-built score.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Music.MusicXml.Enums;
using Music.MusicXml.Export;
using Music.MusicXml.FeatureExtract;
using Music.MusicXml.Model;
using Music.MusicXml.Utils;
using Xunit;

namespace Tests.Model
{
    public class ScoreModelTests
    {
        /// <summary>
        /// Each code gives one whole-note bar. The test pitches are 48 and 52, and 56 for "4G2",
        /// which is also spelled with a forced sharp; the octave-4 C lands on 48.
        /// </summary>
        private static readonly string[] Codes = { "4C0", "4E0", "4G2" };

        [Fact]
        public void CreateScore_GivesOneWholeNoteBarPerCode_LinkedAndTimed()
        {
            // Each bar is a whole note of 3840 ticks, so the master bars start at 0, 3840 and
            // 7680, and the last one ends at 11520.
            var score = ScoreGenerate.CreateScore(Codes);
            var bars = score.Tracks[0].Staffs[0].Bars;

            Assert.Equal(3, score.MasterBars.Count);
            Assert.Equal(3, bars.Count);
            Assert.Equal(new[] { 48, 52, 56 }, bars.Select(b => b.Voices[0].Beats.Single().Notes.Single().RealValue));
            Assert.Equal(NoteAccidentalMode.ForceSharp, bars[2].Voices[0].Beats[0].Notes[0].AccidentalMode);
            Assert.All(bars, b => Assert.True(b.IsFull()));
            Assert.Equal(new long[] { 0, 3840, 7680 }, score.MasterBars.Select(m => m.StartTime));
            Assert.Equal(11520, score.MasterBars[2].EndTime);
            Assert.Same(bars[1].Voices[0].Beats[0], bars[0].Voices[0].Beats[0].NextBeat);
            Assert.Same(score.MasterBars[2], bars[2].MasterBar);
            Assert.Equal(3840, bars[1].Voices[0].Beats[0].AbsoluteDisplayStartTime);
        }

        [Fact]
        public void CalculateDuration_CountsDotsTupletsAndGrace()
        {
            // A quarter is 960 ticks. One dot adds 480 to give 1440, and a second dot adds 240
            // more to give 1680. A triplet eighth is 480 * 2 / 3 = 320.
            Assert.Equal(960, ScoreGenerate.CreateBeat(Duration.Quarter).CalculateDuration());
            Assert.Equal(1440, ScoreGenerate.CreateBeat(Duration.Quarter, 1).CalculateDuration());
            Assert.Equal(1680, ScoreGenerate.CreateBeat(Duration.Quarter, 2).CalculateDuration());
            Assert.Equal(320, ScoreGenerate.CreateBeat(Duration.Eighth, 0, 3).CalculateDuration());
            var grace = ScoreGenerate.CreateBeat(Duration.Eighth);
            // A grace beat still has a nominal duration of 60, but its TimeLength is 0, so it
            // takes no time in the bar.
            grace.GraceType = GraceType.BeforeBeat;
            Assert.Equal(60, grace.CalculateDuration());
            Assert.Equal(0, grace.TimeLength);
        }

        [Fact]
        public void Finish_RenumbersAfterBarsAreMovedAndKeepsTies()
        {
            var score = ScoreGenerate.CreateScore(Codes);
            var first = score.Tracks[0].Staffs[0].Bars[0].Voices[0].Beats[0].Notes[0];
            var second = score.Tracks[0].Staffs[0].Bars[1].Voices[0].Beats[0].Notes[0];
            first.IsTieStart = true;
            second.IsTieStop = true;
            // Finish is what links a tie-stop note back to its start note; setting the flags alone
            // does not link them.
            score.Finish();
            Assert.Same(first, second.TieStartNote);

            // A deep clone and a second Finish keep the tie.
            var clone = score.DeepClone();
            // The cloned stop note is a new object, and its TieStartNote points into the clone
            // rather than the original score.
            var clonedStop = clone.Tracks[0].Staffs[0].Bars[1].Voices[0].Beats[0].Notes[0];
            Assert.NotSame(second, clonedStop);
            Assert.Same(clone.Tracks[0].Staffs[0].Bars[0].Voices[0].Beats[0].Notes[0], clonedStop.TieStartNote);
            score.Finish();
            Assert.Same(first, second.TieStartNote);

            // Moving bar 0 to position 2 must renumber master bars and staff bars and relink the
            // previous/next bar and beat pointers. The first note then starts at 2 * 3840 = 7680.
            score.MoveBarScore(0, 2);
            var bars = score.Tracks[0].Staffs[0].Bars;
            Assert.Equal(new[] { 0, 1, 2 }, score.MasterBars.Select(m => m.Index));
            Assert.Equal(new[] { 0, 1, 2 }, bars.Select(b => b.IndexInStaff));
            Assert.Null(bars[0].PreviousBar);
            Assert.Null(bars[0].Voices[0].Beats[0].PreviousBeat);
            Assert.Same(bars[2], bars[1].NextBar);
            Assert.Same(first, bars[2].Voices[0].Beats[0].Notes[0]);
            Assert.Equal(7680, bars[2].Voices[0].Beats[0].AbsoluteDisplayStartTime);
            // The tie's start now comes after its stop, so the tie is dropped.
            Assert.False(second.IsTieStop);
        }

        [Fact]
        public void Voice_InsertBeatAfterAMiddleBeat_RenumbersSoRemoveKeepsOrder()
        {
            var voice = new Voice();
            var beats = Enumerable.Range(0, 3).Select(_ => ScoreGenerate.CreateBeat(Duration.Quarter)).ToList();
            beats.ForEach(voice.AddBeat);
            var inserted = ScoreGenerate.CreateBeat(Duration.Eighth);

            // The new beat goes after beats[1], and every index is renumbered 0..3. Remove depends
            // on these indices, so after removing the beat both the original order and the indices
            // 0..2 come back.
            voice.InsertBeat(beats[1], inserted);
            Assert.Equal(new[] { 0, 1, 2, 3 }, voice.Beats.Select(b => b.Index));
            voice.RemoveBeat(inserted);
            Assert.Equal(beats, voice.Beats);
            Assert.Equal(new[] { 0, 1, 2 }, voice.Beats.Select(b => b.Index));
        }

        [Fact]
        public void NoteClone_WithoutSlur_KeepsTheTrackTransposition()
        {
            var score = ScoreGenerate.CreateScore(Codes);
            // The real value subtracts the track transposition, so 48 - 2 = 46. The test checks
            // that a clone without a slur keeps this.
            score.Tracks[0].TranspositionPitch = 2;
            var note = score.Tracks[0].Staffs[0].Bars[0].Voices[0].Beats[0].Notes[0];

            Assert.Equal(46, note.Clone().RealValue);
        }

        [Fact]
        public void ToXmlText_WritesMusicXml30WithTheNotes()
        {
            var text = ScoreGenerate.CreateScore(Codes).ToXmlText();
            var doc = XDocument.Parse(text);

            // MusicXML durations count divisions per quarter note, so a whole note must be 4 *
            // divisions.
            Assert.Equal("3.0", doc.Root.Attribute("version").Value);
            var notes = doc.Descendants("note").ToList();
            Assert.Equal(new[] { "C", "E", "G" }, notes.Select(n => n.Element("pitch").Element("step").Value));
            Assert.Equal("1", notes[2].Element("pitch").Element("alter").Value);
            Assert.Equal("sharp", notes[2].Element("accidental").Value);
            Assert.All(notes, n => Assert.Equal("whole", n.Element("type").Value));
            var divisions = int.Parse(doc.Descendants("divisions").First().Value);
            Assert.All(notes, n => Assert.Equal(4 * divisions, int.Parse(n.Element("duration").Value)));
            // Measure numbers are written from 1, while the model's bar indices start at 0.
            Assert.Equal(new[] { "1", "2", "3" }, doc.Descendants("measure").Select(m => m.Attribute("number").Value));
        }

        [Fact]
        public void GetAllFeature_ReportsMeterKeyRangeAndIntervals()
        {
            // Four notes give three intervals, one for each adjacent pair: C-E, E-G and G-E.
            var feature = new FeatureExtract { Score = ScoreGenerate.CreateScore(new[] { "4C0", "4E0", "4G0", "4E0" }) };
            feature.GetAllFeature();

            Assert.Equal("4/4", feature.TimeSignature);
            Assert.Equal("0", feature.KeySigs);
            Assert.Equal(Score.DefaultTempo, feature.Tempo);
            Assert.False(feature.IsWeak);
            Assert.False(feature.HasDots);
            // Tones lists each distinct pitch once and in pitch order, so the repeated E appears
            // once. ToneRange gives only the lowest and highest notes.
            Assert.Equal("4C0,4E0,4G0", feature.Tones);
            Assert.Equal("4C0,4G0", feature.ToneRange);
            Assert.Equal(new[] { "大三度", "小三度", "小三度" }, feature.IntervalNotes.Select(i => i.IntervalName));
            // Notea holds the first note of a pair, so the last interval, G down to E, records
            // 4G0.
            Assert.Equal("4G0", feature.IntervalNotes[2].Notea);
        }

        [Fact]
        public void GetRhythmPatternNames_NamesEachBeatGroupAndJoinsTiedGroups()
        {
            var score = ScoreGenerate.CreateBlankScore(2);
            var bars = score.Tracks[0].Staffs[0].Bars;
            // Adds one beat to the bar's first voice. A rest gets no note, and every other beat
            // gets one C4 note.
            void Add(Bar bar, Duration d, int dots = 0, bool rest = false)
            {
                var beat = ScoreGenerate.CreateBeat(d, dots);
                beat.IsRest = rest;
                bar.Voices[0].AddBeat(beat);
                if (!rest)
                {
                    beat.AddNote(ScoreGenerate.CreateNote("4C0"));
                }
            }
            Add(bars[0], Duration.Quarter);
            Add(bars[0], Duration.Eighth);
            Add(bars[0], Duration.Eighth);
            // A dotted quarter plus an eighth fills two beats and is named as a single dotted
            // group.
            Add(bars[0], Duration.Quarter, 1);
            Add(bars[0], Duration.Eighth);
            Add(bars[1], Duration.Quarter);
            for (var i = 0; i < 4; i++)
            {
                Add(bars[1], Duration.Sixteenth);
            }
            Add(bars[1], Duration.Quarter, 0, true);
            Add(bars[1], Duration.Quarter);
            // The tie joins the quarter in bar 1 to its first sixteenth. This merges their two
            // group names into one, giving six names from seven groups.
            bars[1].Voices[0].Beats[0].Notes[0].IsTieStart = true;
            bars[1].Voices[0].Beats[1].Notes[0].IsTieStop = true;
            score.Finish();

            Assert.Equal("一拍+二八+两拍附点+一拍连四十六+休一拍+一拍", score.GetRhythmPatternNames());
            // The beat-group list does not merge tied groups, so it still counts seven: quarter,
            // eighth pair, dotted group, quarter, sixteenths, rest and quarter.
            Assert.Equal(7, score.GetRhythmPatternBeats().Count);
            // A meter other than x/4, x/8 or x/2 is not analysed.
            score.MasterBars[0].TimeSignatureDenominator = 16;
            // Setting the denominator to 16 makes the summaries empty even though the notes are
            // unchanged.
            Assert.Empty(score.GetRhythmPatternSummaries());
        }

        [Fact]
        public void NoteIntervalExt_NamesIntervalsAndChords()
        {
            var c4 = ScoreGenerate.CreateNote("4C0");
            // Interval names depend on semitone distance and letter spelling. C4 to E4 spans 4
            // semitones, and E4 to G4 spans 3.
            Assert.Equal("大三度", c4.DegreeTo(ScoreGenerate.CreateNote("4E0")));
            Assert.Equal("小三度", ScoreGenerate.CreateNote("4E0").DegreeTo(ScoreGenerate.CreateNote("4G0")));
            Assert.Equal("增四度", c4.DegreeTo(ScoreGenerate.CreateNote("4F2")));
            Assert.Equal((4, 'E', NoteAccidentalMode.ForceFlat), c4.AddDegree("小三度"));
            Assert.Equal((3, 'A', NoteAccidentalMode.Default), c4.SubtractDegree("小三度"));
            // A pair too far apart to name throws instead of returning a name, and an unknown
            // interval name given to AddDegree is out of range.
            Assert.Throws<ApplicationException>(() => c4.DegreeTo(ScoreGenerate.CreateNote("6D0")));
            Assert.Throws<ArgumentOutOfRangeException>(() => c4.AddDegree("七度"));

            Assert.Equal("大三和弦", NoteIntervalExt.GetChordTypeAndName(new List<string> { "大三度", "小三度" }).Name);
            Assert.Equal("七和弦第一转位", NoteIntervalExt.GetChordTypeAndName(new List<string> { "小三度", "小三度", "大二度" }).Type);
            // A single interval is not a chord, so the Try form returns false instead of throwing.
            Assert.False(NoteIntervalExt.TryGetChordTypeAndName(new List<string> { "纯五度" }, out _));
        }

        [Fact]
        public void ToneModeExt_FindsTheDegreeOfAKeyNote()
        {
            // G major: D is degree 4, F# degree 6; Gb is spelled wrong and C# is not in the key.
            Assert.Equal(4, ToneModeExt.GetKeyNoteIndex(62, 'D', KeySigType.GMajor));
            // Sharp1 and GMajor give the same result here. The index counts letters from the tonic
            // G starting at 0, so F# with pitch 66 and letter F is 6. If the letter does not match
            // the pitch's spelling in the key, the result is -1.
            Assert.Equal(6, ToneModeExt.GetKeyNoteIndex(66, 'F', KeySigType.Sharp1));
            Assert.Equal(-1, ToneModeExt.GetKeyNoteIndex(66, 'G', KeySigType.GMajor));
            Assert.Equal(-1, ToneModeExt.GetKeyNoteIndex(61, 'C', KeySigType.GMajor));
            // The first argument is the key's sharp (+) or flat (-) count. One sharp includes 66
            // (F#) but not 65 (F), and one flat includes 58 (Bb).
            Assert.True(ToneModeExt.IsKeyTone(1, 66));
            Assert.False(ToneModeExt.IsKeyTone(1, 65));
            Assert.True(ToneModeExt.IsKeyTone(-1, 58));
        }

        [Fact]
        public void ToneModeExt_KeySigStartNoteStep_GivesTheTonicLetterOfEveryKey()
        {
            // Transposing in class teaching spells the notes from these letters, keys -7 (Cb) to 7 (C#).
            var letters = Enumerable.Range(-7, 15).Select(k => ToneModeExt.KeySigStartNoteStep[(KeySigType)k].Step);
            Assert.Equal("CGDAEBFCGDAEBFC", string.Concat(letters));
        }

        [Fact]
        public void TuningParser_ParsesNoteAndOctave()
        {
            // The letter comes before the octave, so E4 is 52 and C#3 is 36 + 1 = 37. Text with
            // the octave first, such as "4E", returns -1.
            Assert.Equal(52, TuningParser.GetTuningForText("E4"));
            Assert.Equal(37, TuningParser.GetTuningForText("C#3"));
            Assert.Equal(-1, TuningParser.GetTuningForText("4E"));
            Assert.False(TuningParser.IsTuning("E"));
            Assert.False(TuningParser.IsTuning("E-4"));
            // Without an octave only the pitch class is returned, so Bb is 10.
            Assert.Equal(10, TuningParser.GetToneForText("Bb"));
        }
    }
}
