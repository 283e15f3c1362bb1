using System.Collections.Generic;
using Newtonsoft.Json;

namespace Music.HttpClient2.Classroom
{
    /// <summary>
    /// 第三方资源基本件
    /// </summary>
    public class CreatingBasicInfo
    {
        /// <summary>
        /// 年级
        /// </summary>
        [JsonProperty("grade")]
        public string Grade { get; set; }

        /// <summary>
        /// 册别列表
        /// </summary>
        [JsonProperty("volumes")]
        public List<Volume> Volumes { get; set; }
    }

    /// <summary>
    /// 册别
    /// </summary>
    public class Volume
    {
        /// <summary>
        /// 单元列表
        /// </summary>
        [JsonProperty("units")]
        public List<string> Units { get; set; }

        /// <summary>
        /// 册别
        /// </summary>
        [JsonProperty("volume")]
        public string VolumeName { get; set; }
    }

    /// <summary>
    /// 第三方资源
    /// </summary>
    public class CreatingFileInfo
    {
        /// <summary>
        /// 扩展名
        /// </summary>
        [JsonProperty("ext")]
        public string Ext { get; set; }

        /// <summary>
        /// 文件Id
        /// </summary>
        [JsonProperty("fileId")]
        public string FileId { get; set; }

        /// <summary>
        /// 资源名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
    }
    /// <summary>
    /// 年级
    /// </summary>
    public class Grade
    {
        /// <summary>
        /// 目录Id
        /// </summary>
        [JsonProperty("catalogueId")]
        public string CatalogueId { get; set; }

        /// <summary>
        /// 年级名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// 教师
    /// </summary>
    public class Teacher
    {
        /// <summary>
        /// 加密字符串
        /// </summary>
        [JsonProperty("aesKey")]
        public string AesKey { get; set; }

        /// <summary>
        /// 年级列表
        /// </summary>
        [JsonProperty("grades")]
        public List<Grade> Grades { get; set; }

        /// <summary>
        /// 教师级别
        /// </summary>
        [JsonProperty("membershipLevel")]
        public string MembershipLevel { get; set; }
    }
}
