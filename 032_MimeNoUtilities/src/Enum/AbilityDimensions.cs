/*
 * Music ability dimensions in two levels, each member tagged with an EnumDescription of three
 * strings. Values divisible by ten are the seven categories; their second string is empty, and
 * value/10 is the n in their code "YYNL1-n". Items are numbered category plus m and coded
 * "YYNL1-n-m", with the category's third string as their second string. For example,
 * IntervalSightSinging is 22, coded "YYNL1-2-2", under 视唱 from SightSinging.
 */
using System;
using Music.Common;

namespace MimeNo.Utilities.Enum
{
    public enum AbilityDimensions
    {
        /// <summary>
        /// None has no attribute and belongs to neither level.
        /// </summary>
        None = 0,
        /// <summary>
        /// Each category leaves room for nine items; the most any has is four, under
        /// MusicPerformance.
        /// </summary>
        [EnumDescription("YYNL1-1", "", "识谱")]
        Staff = 10,
        [EnumDescription("YYNL1-1-1", "识谱", "认识乐谱")]
        ReadStaff = 11,
        [EnumDescription("YYNL1-1-2", "识谱", "分析乐谱")]
        AnalyzeStaff = 12,
        [EnumDescription("YYNL1-1-3", "识谱", "运用乐谱")]
        UsedStaff = 13,
        [EnumDescription("YYNL1-2", "", "视唱")]
        SightSinging = 20,
        [EnumDescription("YYNL1-2-1", "视唱", "单音视唱")]
        SingleNotesSightSinging = 21,
        [EnumDescription("YYNL1-2-2", "视唱", "音程视唱")]
        IntervalSightSinging = 22,
        [EnumDescription("YYNL1-2-3", "视唱", "短句视唱")]
        ClauseSightSinging = 23,
        [EnumDescription("YYNL1-3", "", "练耳")]
        EarTraining = 30,
        [EnumDescription("YYNL1-3-1", "练耳", "听辨")]
        ListenDecideEarTraining = 31,
        [EnumDescription("YYNL1-3-2", "练耳", "听写")]
        ListenWriteEarTraining = 32,
        [EnumDescription("YYNL1-4", "", "编创")]
        Creating = 40,
        [EnumDescription("YYNL1-4-1", "编创", "填词编创")]
        FillWordCreating = 41,
        [EnumDescription("YYNL1-4-2", "编创", "即兴编创")]
        ImprovisationCreating = 42,
        [EnumDescription("YYNL1-4-3", "编创", "创作实践")]
        PracticeCreating = 43,
        [EnumDescription("YYNL1-5", "", "音乐表演")]
        MusicPerformance = 50,
        [EnumDescription("YYNL1-5-1", "音乐表演", "演唱")]
        SingMusicPerformance = 51,
        [EnumDescription("YYNL1-5-2", "音乐表演", "演奏")]
        PlayMusicPerformance = 52,
        [EnumDescription("YYNL1-5-3", "音乐表演", "背唱")]
        ReciteSingMusicPerformance = 53,
        [EnumDescription("YYNL1-5-4", "音乐表演", "背奏")]
        RecitePlayMusicPerformance = 54,
        [EnumDescription("YYNL1-6", "", "音乐鉴赏")]
        MusicAppreciate = 60,
        [EnumDescription("YYNL1-6-1", "音乐鉴赏", "聆听感受")]
        ListenFeelingMusicAppreciate = 61,
        [EnumDescription("YYNL1-6-2", "音乐鉴赏", "评价鉴赏")]
        EvaluateAppreciateMusicAppreciate = 62,
        [EnumDescription("YYNL1-7", "", "综合艺术表演")]
        CompositeArtPerformance = 70,
        [EnumDescription("YYNL1-7-1", "综合艺术表演", "舞蹈")]
        DanceCompositeArtPerformance = 71,
        [EnumDescription("YYNL1-7-2", "综合艺术表演", "律动")]
        PulseCompositeArtPerformance = 72,
        /// <summary>
        /// The last item, 73 under category 70, is coded YYNL1-7-3.
        /// </summary>
        [EnumDescription("YYNL1-7-3", "综合艺术表演", "音乐游戏")]
        MusicGameCompositeArtPerformance = 73,

    }
}
