using System.ComponentModel;

namespace Music.HttpClient2
{
    /// <summary>
    /// 性别
    /// </summary>
    // ReSharper disable once InconsistentNaming
    public enum Genders
    {
        /// <summary>
        /// 女性
        /// </summary>
        [Description("女")]
        Female = 0,

        /// <summary>
        /// 男性
        /// </summary>
        [Description("男")]
        Male=1,
    }
}
