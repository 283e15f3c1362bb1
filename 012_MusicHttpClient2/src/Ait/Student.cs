using Newtonsoft.Json;

namespace Music.HttpClient2.Ait
{
    /// <summary>
    ///     学生
    /// </summary>
    public class Student
    {
        /// <summary>
        ///     姓名
        /// </summary>
        [JsonProperty(PropertyName = "studentName")]
        public string Name { get; set; }

        /// <summary>
        ///     年龄
        /// </summary>
        [JsonProperty(PropertyName = "studentAge")]
        public string Age { get; set; }

        /// <summary>
        ///     学生学号
        /// </summary>
        [JsonProperty(PropertyName = "studentNo")]
        public string StudentId { get; set; }

        /// <summary>
        ///     性别
        /// </summary>
        [JsonProperty(PropertyName = "studentSex")]
        public Genders Gender { get; set; }

        /// <summary>
        ///     完成状态
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public CompleteStatus Status { get; set; }
    }

    /// <summary>
    ///     考试状态
    /// </summary>
    public enum ExamStatus
    {
        /// <summary>
        ///     未开考
        /// </summary>
        NotStarted,

        /// <summary>
        ///     考试中
        /// </summary>
        Examining,

        /// <summary>
        ///     考试结束
        /// </summary>
        Ended
    }

    /// <summary>
    ///     完成状态
    /// </summary>
    public enum CompleteStatus
    {
        /// <summary>
        ///     未完成
        /// </summary>
        Uncompleted = 0,

        /// <summary>
        ///     完成
        /// </summary>
        Completed = 1,
    }
}
