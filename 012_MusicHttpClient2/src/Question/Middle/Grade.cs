/*
 * One grade as listed by QuestionClient.GetGrades, read from the JSON keys id, code, learnStageId
 * and name.
 */
using Newtonsoft.Json;

namespace Music.HttpClient2.Question.Middle
{
    public class Grade
    {
        [JsonProperty(PropertyName = "id")] public string Id { get; set; }
        [JsonProperty(PropertyName = "code")] public string Code{ get; set; }
        [JsonProperty(PropertyName = "learnStageId")] public string LearnStageId{ get; set; }
        [JsonProperty(PropertyName = "name")] public string Name{ get; set; }
    }
}
