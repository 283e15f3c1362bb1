/*
 * Interval names for display, 41 members numbered from 0 in listed order: grouped by degree from
 * first to eighth, and within each degree ordered from narrowest to widest quality.
 */
using System.ComponentModel;

namespace Music.MusicXml.Enums
{
    /// <summary>
    /// 音程. The description is the name shown to the user.
    /// </summary>
    public enum IntervalEnum
    {
        /// <summary>
        /// The first has no diminished forms; it runs from perfect upward.
        /// </summary>
        [Description("纯一度")] PerfectFirst,
        [Description("增一度")] AugmentedFirst,
        [Description("倍增一度")] MultiAugmentedFirst,
        /// <summary>
        /// Second, third, sixth and seventh use minor and major where fourth, fifth and eighth use
        /// perfect.
        /// </summary>
        [Description("减二度")] DiminishedSecond,
        [Description("小二度")] MinorSecond,
        [Description("大二度")] MajorSecond,
        [Description("增二度")] AugmentedSecond,
        [Description("倍增二度")] MultiAugmentedSecond,
        /// <summary>
        /// From the third on, each degree starts at its MultiDiminished member.
        /// </summary>
        [Description("倍减三度")] MultiDiminishedThird,
        [Description("减三度")] DiminishedThird,
        [Description("小三度")] MinorThird,
        [Description("大三度")] MajorThird,
        [Description("增三度")] AugmentedThird,
        [Description("倍增三度")] MultiAugmentedThird,
        [Description("倍减四度")] MultiDiminishedFourth,
        [Description("减四度")] DiminishedFourth,
        [Description("纯四度")] PerfectFourth,
        [Description("增四度")] AugmentedFourth,
        [Description("倍增四度")] MultiAugmentedFourth,
        [Description("倍减五度")] MultiDiminishedFifth,
        [Description("减五度")] DiminishedFifth,
        [Description("纯五度")] PerfectFifth,
        [Description("增五度")] AugmentedFifth,
        [Description("倍增五度")] MultiAugmentedFifth,
        [Description("倍减六度")] MultiDiminishedSixth,
        [Description("减六度")] DiminishedSixth,
        [Description("小六度")] MinorSixth,
        [Description("大六度")] MajorSixth,
        [Description("增六度")] AugmentedSixth,
        [Description("倍增六度")] MultiAugmentedSixth,
        [Description("倍减七度")] MultiDiminishedSeventh,
        [Description("减七度")] DiminishedSeventh,
        [Description("小七度")] MinorSeventh,
        [Description("大七度")] MajorSeventh,
        [Description("增七度")] AugmentedSeventh,
        [Description("倍增七度")] MultiAugmentedSeventh,
        /// <summary>
        /// Every degree ends at its MultiAugmented member, so MultiAugmentedEighth, value 40, is
        /// last.
        /// </summary>
        [Description("倍减八度")] MultiDiminishedEighth,
        [Description("减八度")] DiminishedEighth,
        [Description("纯八度")] PerfectEighth,
        [Description("增八度")] AugmentedEighth,
        [Description("倍增八度")] MultiAugmentedEighth
    }
}
