/*
 * Rhythm data: RhythmNote describes one note or rest by duration, dots, tuplet number and tie.
 * RhythmPattern names a sequence of them under a time signature given as numerator and
 * denominator. It checks a candidate sequence position by position with RhythmNote.Equal.
 */
using Music.MusicXml.Enums;
using Music.MusicXml.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Music.MusicXml.FeatureExtract
{
    public class RhythmNote
    {
        public Duration Duration { get; set; }
        public bool IsRest { get; set; }
        public int Dots { get; set; }
        public bool HasTie { get; set; }
        public int TupletNum { get; set; }

        /// <summary>
        /// 构造节拍
        /// </summary>
        /// <param name="duration">单位时值</param>
        /// <param name="isRest">休息</param>
        /// <param name="dots">附点数量</param>
        /// <param name="tuplet">三连音值</param>
        /// <param name="bHasTie">是否连音线</param>
        public RhythmNote(Duration duration, bool isRest = false, int dots = 0, int tuplet = -1, bool bHasTie = false)
        {
            // When no tuplet value is given, TupletNum is -1.
            Duration = duration;
            IsRest = isRest;
            Dots = dots;
            HasTie = bHasTie;
            TupletNum = tuplet;
        }
        /// <summary>
        /// HasTie is not compared, so tied and untied notes that agree otherwise count as equal.
        /// </summary>
        public bool Equal(RhythmNote r)
        {
            if (Duration == r.Duration && IsRest == r.IsRest && Dots == r.Dots && TupletNum == r.TupletNum)
            {
                return true;
            }
            return false;
        }
    }

    public class RhythmPattern
    {
        /// <summary>
        /// Shared counter: each construction takes its current value as Index and then increments
        /// it, so patterns are numbered in creation order from 1.
        /// </summary>
        public static int Id = 1;

        public int Index { get; private set; }
        public string Name { get; private set; }
        public int Numerator { get; private set; }
        public int Denominator { get; private set; }
        public List<RhythmNote> RhythmSeries { get; private set; }
        public RhythmPattern(string name, int numerator, int denominator, List<RhythmNote> rhythmSeries)
        {
            Index = Id;
            Name = name;
            Numerator = numerator;
            Denominator = denominator;
            RhythmSeries = rhythmSeries;
            Id++;
        }
        /// <summary>
        /// True only for equal lengths with each position Equal; two empty sequences match.
        /// </summary>
        public bool RhythmSeriesEqual(List<RhythmNote> r)
        {
            if (RhythmSeries.Count != r.Count)
            {
                return false;
            }
            for (int i = 0; i < RhythmSeries.Count; i++)
            {
                if (!RhythmSeries[i].Equal(r[i]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
