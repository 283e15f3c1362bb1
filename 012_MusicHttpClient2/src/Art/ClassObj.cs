using Music.HttpClient2;
using Newtonsoft.Json;

// ReSharper disable UnassignedGetOnlyAutoProperty

namespace Music.HttpClient2.Art
{
    /**
	 * 用户班级对象
	 */
    public class SchoolClass
    {
        /// <summary>
        /// 班级Id
        /// </summary>
        [JsonProperty(PropertyName = "classId")]
        public string ClassId { get; set; }

        /// <summary>
        /// 班级名
        /// </summary>
        [JsonProperty(PropertyName = "className")]
        public string ClassName { get; set; }

        /// <summary>
        /// 是否在线
        /// </summary>
        [JsonProperty(PropertyName = "hasOnline")]
        public string HasOnline { get; set; }

        /// <summary>
        /// 成员数量
        /// </summary>
        [JsonProperty(PropertyName = "peopleNum")]
        public int PeopleNum { get; set; }
        
        /// <summary>
        /// 学校名
        /// </summary>
        [JsonProperty(PropertyName = "schoolName")]
        public string SchoolName { get; set; }

        /// <summary>
        /// 班主任Id
        /// </summary>
        [JsonProperty(PropertyName = "teacherId")]
        public string TeacherId { get; set; }

        /// <summary>
        /// 班主任头像地址
        /// </summary>
        [JsonProperty(PropertyName = "teacherImg")]
        public string TeacherImg { get; set; }

        /// <summary>
        /// 班主任名字
        /// </summary>
        [JsonProperty(PropertyName = "teacherName")]
        public string TeacherName { get; set; }
    }

    /// <summary>
    /// 班级二维码对象
    /// </summary>
    public class ClassQrCodeVo
    {
        /// <summary>
        /// 进入课堂二维码
        /// </summary>
        [JsonProperty(PropertyName = "qrCodeUrl")]
        public string QrCodeUrl { get; set;}
    }

    /// <summary>
    /// 班级状态
    /// </summary>
    public class ClassStatus
    {
        /// <summary>
        /// 班级Id
        /// </summary>
        [JsonProperty(PropertyName = "classId")]
        public string ClassId { get; set; }

        /// <summary>
        /// 班级名
        /// </summary>
        [JsonProperty(PropertyName = "className")]
        public string ClassName { get; set; }

        /// <summary>
        /// 课堂模式
        /// </summary>
        [JsonProperty(PropertyName = "teachingType")]
        public TeachingTypes TeachingType { get; set; }

        /// <summary>
        /// 上课进度
        /// </summary>
        [JsonProperty(PropertyName = "teachingProcess")]
        public CurPages CurPage { get; set; }
    }
}
