/*
 * Presentation modes 1 to 3, each with a Chinese display Description; None is 0 with no
 * Description.
 */
using System;
using System.ComponentModel;
using Music.Common;

namespace MimeNo.Utilities.Enum
{
    public enum PresentType
    {
        None = 0,
        [Description("简谱画儿歌")]
        Numbered = 1,
        [Description("虚拟打击乐")]
        Drum = 2,
        [Description("五线谱")]
        Staff = 3
    }
}
