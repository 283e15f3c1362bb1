/*
 * Chord names for display: each triad quality in root position and two inversions, then each
 * seventh-chord quality in root position and three inversions, 32 members numbered from 0 in
 * listed order, so inserting a member shifts the value of every later one.
 */
using System.ComponentModel;

namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 和弦. The description is the name shown to the user.
    /// </summary>
    public enum Chord
    {
        /// <summary>
        /// Triads: the 六 and 四六 forms in the descriptions are the first and second inversions of
        /// the 三 form before them.
        /// </summary>
        [Description("大三和弦")] MajorThree,
        [Description("大六和弦")] MajorSix,
        [Description("大四六和弦")] MajorFourSix,
        [Description("小三和弦")] MinorThree,
        [Description("小六和弦")] MinorSix,
        [Description("小四六和弦")] MinorFourSix,
        [Description("增三和弦")] AugmentedThree,
        [Description("增六和弦")] AugmentedSix,
        [Description("增四六和弦")] AugmentedFourSix,
        [Description("减三和弦")] DiminishedThree,
        [Description("减六和弦")] DiminishedSix,
        [Description("减四六和弦")] DiminishedFourSix,
        /// <summary>
        /// Sevenths: 七, 五六, 三四 and 二 are root position and the three inversions, in that order, for
        /// each of the five qualities.
        /// </summary>
        [Description("大小七和弦")] MajorMinorSeven,
        [Description("大小五六和弦")] MajorMinorFiveSix,
        [Description("大小三四和弦")] MajorMinorThreeFour,
        [Description("大小二和弦")] MajorMinorTwo,
        [Description("小七和弦")] MinorSeven,
        [Description("小五六和弦")] MinorFiveSix,
        [Description("小三四和弦")] MinorThreeFour,
        [Description("小二和弦")] MinorTwo,
        [Description("半减七和弦")] MinusMinorSeven,
        [Description("半减五六和弦")] MinusMinorFiveSix,
        [Description("半减三四和弦")] MinusMinorThreeFour,
        [Description("半减二和弦")] MinusMinorTwo,
        [Description("减七和弦")] MinusSeven,
        [Description("减五六和弦")] MinusFiveSix,
        [Description("减三四和弦")] MinusThreeFour,
        [Description("减二和弦")] MinusTwo,
        [Description("大七和弦")] MajorSeven,
        [Description("大五六和弦")] MajorFiveSix,
        [Description("大三四和弦")] MajorThreeFour,
        [Description("大二和弦")] MajorTwo
    }
}
