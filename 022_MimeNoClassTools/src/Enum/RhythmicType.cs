namespace MimeNo.ClassTools.Enum
{
  /// <summary>
  /// 节奏型元素枚举类型定义
  /// </summary>
  public enum RhythmicType
  {
    /// <summary>
    /// 空
    /// </summary>
    None,
    /// <summary>
    /// 正常节奏
    /// </summary>
    Normal,
    /// <summary>
    /// 休止符
    /// </summary>
    Rest
  }
}
