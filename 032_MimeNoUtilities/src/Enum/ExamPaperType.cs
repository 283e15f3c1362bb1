/*
 * Two exam paper kinds, 1 and 2, with Chinese Descriptions; None is 0.
 */
using System;
using System.ComponentModel;
using Music.Common;

namespace MimeNo.Utilities.Enum
{
   public enum ExamPaperType
    {
        None = 0,
        [Description("音乐素养")]
        MusicAbility = 1,
        [Description("表演")]
        Act = 2,
    }
}
