using System;
using System.ComponentModel;
using Music.Common;

namespace MimeNo.Utilities.Enum
{
    /// <summary>
    /// 问题类型
    /// </summary>
    public enum QuestionType
    {
        /// <summary>
        /// Zero is unset. The XML summaries and the Description text differ for SingleSelect and
        /// ShortAnswer; the Description text is the display label.
        /// </summary>
        None = 0,
        /// <summary>
        /// 选择题
        /// </summary>
        [Description("单选题")]
        SingleSelect = 1,
        /// <summary>
        /// 多选题
        /// </summary>
        [Description("多选题")]
        MultiSelect = 2,
        /// <summary>
        /// 问答题
        /// </summary>
        [Description("简答题")]
        ShortAnswer = 3,
        /// <summary>
        /// 演唱
        /// </summary>
        [Description("演唱")]
        Sing = 4,
        /// <summary>
        /// 背唱
        /// </summary>
        [Description("背唱")]
        BehindBackSing = 5,
        /// <summary>
        /// 背奏
        /// </summary>
        [Description("背奏")]
        BehindBackPerformance = 6,
        /// <summary>
        /// 演奏
        /// </summary>
        [Description("演奏")]
        Performance = 7,
        /// <summary>
        /// 视唱
        /// </summary>
        [Description("视唱")]
        SightSinging = 8,
        /// <summary>
        /// 填词编创
        /// </summary>
        [Description("填词编创")]
        FillWordCreating = 9,
        /// <summary>
        /// 节奏编创
        /// </summary>
        [Description("节奏编创")]
        RhythmCreating = 10,
        /// <summary>
        /// 旋律编创
        /// </summary>
        [Description("旋律编创")]
        MelodyCreating = 11,
        /// <summary>
        /// 歌曲编创
        /// </summary>
        [Description("歌曲编创")]
        SongCreating = 12,
        /// <summary>
        /// 命题音乐编创
        /// </summary>
        [Description("命题音乐编创")]
        AssignMusicCreating = 13,
        /// <summary>
        /// 综合艺术表演
        /// </summary>
        [Description("综合艺术表演")]
        ArtAct = 14,
    }
}
