/*
 * Derives summary features from a parsed score and precomputes shared music-theory lookup tables.
 * GetAllFeature reads the master bars for time and key signatures, then the beats of the first
 * track's first staff for dots, a short opening bar, the sorted pitch list and the melodic
 * intervals between neighbouring beats. Pitches become strings through GetStrNote. Intervals are
 * classified by matching a (step distance, value distance) pair against
 * LazyIntervalStepToneRelation. The remaining lazy tables (common intervals, rhythm patterns,
 * chord interval stacks) are built once, on first access, and shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Music.MusicXml.Enums;
using Music.MusicXml.Knowledge;
using Music.MusicXml.Model;


namespace Music.MusicXml.FeatureExtract
{
    /// <summary>
    /// Results live in public properties that GetAllFeature fills, so they read as empty or default
    /// until it has run.
    /// </summary>
    public class FeatureExtract
    {
        /// <summary>
        /// Must be assigned before GetAllFeature; only the tempo step tolerates a null score, and
        /// every other step dereferences it.
        /// </summary>
        public Model.Score Score;
        public string TimeSignature { get; set; } = string.Empty;
        public string KeySigs { get; set; }
        public int Tempo { get; set; }
        public bool IsWeak { get; set; }
        public bool HasDots { get; set; }
        public string Tones { get; set; } = string.Empty;
        public string ToneRange { get; set; }
        public List<IntervalNotes> IntervalNotes { get; set; }
        /// <summary>
        /// Each step reads Score on its own, so the order only matters for ToneRange, which is cut
        /// out of Tones and must come after it.
        /// </summary>
        public void GetAllFeature()
        {
            this.TimeSignature = GetTimeSignatures();
            this.KeySigs = GetKeySigs();
            this.Tempo = Score?.GetTempo() ?? Model.Score.DefaultTempo;
            this.HasDots = HasDot();
            this.IsWeak = IsWeakBar();
            this.Tones = GetAllTones(this.Score);
            this.ToneRange = string.Empty;
            // Tones is sorted by RealValue, so the first and last entries are the lowest and
            // highest pitch; for "3C0,4E0,5G0" ToneRange becomes "3C0,5G0". An empty Tones splits
            // into one empty string, giving ",".
            List<string> strings = Tones.Split(',').ToList();
            if (strings.Count > 0)
            {
                this.ToneRange = strings[0] + "," + strings[strings.Count - 1];
            }
            this.IntervalNotes = GetIntervals(this.Score);
        }
        /// <summary>
        /// Returns the distinct "numerator/denominator" strings in first-seen bar order, e.g. bars
        /// in 4/4, 3/4, 4/4 give "4/4,3/4".
        /// </summary>
        public string GetTimeSignatures()
        {
            List<string> patterns = new List<string>();
            // Distinct removes repeated MasterBar objects, but equal signatures on different bars
            // are still collapsed only by the string check below.
            List<MasterBar> distinctMaster = this.Score.MasterBars.Distinct().ToList();
            foreach (MasterBar masterBar in distinctMaster)
            {
                string pattern = $"{masterBar.TimeSignatureNumerator}/{masterBar.TimeSignatureDenominator}"; // 3/4; 4/4;
                if (!patterns.Contains(pattern))
                    patterns.Add(pattern);
            }
            distinctMaster.Clear();
            return string.Join(",", patterns);
        }
        /// <summary>
        /// Same walk as GetTimeSignatures but collects the integer KeySignature values, keeping
        /// first-seen order and joining them with commas.
        /// </summary>
        public string GetKeySigs()
        {
            List<int> keySigs = new List<int>();
            List<MasterBar> distinctMaster = this.Score.MasterBars.Distinct().ToList();
            foreach (MasterBar masterBar in distinctMaster)
            {
                int keySignature = masterBar.KeySignature;
                if (!keySigs.Contains(keySignature))
                    keySigs.Add(keySignature);
            }
            distinctMaster.Clear();
            return string.Join(",", keySigs);
        }
        /// <summary>
        /// Looks only at track 0, staff 0, across every bar, voice and beat; a single beat with
        /// Dots above zero makes the result true.
        /// </summary>
        public bool HasDot()
        {
            return this.Score.Tracks[0].Staffs[0].Bars.SelectMany(t => t.Voices).SelectMany(t => t.Beats).Any(t => t.Dots > 0);
        }
        /// <summary>
        /// Compares the nominal length of the first bar of track 0, staff 0 with the summed
        /// durations of its first voice. It returns true only when the beats fill less than the
        /// time signature asks for.
        /// </summary>
        public bool IsWeakBar()
        {
            var bar = this.Score.Tracks.ToList()[0].Staffs[0].Bars[0];
            int numerator = bar.MasterBar.TimeSignatureNumerator;
            int denominator = bar.MasterBar.TimeSignatureDenominator;
            int quarterTime = Utils.Utils.QuarterTimeInTick;
            // Length of one beat in ticks from the denominator: 2 doubles the quarter, 4 keeps it,
            // 8 halves it (Q / (8 >> 2) = Q / 2), and 16 quarters it.
            int beatTime = (denominator == 2) ? quarterTime << 1 : quarterTime / (denominator >> 2);
            int barTime = numerator * beatTime;
            // Only voice 0 is summed, so notes in other voices do not count toward filling the
            // bar.
            int actualBarTime = bar.Voices[0].Beats.Sum(b => b.CalculateDuration());
            // Example in 3/4 with quarter length Q: barTime is 3Q. Beats summing to Q leave 2Q
            // unfilled and return true, while beats summing to 3Q or more return false.
            if (barTime - actualBarTime <= 0)
                return false;
            return true;
        }
        /// <summary>
        /// Lists every distinct pitch string of track 0, staff 0 in ascending RealValue order.
        /// Strings already present are skipped, so repeated pitches appear once, and GetAllFeature
        /// depends on this ordering for ToneRange.
        /// </summary>
        public static string GetAllTones(Model.Score score)
        {
            List<string> tones = new List<string>();
            // OrderBy is stable, so notes with equal RealValue keep traversal order and both stay
            // when their spellings differ, for example a sharp and its enharmonic flat.
            foreach (Model.Note note in score.Tracks[0].Staffs[0].Bars.SelectMany(t => t.Voices).SelectMany(t => t.Beats).SelectMany(t => t.Notes).Distinct().OrderBy(t => t.RealValue))
            {
                string sheet = GetStrNote(note);
                if (!tones.Contains(sheet))
                    tones.Add(sheet);
            }
            return string.Join(",", tones);
        }
        /// <summary>
        /// Walks consecutive beats of track 0, staff 0 and names the interval from each beat's
        /// first note to the next beat's first note. Each interval-and-note-pair combination is
        /// kept once, in first-seen order.
        /// </summary>
        public static List<IntervalNotes> GetIntervals(Model.Score score)
        {
            List<IntervalNotes> result = new List<IntervalNotes>();
            foreach (Model.Beat beat in score.Tracks[0].Staffs[0].Bars.SelectMany(t => t.Voices).SelectMany(t => t.Beats))
            {
                // The walk stops entirely at the first beat without a successor, so any beats
                // after it in the flattened sequence are never examined.
                if (beat.NextBeat == null)
                    break;
                // A rest on either side leaves no pitch to measure, so the pair is skipped and the
                // walk moves on.
                if (beat.IsRest || beat.NextBeat.IsRest)
                    continue;
                // Only Notes[0] of each beat is used, so for chords just the first listed note
                // takes part.
                string firstNote = GetStrNote(beat.Notes[0]);
                string secondNote = GetStrNote(beat.NextBeat.Notes[0]);
                // valueSpan is signed here (positive when ascending) and is used below to decide
                // how to orient the letter distance before taking its absolute value.
                int valueSpan = beat.NextBeat.Notes[0].RealValue - beat.Notes[0].RealValue;
                // The letter distance comes from positions in StepsList. For a descending or
                // unison pair it is negated, and a negative result wraps by 7. Example: positions
                // 5 then 0 ascending with valueSpan 3 give -5, which wraps to 2, so the pair is
                // (2,3).
                int stepSpan = BaseKnowledge.StepsList.IndexOf(beat.NextBeat.Notes[0].Step) - BaseKnowledge.StepsList.IndexOf(beat.Notes[0].Step);
                stepSpan = valueSpan > 0 ? stepSpan : -stepSpan;
                stepSpan = stepSpan < 0 ? 7 + stepSpan : stepSpan;
                valueSpan = Math.Abs(valueSpan);
                // Every (step, value) pair in the table is unique, so at most one entry matches.
                // Spans with no entry, such as (2,7) or anything beyond the eighth row, are
                // silently dropped.
                var pitch = LazyIntervalStepToneRelation.Value.Where(t => t.Value.Item1 == stepSpan && t.Value.Item2 == valueSpan).ToList();
                if (pitch != null && pitch.Count() > 0)
                {
                    IntervalNotes intervalNotes = new IntervalNotes(pitch[0].Key, firstNote, secondNote);
                    // Duplicates are judged by IntervalNotes.Equal rather than reference equality,
                    // so repeating the same melodic step adds nothing.
                    int count = result.Count(t => t.Equal(intervalNotes));
                    if (count == 0)
                        result.Add(intervalNotes);
                }
            }
            return result;
        }

        /// <summary>
        /// Builds a pitch key as octave, step and the integer value of the accidental. An unaltered
        /// note that is forced natural gets Natural, while plain notes and Alter values outside
        /// -2..2 keep None.
        /// </summary>
        private static string GetStrNote(Model.Note n)
        {
            AccidentalType accidental = Model.AccidentalType.None;
            switch (Convert.ToInt32(n.Alter))
            {
                case 0:
                    if (n.AccidentalMode == Model.NoteAccidentalMode.ForceNatural)
                        accidental = Model.AccidentalType.Natural;
                    break;
                case 1:
                    accidental = Model.AccidentalType.Sharp;
                    break;
                case 2:
                    accidental = Model.AccidentalType.DoubleSharp;
                    break;
                case -1:
                    accidental = Model.AccidentalType.Flat;
                    break;
                case -2:
                    accidental = Model.AccidentalType.DoubleFlat;
                    break;
            }
            // Concatenated without separators, so the key depends on the enum's integer values,
            // and GetAllTones and GetIntervals both compare these strings.
            return $"{n.Octave}{n.Step}{(int)accidental}";
        }
        #region 属性完善
        /// <summary>
        /// Maps each interval to (letter distance 0–6, value distance). Firsts and eighths share
        /// letter distance 0 and differ only by value (0–2 versus 10–14). Example: letter distance
        /// 2 with value 4 is MajorThird, and 4 with 7 is PerfectFifth.
        /// </summary>
        private static Dictionary<IntervalEnum, Tuple<int, int>> GetIntervalStepToneRelation()
        {
            return new Dictionary<IntervalEnum, Tuple<int, int>>()
            {
                {IntervalEnum.PerfectFirst, Tuple.Create(0, 0)},
                {IntervalEnum.AugmentedFirst, Tuple.Create(0, 1)},
                {IntervalEnum.MultiAugmentedFirst, Tuple.Create(0, 2)},
                {IntervalEnum.DiminishedSecond, Tuple.Create(1, 0)},
                {IntervalEnum.MinorSecond, Tuple.Create(1, 1)},
                {IntervalEnum.MajorSecond, Tuple.Create(1, 2)},
                {IntervalEnum.AugmentedSecond, Tuple.Create(1, 3)},
                {IntervalEnum.MultiAugmentedSecond, Tuple.Create(1, 4)},
                {IntervalEnum.MultiDiminishedThird, Tuple.Create(2, 1)},
                {IntervalEnum.DiminishedThird, Tuple.Create(2, 2)},
                {IntervalEnum.MinorThird, Tuple.Create(2, 3)},
                {IntervalEnum.MajorThird, Tuple.Create(2, 4)},
                {IntervalEnum.AugmentedThird, Tuple.Create(2, 5)},
                {IntervalEnum.MultiAugmentedThird, Tuple.Create(2, 6)},
                {IntervalEnum.MultiDiminishedFourth, Tuple.Create(3, 3)},
                {IntervalEnum.DiminishedFourth, Tuple.Create(3, 4)},
                {IntervalEnum.PerfectFourth, Tuple.Create(3, 5)},
                {IntervalEnum.AugmentedFourth, Tuple.Create(3, 6)},
                {IntervalEnum.MultiAugmentedFourth, Tuple.Create(3, 7)},
                {IntervalEnum.MultiDiminishedFifth, Tuple.Create(4, 5)},
                {IntervalEnum.DiminishedFifth, Tuple.Create(4, 6)},
                {IntervalEnum.PerfectFifth, Tuple.Create(4, 7)},
                {IntervalEnum.AugmentedFifth, Tuple.Create(4, 8)},
                {IntervalEnum.MultiAugmentedFifth, Tuple.Create(4, 9)},
                {IntervalEnum.MultiDiminishedSixth, Tuple.Create(5, 6)},
                {IntervalEnum.DiminishedSixth, Tuple.Create(5, 7)},
                {IntervalEnum.MinorSixth, Tuple.Create(5, 8)},
                {IntervalEnum.MajorSixth, Tuple.Create(5, 9)},
                {IntervalEnum.AugmentedSixth, Tuple.Create(5, 10)},
                {IntervalEnum.MultiAugmentedSixth, Tuple.Create(5, 11)},
                {IntervalEnum.MultiDiminishedSeventh, Tuple.Create(6, 8)},
                {IntervalEnum.DiminishedSeventh, Tuple.Create(6, 9)},
                {IntervalEnum.MinorSeventh, Tuple.Create(6, 10)},
                {IntervalEnum.MajorSeventh, Tuple.Create(6, 11)},
                {IntervalEnum.AugmentedSeventh, Tuple.Create(6, 12)},
                {IntervalEnum.MultiAugmentedSeventh, Tuple.Create(6, 13)},
                {IntervalEnum.MultiDiminishedEighth, Tuple.Create(0, 10)},
                {IntervalEnum.DiminishedEighth, Tuple.Create(0, 11)},
                {IntervalEnum.PerfectEighth, Tuple.Create(0, 12)},
                {IntervalEnum.AugmentedEighth, Tuple.Create(0, 13)},
                {IntervalEnum.MultiAugmentedEighth, Tuple.Create(0, 14)}
            };
        }
        /// <summary>
        /// Lazy defers building the table until the first .Value read and then reuses that one
        /// dictionary; its default mode runs the factory once even with concurrent first callers.
        /// </summary>
        public static readonly Lazy<Dictionary<IntervalEnum, Tuple<int, int>>> LazyIntervalStepToneRelation =
            new Lazy<Dictionary<IntervalEnum, Tuple<int, int>>>(() => GetIntervalStepToneRelation());
        /// <summary>
        /// A fixed subset of interval names; every one also appears in the step-value table, which
        /// GetCommonIntervalProperty depends on.
        /// </summary>
        private static List<IntervalEnum> GetCommonIntervals()
        {
            return new List<IntervalEnum>
            {
               IntervalEnum.PerfectFirst, IntervalEnum.PerfectFourth, IntervalEnum.PerfectFifth, IntervalEnum.PerfectEighth,
               IntervalEnum.MajorSecond, IntervalEnum.MajorThird, IntervalEnum.MinorSecond, IntervalEnum.MinorThird,
               IntervalEnum.MajorSixth, IntervalEnum.MinorSixth, IntervalEnum.MajorSeventh, IntervalEnum.MinorSeventh,
               IntervalEnum.AugmentedFourth, IntervalEnum.DiminishedFifth,
            };
        }
        public static readonly Lazy<List<IntervalEnum>> LazyCommonIntervals = new Lazy<List<IntervalEnum>>(() => GetCommonIntervals());
        /// <summary>
        /// Pairs each common interval with its (step, value) tuple in the order of the common list.
        /// Reading it forces both underlying lazy tables to be built.
        /// </summary>
        private static List<KeyValuePair<IntervalEnum, Tuple<int, int>>> GetCommonIntervalProperty()
        {
            List<KeyValuePair<IntervalEnum, Tuple<int, int>>> res = new List<KeyValuePair<IntervalEnum, Tuple<int, int>>>();
            foreach (var i in LazyCommonIntervals.Value)
            {
                // FirstOrDefault would yield a default pair with a null key and tuple for a
                // missing interval; all current common intervals are present, so each entry is
                // filled.
                res.Add(LazyIntervalStepToneRelation.Value.Where(t => t.Key == i).FirstOrDefault());
            }
            return res;
        }
        public static readonly Lazy<List<KeyValuePair<IntervalEnum, Tuple<int, int>>>> LazyCommonIntervalProperty =
            new Lazy<List<KeyValuePair<IntervalEnum, Tuple<int, int>>>>(() => GetCommonIntervalProperty());
        /// <summary>
        /// Rhythm pattern names paired with an integer, which is 4 or 8 in every entry; the list
        /// order is the only ordering the table carries.
        /// </summary>
        private static List<Tuple<string, int>> GetCommonPatterns()
        {
            return new List<Tuple<string, int>>
            {
                Tuple.Create("四拍", 4), Tuple.Create("三拍", 4), Tuple.Create("两拍", 4), Tuple.Create("一拍", 4), Tuple.Create("休一拍", 4), Tuple.Create("前休后八", 4), Tuple.Create("前八后休", 4), 
                Tuple.Create("二八", 4), Tuple.Create("四十六（四拍子）", 4), Tuple.Create("八十六", 4), Tuple.Create("十六八", 4), 
                Tuple.Create("一大拍", 8), Tuple.Create("111", 8), Tuple.Create("222", 8), Tuple.Create("四八", 8), Tuple.Create("四休", 8), Tuple.Create("四十六（八拍子）", 8),
                Tuple.Create("休十六", 4), Tuple.Create("八十六二休", 4),
                Tuple.Create("两拍附点", 4), 
                Tuple.Create("两拍后附点", 4),
                Tuple.Create("一拍附点", 4), 
                Tuple.Create("一拍后附点", 4),
                Tuple.Create("两拍后附点.前十六", 4), 
                Tuple.Create("两拍附点.后十六", 4), 
                Tuple.Create("四十六.一附点", 4),
                Tuple.Create("两拍附点.后三", 4),
                Tuple.Create("1附点", 8), Tuple.Create("附点1", 8), Tuple.Create("1休2", 8), Tuple.Create("附点2", 8),
                Tuple.Create("一拍切分", 4), 
                Tuple.Create("两拍切分", 4), 
                Tuple.Create("两拍切分.后十六", 4),
                Tuple.Create("两拍切分.前十六", 4),
                Tuple.Create("两拍切分.前休", 4),
                Tuple.Create("两拍切分.前后十六", 4), 
                Tuple.Create("一拍三连音", 4),
            };
        }
        public static readonly Lazy<List<Tuple<string, int>>> LazyCommonPatterns = new Lazy<List<Tuple<string, int>>>(() => GetCommonPatterns());
        /// <summary>
        /// Gives each chord its sequence of interval names. The first twelve chords carry two
        /// intervals each and the rest carry three; for example MajorThree is MajorThird then
        /// MinorThird.
        /// </summary>
        private static Dictionary<Chord, List<IntervalEnum>> GetChordProperty()
        {
            return new Dictionary<Chord, List<IntervalEnum>>
            {
                {Chord.MajorThree, new List<IntervalEnum>{IntervalEnum.MajorThird, IntervalEnum.MinorThird}},
                {Chord.MajorSix, new List<IntervalEnum>{IntervalEnum.MinorThird, IntervalEnum.PerfectFourth}},
                {Chord.MajorFourSix, new List<IntervalEnum>{IntervalEnum.PerfectFourth, IntervalEnum.MajorThird}},
                {Chord.MinorThree, new List<IntervalEnum>{IntervalEnum.MinorThird,IntervalEnum.MajorThird}},
                {Chord.MinorSix, new List<IntervalEnum>{IntervalEnum.MajorThird, IntervalEnum.PerfectFourth}},
                {Chord.MinorFourSix, new List<IntervalEnum>{IntervalEnum.PerfectFourth, IntervalEnum.MinorThird}},
                {Chord.AugmentedThree, new List<IntervalEnum>{IntervalEnum.MajorThird, IntervalEnum.MajorThird}},
                {Chord.AugmentedSix, new List<IntervalEnum>{IntervalEnum.MajorThird, IntervalEnum.DiminishedFourth}},
                {Chord.AugmentedFourSix, new List<IntervalEnum>{IntervalEnum.DiminishedFourth, IntervalEnum.MajorThird}},
                {Chord.DiminishedThree, new List<IntervalEnum>{IntervalEnum.MinorThird, IntervalEnum.MinorThird}},
                {Chord.DiminishedSix, new List<IntervalEnum>{IntervalEnum.MinorThird, IntervalEnum.AugmentedFourth}},
                {Chord.DiminishedFourSix, new List<IntervalEnum>{IntervalEnum.AugmentedFourth, IntervalEnum.MinorThird}},
                {Chord.MajorMinorSeven, new List<IntervalEnum>{IntervalEnum.MajorThird, IntervalEnum.MinorThird, IntervalEnum.MinorThird}},
                {Chord.MajorMinorFiveSix, new List<IntervalEnum>{IntervalEnum.MinorThird, IntervalEnum.MinorThird, IntervalEnum.MajorSecond}},
                {Chord.MajorMinorThreeFour, new List<IntervalEnum>{IntervalEnum.MinorThird, IntervalEnum.MajorSecond, IntervalEnum.MajorThird}},
                {Chord.MajorMinorTwo, new List<IntervalEnum>{IntervalEnum.MajorSecond, IntervalEnum.MajorThird, IntervalEnum.MinorThird}},
                {Chord.MinorSeven, new List<IntervalEnum>{IntervalEnum.MinorThird, IntervalEnum.MajorThird, IntervalEnum.MinorThird}},
                {Chord.MinorFiveSix, new List<IntervalEnum>{IntervalEnum.MajorThird, IntervalEnum.MinorThird, IntervalEnum.MajorSecond}},
                {Chord.MinorThreeFour, new List<IntervalEnum>{IntervalEnum.MinorThird, IntervalEnum.MajorSecond, IntervalEnum.MinorThird}},
                {Chord.MinorTwo, new List<IntervalEnum>{IntervalEnum.MajorSecond, IntervalEnum.MinorThird, IntervalEnum.MajorThird}},
                {Chord.MinusMinorSeven, new List<IntervalEnum>{IntervalEnum.MinorThird, IntervalEnum.MinorThird, IntervalEnum.MajorThird}},
                {Chord.MinusMinorFiveSix, new List<IntervalEnum>{IntervalEnum.MinorThird, IntervalEnum.MajorThird, IntervalEnum.MajorSecond}},
                {Chord.MinusMinorThreeFour, new List<IntervalEnum>{IntervalEnum.MajorThird, IntervalEnum.MajorSecond, IntervalEnum.MinorThird}},
                {Chord.MinusMinorTwo, new List<IntervalEnum>{IntervalEnum.MajorSecond, IntervalEnum.MinorThird, IntervalEnum.MinorThird}},
                {Chord.MinusSeven, new List<IntervalEnum>{IntervalEnum.MinorThird, IntervalEnum.MinorThird, IntervalEnum.MinorThird}},
                {Chord.MinusFiveSix, new List<IntervalEnum>{IntervalEnum.MinorThird, IntervalEnum.MinorThird, IntervalEnum.AugmentedSecond}},
                {Chord.MinusThreeFour, new List<IntervalEnum>{IntervalEnum.MinorThird, IntervalEnum.AugmentedSecond, IntervalEnum.MinorThird}},
                {Chord.MinusTwo, new List<IntervalEnum>{IntervalEnum.AugmentedSecond, IntervalEnum.MinorThird, IntervalEnum.MinorThird}},
                {Chord.MajorSeven, new List<IntervalEnum>{IntervalEnum.MajorThird, IntervalEnum.MinorThird, IntervalEnum.MajorThird}},
                {Chord.MajorFiveSix, new List<IntervalEnum>{IntervalEnum.MinorThird, IntervalEnum.MajorThird, IntervalEnum.MinorSecond}},
                {Chord.MajorThreeFour, new List<IntervalEnum>{IntervalEnum.MajorThird, IntervalEnum.MinorSecond, IntervalEnum.MajorThird}},
                {Chord.MajorTwo, new List<IntervalEnum>{IntervalEnum.MinorSecond, IntervalEnum.MajorThird, IntervalEnum.MinorThird}}
            };
        }
        /// <summary>
        /// Built once on first access like the other lazy tables; callers share the same dictionary
        /// and lists, so changes made through it are seen everywhere.
        /// </summary>
        public static readonly Lazy<Dictionary<Chord, List<IntervalEnum>>> LazyChordProperty = new Lazy<Dictionary<Chord, List<IntervalEnum>>>(() => GetChordProperty());
        #endregion
    }
}
