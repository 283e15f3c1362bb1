using Music.HttpClient2;
using Newtonsoft.Json;

namespace Music.HttpClient2.Art
{
    /// <summary>
    /// 学生
    /// </summary>
    public class Student
    {
        /// <summary>
        /// Id
        /// </summary>
        [JsonProperty(PropertyName = "studentId")]
        public string Id { get; set; }

        /// <summary>
        /// 名
        /// </summary>
        [JsonProperty(PropertyName = "studentName")]
        public string Name { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        [JsonProperty(PropertyName = "studentImgUrl")]
        public string HeadImageUri { get; set; }
        /// <summary>
        /// 移动设备
        /// </summary>
        [JsonProperty(PropertyName = "phoneNum")]
        public string PhoneNum { get; set; }
    }
}
