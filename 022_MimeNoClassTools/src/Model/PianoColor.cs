/*
 * Piano key colouring modes with fixed integer values, each labelled by a Description.
 */
using System.ComponentModel;

namespace MimeNo.ClassTools.Model
{
  /// <summary>
  /// 琴键颜色
  /// </summary>
  public enum PianoColor
  {
    [Description("纯色")]
    Pure = 0,
    [Description("交替")]
    Alternate = 1,
    [Description("分组")]
    Group = 2
  }
}
