/*
 * One option of a middle-school question, read from the "options" key of Question.
 */
using Newtonsoft.Json;

namespace Music.HttpClient2.Question.Middle
{
    public class Option
    {
        [JsonProperty(PropertyName = "content")] public string Content { get; set; }
        [JsonProperty(PropertyName = "fileUrl")] public string FileUrl { get; set; }
        [JsonProperty(PropertyName = "id")] public string Id { get; set; }
        [JsonProperty(PropertyName = "questionId")] public string QuestionId { get; set; }
        [JsonProperty(PropertyName = "value")] public string Value { get; set; }
        /// <summary>
        /// Plain bool, so an option without whetherTrue reads as false.
        /// </summary>
        [JsonProperty(PropertyName = "whetherTrue")] public bool WhetherTrue { get; set; }
    }
}
