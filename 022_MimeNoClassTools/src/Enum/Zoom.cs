/*
 * Zoom levels whose integer values are percentages, each labelled by a Description attribute.
 */
using System.ComponentModel;

namespace MimeNo.ClassTools.Enum
{
  /// <summary>
  /// 缩放
  /// </summary>
  public enum Zoom
  {
    /// <summary>
    /// The integer value equals the Description percentage, here 50.
    /// </summary>
    [Description("50%")]
    Z25=50,
    [Description("75%")]
    Z75 = 75,
    [Description("100%")]
    Z100 = 100,
    [Description("125%")]
    Z125 = 125,
    [Description("150%")]
    Z150 = 150,
    [Description("200%")]
    Z200 = 200,
    [Description("250%")]
    Z250 = 250
  }
}
