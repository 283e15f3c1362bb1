/*
 * Models one bar of a staff: its clef settings, simile mark and voices, plus links to the
 * neighbouring bars and the parent staff. Length and emptiness come from the voices. The time
 * signature comes from the score's master bar at the same index, reached through staff, track and
 * score. Clone builds a new bar, then copies the source's fields over it and clones and re-parents
 * each voice, but it leaves out the neighbour links, parent staff and selection flag.
 */
using Music.MusicXml.Enums;
using System.Linq;
using System.Collections.Generic;
using System;
using MoreLinq;

namespace Music.MusicXml.Model
{
    public class Bar
    {
        /// <summary>
        /// Shared counter: each constructor call takes its current value as the Id, then increments
        /// it.
        /// </summary>
        public static int GlobalBarId;

        public int Id { get; set; } 
        public int IndexInStaff { get; set; } 
        public Bar NextBar { get; set; }
        public Bar PreviousBar { get; set; }

        public Clef Clef { get; set; }
        public ClefOttavia ClefOctavia { get; set; }
        public int ClefNumber { get; set; }
        public int ClefLine { get; set; }

        /// <summary>
        /// Compares by reference against the staff's final bar, so ParentStaff must be set.
        /// </summary>
        public bool IsLastBarInStaff => this == ParentStaff.Bars.Last();

        public Staff ParentStaff { get; set; }
        public List<Voice> Voices { get; set; }

        public int TimeLength
        {
            get
            {
                if (Voices.Any() == true)
                {
                    // The bar is as long as its longest voice; with no voices the result is 0.
                    return Voices.Max(v => v.TimeLength);
                }
                return 0;
            }
        }

        public SimileMark SimileMark { get; set; }

        /// <summary>
        /// Indexes the score's master bars by IndexInStaff, so that value must match the bar's
        /// position in that list.
        /// </summary>
        public MasterBar MasterBar { get => ParentStaff.ParentTrack.ParentScore.MasterBars[IndexInStaff]; }

        public bool IsEmpty
        {
            get
            {
                if (Voices.Any(v => v.IsEmpty == false) == true)
                {
                    return false;
                }
                return true;
            }
        }

        public bool IsFull()
        {
            var timeSignatureNumerator = MasterBar?.TimeSignatureNumerator ?? 4;
            var timeSignatureDenominator = MasterBar?.TimeSignatureDenominator ?? 4;

            // Denominator 2 is special-cased because 2 >> 2 is 0 and would divide by zero;
            // otherwise quarter ticks are divided by denominator/4, e.g. 8 gives half a quarter.
            int noteDuration = timeSignatureDenominator == 2 ? 1920 : Utils.Utils.QuarterTimeInTick / (timeSignatureDenominator >> 2);
            int c = timeSignatureNumerator * noteDuration;
            // For 3/8 the target is three eighth lengths; only the first voice is summed, so the
            // bar needs at least one voice.
            return Voices[0].Beats.Sum(b => b.CalculateDuration()) == c;
        }

        public bool IsChoosed { get; set; } = false;

        public Bar()
        {
            Id = GlobalBarId++;
            Voices = new List<Voice>();
            Clef = Clef.G2; 
            ClefOctavia = ClefOttavia.Regular;
            ClefNumber = 1;
            ClefLine = 2;
            SimileMark = SimileMark.None;
            IsChoosed = false;
        }

        public static void CopyTo(Bar src, Bar dst)
        {
            // Copying Id makes a clone share its source's Id, overwriting the one its constructor
            // just drew.
            dst.Id = src.Id;
            dst.IndexInStaff = src.IndexInStaff;
            dst.Clef = src.Clef;
            dst.ClefOctavia = src.ClefOctavia;
            dst.ClefNumber = src.ClefNumber;
            dst.ClefLine = src.ClefLine;
            dst.SimileMark = src.SimileMark;

            // Cloned voices go through AddVoice, so each points at dst and is renumbered in source
            // order.
            dst.Voices = new List<Voice>();
            if (src.Voices != null)
            {
                foreach (var voice in src.Voices)
                {
                    var newVoice = voice.Clone();
                    dst.AddVoice(newVoice);
                }
            }
        }

        public Bar Clone()
        {
            var result = new Bar();
            CopyTo(this, result);
            return result;
        }

        public void AddVoice(Voice voice)
        {
            voice.ParentBar = this;
            // The count before adding is the voice's zero-based position.
            voice.Index = Voices.Count;
            Voices.Add(voice);
        }

        public void Finish()
        {
            foreach (var voice in Voices)
            {
                voice.Finish();
            }
        }

        public bool IsClefChanged()
        {
            bool isClefChanged = false;
            if(PreviousBar != null)
            {
                // Only the clef type is compared, and a bar without a previous bar never reports a
                // change.
                isClefChanged = (Clef != PreviousBar.Clef);
            }
            return isClefChanged;
        }
    }
}
