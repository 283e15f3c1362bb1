/*
 * Recognises rhythm figures in a score by cutting the beats of its first track and staff into
 * fixed-length groups and matching each group against a built-in catalogue of note sequences. The
 * catalogue is built once, on the first read of RhythmPatterns, and every caller shares it.
 * GetRhythmPatternSummaries walks voice 0 of each bar and adds up beat lengths in ticks. Each time
 * the running total lands on a multiple of one group length (a quarter, or three eighths when the
 * first time signature's denominator is 8), it looks up the gathered notes, and a group whose last
 * beat is tied onward may be merged with the next group. GetRhythmPatternNames runs that lookup on
 * a copy of the score reduced to one note per beat and joins the names with "+".
 * GetRhythmPatternBeats returns the raw beat groups cut at the same tick boundaries, with no
 * lookup and no tie merging.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseExtensions;
using Music.MusicXml.Enums;
using Music.MusicXml.Model;
using Music.MusicXml.Utils;
using MoreLinq;

namespace Music.MusicXml.FeatureExtract
{
    /// <summary>
    /// Extension methods on Score whose only shared state is the lazily built pattern list, so
    /// nothing is kept from one call to the next.
    /// </summary>
    public static class ScoreRhythmExt
    {
        /// <summary>
        /// A Lazy&lt;T&gt; built from just a factory uses its thread-safe default mode, so
        /// GetAllRhythmPatterns runs once even when several threads touch RhythmPatterns together,
        /// and every later read gets that same list.
        /// </summary>
        private static readonly Lazy<List<RhythmPattern>> LazyRhythmPatterns = new Lazy<List<RhythmPattern>>(GetAllRhythmPatterns);

        /// <summary>
        /// Hands out the one shared List instance, so anything a caller adds, removes or reorders
        /// changes what Find can match in every later lookup.
        /// </summary>
        public static List<RhythmPattern> RhythmPatterns => LazyRhythmPatterns.Value;

        /// <summary>
        /// Builds the catalogue in a fixed order. Lookups use List.Find, so when two entries would
        /// compare equal to the same notes, the one added first wins and its name is the one
        /// reported.
        /// </summary>
        private static List<RhythmPattern> GetAllRhythmPatterns() 
        {
            // Each entry takes a name, two numbers and a note sequence. The RhythmNote arguments
            // come in the same order used when beats are read from the score: duration, rest flag,
            // dot count, tuplet numerator (3 on triplet notes, -1 elsewhere here) and a final
            // flag.
            List<RhythmPattern> lstRhythmPattern = new List<RhythmPattern>();

            // Single-note entries. The two numbers agree with the note's total length counted in
            // units of the second number: one quarter for 1 and 4, a half for 2 and 4, a whole for
            // 4 and 4.
            lstRhythmPattern.Add(new RhythmPattern("一拍", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("两拍", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Half, false, 0, -1, false) }));
            // A dot adds half the written value, so the dotted half here spans 2 + 1 = 3 quarters,
            // which agrees with 3 and 4.
            lstRhythmPattern.Add(new RhythmPattern("三拍", 3, 4, new List<RhythmNote>() { new RhythmNote(Duration.Half, false, 1, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("四拍", 4, 4, new List<RhythmNote>() { new RhythmNote(Duration.Whole, false, 0, -1, false) }));
            // Only the rest flag differs from the one-quarter entry above it, so any comparison
            // that ignored that flag would match this entry less often than the earlier one.
            lstRhythmPattern.Add(new RhythmPattern("休一拍", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, true, 0, -1, false) }));

            // One-quarter entries made of two eighths. Each of the two variants that follow puts
            // the rest flag on a different half.
            lstRhythmPattern.Add(new RhythmPattern("二八", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("前休后八", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("前八后休", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, true, 0, -1, false) }));

            // Four sixteenths fill one quarter. The variant that follows moves the rest flag onto
            // the first note.
            lstRhythmPattern.Add(new RhythmPattern("四十六（四拍子）", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("四十六.前休", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            // A dotted sixteenth plus a thirty-second keeps the quarter intact: in thirty-seconds,
            // 3 + 1 + 2 + 2 = 8, one quarter, matching 1 and 4.
            lstRhythmPattern.Add(new RhythmPattern("四十六.一附点", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 1, -1, false), new RhythmNote(Duration.ThirtySecond, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            // Both halves dotted: 3 + 1 + 3 + 1 = 8 thirty-seconds, again one quarter.
            lstRhythmPattern.Add(new RhythmPattern("四十六.一.三附点", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 1, -1, false), new RhythmNote(Duration.ThirtySecond, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 1, -1, false), new RhythmNote(Duration.ThirtySecond, false, 0, -1, false) }));

            // An eighth and two sixteenths make one quarter. The next entry marks the first
            // sixteenth as a rest.
            lstRhythmPattern.Add(new RhythmPattern("八十六", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("八十六二休", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));

            // Same lengths as the eighth-plus-two-sixteenths figure but with the eighth as a rest.
            // Further down, two sixteenths followed by an eighth fill the same span in reverse
            // order.
            lstRhythmPattern.Add(new RhythmPattern("休十六", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("十六八", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("十六八.前休", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));

            // In sixteenths a dotted eighth is 3, so 3 + 1 = 4, one quarter. The second variant
            // splits the last sixteenth into two thirty-seconds (3 + 0.5 + 0.5).
            lstRhythmPattern.Add(new RhythmPattern("一拍附点", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 1, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("一拍附点.后三十二", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 1, -1, false), new RhythmNote(Duration.ThirtySecond, false, 0, -1, false), new RhythmNote(Duration.ThirtySecond, false, 0, -1, false) }));
            // Reversed dotted figure: 1 + 3 = 4 sixteenths. The two entries after it place an
            // eighth between two sixteenths, 1 + 2 + 1 = 4.
            lstRhythmPattern.Add(new RhythmPattern("一拍后附点", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 1, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("一拍切分", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("一拍切分.前休", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));

            // Two-quarter dotted figures: a dotted quarter is 3 eighths, so 3 + 1 = 4 eighths,
            // matching 2 and 4. The variants split the trailing or leading eighth into two
            // sixteenths.
            lstRhythmPattern.Add(new RhythmPattern("两拍附点", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, false, 1, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("两拍附点.后十六", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, false, 1, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("两拍后附点", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 1, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("两拍后附点.前十六", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 1, -1, false) }));

            // A double dot adds a half and then a quarter of the value: 4 + 2 + 1 = 7 sixteenths,
            // plus one sixteenth makes 8, two quarters.
            lstRhythmPattern.Add(new RhythmPattern("两拍复附点", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, false, 2, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));

            // Figures with a quarter in the middle: in eighths, 1 + 2 + 1 = 4, two quarters. The
            // variants rest the first eighth or split an outer eighth into sixteenths without
            // changing the total.
            lstRhythmPattern.Add(new RhythmPattern("两拍切分", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("两拍切分.前休", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("两拍切分.后十六", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("两拍切分.前休后十六", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("两拍切分.前十六", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("两拍切分.前后十六", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));

            // Three-quarter version with two middle quarters: 1 + 2 + 2 + 1 = 6 eighths, matching
            // 3 and 4.
            lstRhythmPattern.Add(new RhythmPattern("三拍切分", 3, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("三拍切分.前休", 3, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));

            // Four-quarter version: 1 + 2 + 2 + 2 + 1 = 8 eighths, matching 4 and 4. The variant
            // rests the first eighth and splits the last into two sixteenths.
            lstRhythmPattern.Add(new RhythmPattern("四拍切分", 4, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("四拍切分.前休后十六", 4, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));

            // Three eighths with tuplet numerator 3 fill one quarter. The only difference in the
            // variant is that the first note is a rest.
            lstRhythmPattern.Add(new RhythmPattern("一拍三连音", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false) }));
            lstRhythmPattern.Add(new RhythmPattern("一拍三连音.前休", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false) }));

            // An eighth plus three sixteenths marked 3 fills one quarter. The tuplet notes come
            // after a plain eighth or an eighth rest, or before the eighth in the third entry.
            lstRhythmPattern.Add(new RhythmPattern("前八后三", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false) }));
            lstRhythmPattern.Add(new RhythmPattern("前休后三", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false) }));
            lstRhythmPattern.Add(new RhythmPattern("前三后八", 1, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));

            // Two-quarter dotted figures whose short part is three sixteenth-triplet notes in
            // place of a plain eighth.
            lstRhythmPattern.Add(new RhythmPattern("两拍附点.后三", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, false, 1, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false) }));
            lstRhythmPattern.Add(new RhythmPattern("两拍后附点.前三", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Quarter, false, 1, -1, false) }));

            // Middle-quarter two-quarter figures with a sixteenth triplet standing in for one of
            // the outer eighths.
            lstRhythmPattern.Add(new RhythmPattern("两拍切分.后三", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false) }));
            lstRhythmPattern.Add(new RhythmPattern("两拍切分.前休后三", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false) }));
            lstRhythmPattern.Add(new RhythmPattern("两拍切分.前三", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));

            // Joined entries span two quarters. The final flag is true only on the note that
            // closes the first one-quarter figure, here the leading quarter. Beats read from the
            // score always pass false in that position, so whether that flag takes part in a match
            // depends on how RhythmSeriesEqual compares notes.
            lstRhythmPattern.Add(new RhythmPattern("一拍连四十六", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, false, 0, -1, true), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("二八连四十六", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, true), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));

            // A first one-quarter figure joined to a triplet quarter. The flagged note is always
            // the last note of the first figure: the quarter, the second eighth, the fourth
            // sixteenth.
            lstRhythmPattern.Add(new RhythmPattern("一拍连一拍三连音", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, false, 0, -1, true), new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false) }));
            lstRhythmPattern.Add(new RhythmPattern("二八连一拍三连音", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, true), new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false) }));
            lstRhythmPattern.Add(new RhythmPattern("四十六连一拍三连音", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, true), new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false) }));
            // The flag sits on the third triplet note because that note ends the first one-quarter
            // figure.
            lstRhythmPattern.Add(new RhythmPattern("一拍三连音连四十六", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, true), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));

            // A first one-quarter figure joined to a sixteenth-eighth-sixteenth quarter. The flag
            // again marks the end of the first figure.
            lstRhythmPattern.Add(new RhythmPattern("一拍连一拍切分", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, false, 0, -1, true), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("二八连一拍切分", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, true), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("四十六连一拍切分", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, true), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("一拍切分连四十六", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, true), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("一拍切分连一拍三连音", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, true), new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false) }));

            // Joined two-quarter figures whose second half is two sixteenths then an eighth, or
            // eighth-sixteenth-sixteenth. Each first half sums to exactly one quarter before the
            // flagged note's figure ends.
            lstRhythmPattern.Add(new RhythmPattern("二八连十六八", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, true), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("八十六连十六八", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, true), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("四十六连十六八", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, true), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("八十六连八十六", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, true), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));

            // The first half is sixteenth-eighth-sixteenth (1 + 2 + 1 sixteenths) with the flag on
            // its last sixteenth, followed by a one-quarter figure.
            lstRhythmPattern.Add(new RhythmPattern("一拍切分连八十六", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, true), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("一拍切分连十六八", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, true), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            // Triplet first half, flag on the third triplet note, then two sixteenths and an
            // eighth.
            lstRhythmPattern.Add(new RhythmPattern("一拍三连音连十六八", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, 3, true), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));

            // The second halves are dotted one-quarter figures: in sixteenths, 2 + 1 + 1 then 3 +
            // 1, or 1 + 1 + 2 then 1 + 3, for 8 in total.
            lstRhythmPattern.Add(new RhythmPattern("八十六连一拍附点", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, true), new RhythmNote(Duration.Eighth, false, 1, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("十六八连一拍后附点", 2, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, true), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 1, -1, false) }));

            // Three-quarter joined entries: a one-quarter first figure with its last note flagged,
            // then a two-quarter figure, 4 + 8 = 12 sixteenths, matching 3 and 4.
            lstRhythmPattern.Add(new RhythmPattern("八十六连两拍切分", 3, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, true), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("八十六连两拍附点", 3, 4, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, true), new RhythmNote(Duration.Quarter, false, 1, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));

            // Four sixteenths flagged on the last, then an eighth and a dotted quarter: 4 + 2 + 6
            // = 12 sixteenths.
            lstRhythmPattern.Add(new RhythmPattern("四十六连两拍后附点", 3, 4, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, true), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 1, -1, false) }));

            // Three-eighth entries, matching 3 and 8. They are the ones found when the score's
            // first denominator is 8, since a group is then three eighths long. The next entries
            // put rests on different eighths.
            lstRhythmPattern.Add(new RhythmPattern("111", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("11休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, true, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("1休休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Eighth, true, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("休11", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("1休1", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));

            // A dotted quarter is 3 eighths, so a single note fills the group. The entries after
            // it split the group 2 + 1 or 1 + 2 eighths, with rests on the eighth in some of them.
            lstRhythmPattern.Add(new RhythmPattern("一大拍", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, false, 1, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("四八", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("四休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Eighth, true, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("八四", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("休四", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false) }));

            // In sixteenths, 4 + 1 + 1 = 6, three eighths. The next entry reverses the order.
            lstRhythmPattern.Add(new RhythmPattern("四十六（八拍子）", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("十六四", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Quarter, false, 0, -1, false) }));

            // Groups of an eighth, two sixteenths and another eighth in every arrangement: 2 + 1 +
            // 1 + 2, 2 + 2 + 1 + 1, 1 + 1 + 2 + 2, each 6 sixteenths, with rests placed on single
            // notes.
            lstRhythmPattern.Add(new RhythmPattern("121", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("121.2休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("休21", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("112", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("112.3休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("休12", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("1休2", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("211", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("2休1", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));

            // An eighth and four sixteenths (2 + 4 = 6) in either order or around the middle, each
            // with variants that rest one note.
            lstRhythmPattern.Add(new RhythmPattern("122", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("122.2休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("休22", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("221", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("221.前休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("221.3休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("212", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("212.4休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));

            // Six sixteenths fill the group. The two variants rest the first or the third.
            lstRhythmPattern.Add(new RhythmPattern("222", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("222.前休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("222.3休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));

            // Dotted-eighth figures in three-eighth groups: 3 + 1 + 2, 3 + 1 + 1 + 1, 2 + 3 + 1, 1
            // + 1 + 3 + 1 sixteenths and so on, each totalling 6.
            lstRhythmPattern.Add(new RhythmPattern("附点1", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 1, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("附点2", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 1, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("1附点", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 1, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("休附点", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Eighth, false, 1, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("2附点", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 1, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            // The dotted eighth comes after a sixteenth: 1 + 3 + 2, 1 + 3 + 1 + 1, 2 + 1 + 3, 1 +
            // 1 + 1 + 3.
            lstRhythmPattern.Add(new RhythmPattern("后附点1", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 1, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("后附点2", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 1, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("1后附点", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 1, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("2后附点", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 1, -1, false) }));

            // Off-beat figures in sixteenths: 1 + 2 + 1 + 2 and 1 + 2 + 1 + 1 + 1. Each variant
            // rests the first note.
            lstRhythmPattern.Add(new RhythmPattern("切分1", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("切分1.前休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));

            lstRhythmPattern.Add(new RhythmPattern("切分2", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("切分2.前休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));

            // An eighth between sixteenths at the end of the group: 2 + 1 + 2 + 1 and 1 + 1 + 1 +
            // 2 + 1, with variants resting one sixteenth or the leading eighth.
            lstRhythmPattern.Add(new RhythmPattern("1切分", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("1切分.前休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("休切分", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("2切分", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("2切分.前休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));

            // Two eighths framed by sixteenths: 1 + 2 + 2 + 1 = 6. The variant rests the first
            // sixteenth.
            lstRhythmPattern.Add(new RhythmPattern("3拍切分", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("3拍切分.前休", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, true, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, -1, false) }));

            // Three-eighth groups containing a sixteenth triplet, which counts as one eighth:
            // quarter + triplet, eighth + eighth rest + triplet, triplet + quarter.
            lstRhythmPattern.Add(new RhythmPattern("四三", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Quarter, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false) }));
            lstRhythmPattern.Add(new RhythmPattern("1休3", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false) }));
            lstRhythmPattern.Add(new RhythmPattern("三四", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Quarter, false, 0, -1, false) }));

            // A triplet between two eighths, or after an eighth rest, and then the triplet placed
            // after or before two plain eighths.
            lstRhythmPattern.Add(new RhythmPattern("131", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));
            lstRhythmPattern.Add(new RhythmPattern("休31", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, true, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));

            lstRhythmPattern.Add(new RhythmPattern("113", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false) }));
            lstRhythmPattern.Add(new RhythmPattern("311", 3, 8, new List<RhythmNote>() { new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Sixteenth, false, 0, 3, false), new RhythmNote(Duration.Eighth, false, 0, -1, false), new RhythmNote(Duration.Eighth, false, 0, -1, false) }));




            // The list is returned and kept by the Lazy field, so the entries come in the order
            // added here.
            return lstRhythmPattern;
        }
        /// <summary>
        /// Produces the "+"-joined names of the figures found in the score. The caller's score
        /// stays as it was because all trimming happens on a deep copy. An empty result list gives
        /// an empty string.
        /// </summary>
        public static string GetRhythmPatternNames(this Score score)
        {
            // Notes are about to be removed, so the work is done on a clone.
            Score copyScore = score.DeepClone();

            // Only voice 0 of each bar is trimmed, which is the voice GetRhythmPatternSummaries
            // reads. All tracks and staffs are visited, though the summary step reads only the
            // first of each.
            copyScore.Tracks.SelectMany(t => t.Staffs)
                                    .SelectMany(s => s.Bars)
                                    .Select(b => b.Voices[0])
                                    .SelectMany(v => v.Beats)
                                    .ForEach(beat =>
                                    {
                                        // Walks from the last note down to index 1, leaving only
                                        // the first note of each beat. Going backwards keeps the
                                        // indices still to be visited valid while earlier removals
                                        // shift nothing ahead of them. A beat with zero or one
                                        // note is left untouched.
                                        for (int i = beat.Notes.Count - 1; i >= 1; i--)
                                        {
                                            // Once trimmed, the tie test in
                                            // GetRhythmPatternSummaries sees only the first note
                                            // of each beat, so a tie on any other note of a chord
                                            // no longer extends a group.
                                            beat.RemoveNote(beat.Notes[i]);
                                        }
                                    });

            // Unmatched groups produce no summary, so the names list can be shorter than the
            // number of groups and can be empty.
            IEnumerable<string> rhythmPatternNames = GetRhythmPatternSummaries(copyScore).Select(v => v.Name);

            // For example, two matched one-quarter groups yield their two names with a single "+"
            // between them.
            return string.Join("+", rhythmPatternNames);
        }

        /// <summary>
        /// Cuts the beats into groups and names each one found in the catalogue. Needs at least one
        /// master bar, one track with one staff, and voice 0 in every bar. Only denominators that
        /// read as Quarter, Eighth or Half produce output; any other value returns an empty list.
        /// </summary>
        public static List<RhythmPatternSummary> GetRhythmPatternSummaries(this Score score)
        {
            // Stays empty unless the switch below reaches one of its handled cases and at least
            // one group matches.
            List<RhythmPatternSummary> lstRhythmPatternSummary = new List<RhythmPatternSummary>();

            // Only the first master bar's denominator is read, so a later change of time signature
            // does not alter the group length. The value is turned into a Duration by a plain
            // numeric cast.
            Duration duration = (Duration)score.MasterBars[0].TimeSignatureDenominator;

            // A half-note denominator is grouped by quarters, so such scores use the same
            // one-quarter group length as a denominator of 4.
            if (duration == Duration.Half)
            {
                duration = Duration.Quarter;
            }

            // Every other value skips the switch and reaches the empty return at the end.
            switch (duration)
            {
                // Quarter and Eighth share one body; they differ only in the group length set just
                // below.
                case Duration.Quarter:
                case Duration.Eighth:

                    // Group length in ticks. With a denominator of 4 it is one quarter.
                    int noteDurationTickGroupByPattern = Utils.Utils.ToTicks(duration);

                    // With a denominator of 8 the group is three eighths long. Counting in
                    // eighths, a group closes at totals of 3, 6, 9 and so on.
                    if (duration == Duration.Eighth)
                    {
                        noteDurationTickGroupByPattern = noteDurationTickGroupByPattern * 3;
                    }

                    // Running tick total of the beats gathered since the last reset. It is not
                    // reset after an unmatched group, but since it then sits on a multiple of the
                    // group length, the modulo test below behaves as if it had been.
                    int durationTicks = 0;

                    // Beats of every bar of the first track's first staff, voice 0, are joined
                    // into one list. A group therefore closes wherever the running sum divides
                    // evenly, regardless of bar lines.
                    var lstBeat = score.Tracks[0].Staffs[0].Bars.Select(t => t.Voices[0]).SelectMany(t => t.Beats).ToList();
                    // Notes gathered for the group being built. After a tied match it also holds
                    // the first group's notes while the next group is appended.
                    List<RhythmNote> rhythmNotesList = new List<RhythmNote>();

                    // A for loop rather than foreach, because a merged tie group moves i forward
                    // past beats it has consumed.
                    for (int i = 0; i < lstBeat.Count; i++)
                    {
                        // Copies the beat's duration, rest flag, dots and tuplet numerator in the
                        // same argument order as the catalogue, with the final flag always false.
                        RhythmNote rhythmNote = new RhythmNote(lstBeat[i].Duration, lstBeat[i].IsRest, lstBeat[i].Dots, lstBeat[i].TupletNumerator, false);

                        rhythmNotesList.Add(rhythmNote);

                        // Counting a sixteenth as 1 unit in 4/4, beats eighth, quarter, eighth
                        // give totals 2, 6 and 8.
                        durationTicks += lstBeat[i].CalculateDuration();

                        // Continuing the example above with a group of 4 units: the total 6 is
                        // skipped and the total 8 closes the group [eighth, quarter, eighth],
                        // which can match a two-quarter entry. Using modulo instead of equality is
                        // what lets a group span several quarters. Beats left over after the last
                        // multiple never reach a lookup.
                        if (durationTicks % noteDurationTickGroupByPattern == 0)
                        {
                            // Only the gathered notes are passed to RhythmSeriesEqual, so the
                            // score's time signature plays no part in choosing an entry. Find
                            // returns the first entry that compares equal.
                            RhythmPattern rhythmPattern = RhythmPatterns.Find(t => t.RhythmSeriesEqual(rhythmNotesList));

                            // An unmatched group adds nothing to the result. Its notes are dropped
                            // so that the next group starts empty.
                            if (rhythmPattern == null)
                            {
                                rhythmNotesList.Clear();

                                continue;
                            }

                            // The index of the first match is kept apart from rhythmPattern,
                            // because the extension below may overwrite rhythmPattern with null.
                            var patternIndex = rhythmPattern.Index;

                            // A non-null TieEndNote on the group's last beat triggers an attempt
                            // to extend the match across the following group. If the beats have
                            // been trimmed, only the first note of each beat is checked.
                            if (lstBeat[i].Notes.Any(note => note.TieEndNote != null))
                            {
                                // Restarts the count so that the next group closes independently
                                // of the ticks already matched.
                                durationTicks = 0;

                                // Appends later beats to the same note list until their own ticks
                                // reach a multiple. Only one following group is ever tried.
                                for (int j = i + 1; j < lstBeat.Count; j++)
                                {
                                    durationTicks += lstBeat[j].CalculateDuration();

                                    rhythmNote = new RhythmNote(lstBeat[j].Duration, lstBeat[j].IsRest, lstBeat[j].Dots, lstBeat[j].TupletNumerator, false);

                                    rhythmNotesList.Add(rhythmNote);

                                    // Example counting sixteenths as 1 unit: a tied quarter first
                                    // matched as 4 units, then four sixteenths add 1, 2, 3 and 4.
                                    // At 4 the combined five-note list is looked up, which can
                                    // match an entry such as the tied quarter followed by four
                                    // sixteenths.
                                    if (durationTicks % noteDurationTickGroupByPattern == 0)
                                    {
                                        rhythmPattern = RhythmPatterns.Find(t => t.RhythmSeriesEqual(rhythmNotesList));

                                        // When the combined notes match nothing, the first match's
                                        // index stands. Because i is left alone, the outer loop
                                        // resumes at the beat after the tie and re-examines those
                                        // beats on their own, with a cleared list and a zeroed
                                        // total.
                                        if (rhythmPattern == null)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            // Reports the combined entry in place of the first
                                            // one.
                                            patternIndex = rhythmPattern.Index;
                                        }

                                        // Skips the beats consumed by the combined group; the for
                                        // loop's increment then moves on to the beat after j.
                                        i = j;

                                        break;
                                    }
                                }
                            }

                            // Also reached when the inner loop runs off the end without closing a
                            // group. In that case i is unchanged and those trailing beats are
                            // scanned again without ever closing a group.
                            rhythmNotesList.Clear();

                            durationTicks = 0;

                            // The name is looked up through patternIndex rather than
                            // rhythmPattern, because rhythmPattern is null after a failed
                            // extension. First returns the earliest entry carrying that index.
                            string rhythmPatternName = RhythmPatterns.First(pattern => pattern.Index == patternIndex).Name;

                            // One summary per reported group, in the order the groups occur in the
                            // score.
                            lstRhythmPatternSummary.Add(new RhythmPatternSummary(patternIndex, rhythmPatternName));
                        }
                    }

                    // Returns from the handled cases; the return after the switch serves only the
                    // denominators that were skipped.
                    return lstRhythmPatternSummary;
            }

            return lstRhythmPatternSummary;
        }

        /// <summary>
        /// Splits the first track's first staff, voice 0, into beat groups using the same
        /// denominator rule and tick boundaries as GetRhythmPatternSummaries. It does not consult
        /// the catalogue and does not merge tied groups. Unhandled denominators give an empty list.
        /// </summary>
        public static List<List<Model.Beat>> GetRhythmPatternBeats(this Score score)
        {
            List<List<Model.Beat>> result = new List<List<Model.Beat>>();

            // As in the summaries, only the first master bar's denominator counts, and Half is
            // treated as Quarter.
            Duration duration = (Duration)score.MasterBars[0].TimeSignatureDenominator;

            if (duration == Duration.Half)
            {
                duration = Duration.Quarter;
            }

            switch (duration)
            {
                case Duration.Quarter:
                case Duration.Eighth:

                    // One quarter of ticks per group, or three eighths when the denominator is 8.
                    int noteDurationTickGroupByPattern = Utils.Utils.ToTicks(duration);

                    if (duration == Duration.Eighth)
                    {
                        noteDurationTickGroupByPattern = noteDurationTickGroupByPattern * 3;
                    }

                    // Same concatenation across bars as in the summaries, so groups ignore bar
                    // lines.
                    var lstBeat = score.Tracks[0].Staffs[0].Bars.Select(t => t.Voices[0]).SelectMany(t => t.Beats).ToList();

                    int durationTicks = 0;

                    // The list of the group currently being filled.
                    List<Model.Beat> beats = new List<Model.Beat>();

                    foreach (Model.Beat beat in lstBeat)
                    {
                        beats.Add(beat);

                        durationTicks += beat.CalculateDuration();

                        // For example, counting eighths in 6/8, beats of 1, 1, 1 close a group at
                        // a total of 3. A half note under a quarter grouping closes one group of
                        // two quarters, because 2 % 1 == 0.
                        if (durationTicks % noteDurationTickGroupByPattern == 0)
                        {
                            // The result stores a reference to this list, not a copy of it.
                            result.Add(beats);

                            // Resetting keeps each group's count independent. Leaving the total at
                            // a multiple would give the same boundaries.
                            durationTicks = 0;

                            // A fresh list is required here. Clearing the old one would also empty
                            // the group just stored in the result.
                            beats=new List<Model.Beat>();
                        }
                    }

                    // Beats after the last closed group are not returned, so an incomplete final
                    // group simply vanishes from the result.
                    return result;
            }

            // Reached only for denominators other than Quarter, Eighth or Half, and then returns
            // an empty list.
            return result;
        }
    }
}
