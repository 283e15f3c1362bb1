/*
 * Knowledge point of a middle-school question, read from JSON keys "no" and "title".
 */
using Newtonsoft.Json;

namespace Music.HttpClient2.Question.Middle
{
    public class KnowledgeDetail
    {
        [JsonProperty(PropertyName = "no")] public string No { get; set; }
        [JsonProperty(PropertyName = "title")] public string Title { get; set; }
    }
}
