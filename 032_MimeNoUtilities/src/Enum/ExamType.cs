using System;
using Music.Common;

namespace MimeNo.Utilities.Enum
{
  /// <summary>
  /// Explicit values start at 0, so ChapterTest is also the default of an unset field.
  /// </summary>
  public   enum  ExamType
    {
        /// <summary>
        /// 单元测试
        /// </summary>
        ChapterTest = 0,
        /// <summary>
        /// 期中测试
        /// </summary>
        MiddleTermTest = 1,
        /// <summary>
        /// 期末测试
        /// </summary>
        FinalTeamTest = 2,
        /// <summary>
        /// 其他
        /// </summary>
        Other = 3,
    }
}
