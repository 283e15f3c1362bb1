/*
 * ExamStudent is the roster entry posted by ResetStudents; GaoKaoExamStudentPageVo is what
 * GetStudentsList returns, the same fields plus the student's exam status and the examStudentId
 * used when submitting answers.
 */
using Newtonsoft.Json;

namespace Music.HttpClient2.GaoKao
{
    public class GaoKaoExamStudentPageVo : ExamStudent
    {
        [JsonProperty(PropertyName = "examStatus")]
        public int ExamStatus { get; set; }

        [JsonProperty(PropertyName = "examStudentId")]
        public string ExamStudentId { get; set; }
    }

    public class ExamStudent
    {
        /// <summary>
        /// Serialized under the key examCard, not AdmissionId.
        /// </summary>
        [JsonProperty(PropertyName = "examCard")]
        public string AdmissionId { get; set; }

        [JsonProperty(PropertyName = "age")]
        public int Age { get; set; }

        [JsonProperty(PropertyName = "idNum")]
        public string IdNumber { get; set; }

        [JsonProperty(PropertyName = "sex")]
        public int Gender { get; set; }

        [JsonProperty(PropertyName = "studentName")]
        public string Name { get; set; }
    }
}
