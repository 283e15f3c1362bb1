/*
 * Textbook editions numbered 1 to 4, each with a Chinese Description for display; None (0) has no
 * Description.
 */
using System;
using System.ComponentModel;
using Music.Common;

namespace MimeNo.Utilities.Enum
{
    /// <summary>
    /// 教本版本
    /// </summary>
    public enum BookVersion
    {
        None = 0,
        [Description("人音版")]
        RenYinBan = 1,
        [Description("苏教版")]
        SuJiaoBan = 2,
        [Description("人教版")]
        RenJiaoBan = 3,
        [Description("湘教版")]
        XiangJiaoBan = 4,

    }
}
