/*
 * Question subject categories 1 to 5 with Chinese Descriptions; Act has the same Description text
 * as ExamPaperType.Act, 表演.
 */
using System;
using System.ComponentModel;
using Music.Common;

namespace MimeNo.Utilities.Enum
{
   public enum SubjectType
    {
        None = 0,
        [Description("音乐常识")]
        GeneralKnowledge = 1,
        [Description("音乐知识")]
        Theory = 2,
        [Description("听辨判断")]
        Listen = 3,
        [Description("表演")]
        Act = 4,
        [Description("编创")]
        Creation = 5,
    }
}
