/*
 * One choice of a college question, read by Newtonsoft; CollegeQuestionSaveMo copies Content,
 * FileUrl and WhetherTrue into its choices.
 */
using Newtonsoft.Json;

namespace Music.HttpClient2.Question.College
{
    public class Option
    {
        /// <summary>
        /// Has no JsonProperty, so Newtonsoft matches it by the property name itself.
        /// </summary>
        public string Title { get; set; }
        [JsonProperty("content")] public string Content { get; set; }
        [JsonProperty("fileUrl")] public string FileUrl { get; set; }
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("questionId")] public string QuestionId { get; set; }
        [JsonProperty("value")] public string Value { get; set; }
        [JsonProperty("whetherTrue")] public bool WhetherTrue { get; set; }
    }
}
