/*
 * Knowledge point read from JSON keys "no" and "title"; CollegeQuestionSaveMo joins the No values.
 */
using Newtonsoft.Json;

namespace Music.HttpClient2.Question.College
{
    public class KnowledgeDetail
    {
        [JsonProperty("no")] public string No { get; set; }
        [JsonProperty("title")] public string Title { get; set; }
    }
}
