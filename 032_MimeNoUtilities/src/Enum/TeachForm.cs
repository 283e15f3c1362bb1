using System;
using System.ComponentModel;
using Music.Common;

namespace MimeNo.Utilities.Enum
{
    /// <summary>
    /// Each teaching form goes by several names in its callers; the names of one form share one
    /// value and the server's catalogue name as Description, so a name read back from the
    /// catalogue gives the same value whichever alias the caller writes. Auto, MultiMedia, Numbered
    /// and Staff (Setting.AvailableTeachForm) name the four forms in declaration order;
    /// SongRecording and SongTeaching are the two forms that list songs.
    /// </summary>
   public enum  TeachForm
    {
        /// <summary>
        /// Zero means unset. Member names are pinyin of the Description text.
        /// </summary>
        None = 0,
        [Description("聆听")]
        LingTing = 1,
        [Description("聆听")]
        Listen = LingTing,
        [Description("聆听")]
        聆听 = LingTing,
        [Description("聆听")]
        SongRecording = LingTing,
        [Description("聆听")]
        Auto = LingTing,
        [Description("演唱")]
        YanChang = 2,
        [Description("演唱")]
        Sing = YanChang,
        [Description("演唱")]
        歌唱 = YanChang,
        [Description("演唱")]
        SongTeaching = YanChang,
        [Description("演唱")]
        MultiMedia = YanChang,
        [Description("知识与技能")]
        ZhiShiJiNeng = 3,
        [Description("知识与技能")]
        Skill = ZhiShiJiNeng,
        [Description("知识与技能")]
        知识 = ZhiShiJiNeng,
        [Description("知识与技能")]
        Numbered = ZhiShiJiNeng,
        [Description("编创与活动")]
        BianChuangHuoDong = 4,
        [Description("编创与活动")]
        Create = BianChuangHuoDong,
        [Description("编创与活动")]
        创作 = BianChuangHuoDong,
        [Description("编创与活动")]
        Staff = BianChuangHuoDong,
    }
}
