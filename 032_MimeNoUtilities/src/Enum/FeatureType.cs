/*
 * Musical features numbered 1 to 26 without gaps, each with a Chinese Description for display.
 * None (0) carries no Description.
 */
using System;
using System.ComponentModel;
using Music.Common;

namespace MimeNo.Utilities.Enum
{
    public enum FeatureType
    {
        None = 0,
        [Description("音色")]
        Program = 1,
        [Description("音域")]
        VolumeRange = 2,
        [Description("音高")]
        Pitch = 3,
        [Description("音程")]
        Interval = 4,
        [Description("节拍")]
        Beat = 5,
        [Description("节奏")]
        Rhythm = 6,
        [Description("旋律")]
        MelodyLine = 7,
        [Description("速度")]
        Speed = 8,
        [Description("情绪与情感")]
        EmotionsFeelings = 9,
        [Description("强弱")]
        StrongWeak = 10,
        [Description("曲式")]
        MusicalForm = 11,
        [Description("曲式描述")]
        MusicalFormDesc = 12,
        [Description("记谱法")]
        MusicMarks = 13,
        [Description("调式")]
        Mode = 14,
        [Description("配器")]
        Orchestration = 15,
        [Description("和声")]
        Harmony = 16,
        [Description("和弦")]
        Chord = 17,
        [Description("弱起")]
        RuoQi = 18,
        [Description("附点")]
        FuDian = 19,
        [Description("国家、民族，地区")]
        NationalityArea =20,
        [Description("风格流派")]
        StyleGenre = 21,
        [Description("创作背景")]
        Bkg   = 22,
        [Description("体裁形式")]
        TypesLiterature = 23,
        [Description("作曲家")]
        Composer = 24,
        /// <summary>
        /// Accompany and ModelSinging share their Description text with FeatureTypeGroup.ACCOMPANY
        /// and MODEL_SINGING, but their numbers differ: 25 and 26 here, against 15 and 14 there.
        /// </summary>
        [Description("伴奏")]
        Accompany = 25,
        [Description("范唱")]
        ModelSinging = 26,
    }
}
