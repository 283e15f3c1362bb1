using System.ComponentModel;

namespace Music.HttpClient2.User
{
    /// <summary>
    /// 角色
    /// </summary>
    public enum RoleEnum
    {
        /// <summary>
        /// 学生
        /// </summary>
        [Description("STUDENT")]
        Student = 0,

        /// <summary>
        /// 老师
        /// </summary>
        [Description("TEACHER")]
        Teacher = 1,

        /// <summary>
        /// 家长
        /// </summary>
        [Description("PARENT")]
        Parent = 2
    }
}
