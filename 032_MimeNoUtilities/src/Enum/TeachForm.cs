using System;
using System.ComponentModel;
using Music.Common;

namespace MimeNo.Utilities.Enum
{
   public enum  TeachForm
    {
        /// <summary>
        /// Zero means unset. Member names are pinyin of the Description text.
        /// </summary>
        None = 0,
        [Description("聆听")]
        LingTing = 1,
        [Description("演唱")]
        YanChang = 2,
        [Description("知识与技能")]
        ZhiShiJiNeng = 3,
        [Description("编创与活动")]
        BianChuangHuoDong = 4,
    }
}
