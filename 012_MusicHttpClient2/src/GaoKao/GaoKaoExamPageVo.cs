/*
 * One exam as listed by GaoKaoClient.GetExamsList; QuestionIds stays the single string that
 * AddExam and UpdateExam send, and CreateTime is read into a DateTime.
 */
using System;
using Newtonsoft.Json;

namespace Music.HttpClient2.GaoKao
{
    public class GaoKaoExamPageVo
    {
        [JsonProperty(PropertyName = "createTime")]
        public DateTime CreateTime { get; set; }

        [JsonProperty(PropertyName = "examId")]
        public string ExamId { get; set; }

        [JsonProperty(PropertyName = "examName")]
        public string ExamName { get; set; }

        [JsonProperty(PropertyName = "questionIds")]
        public string QuestionIds { get; set; }

        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }
    }
}
