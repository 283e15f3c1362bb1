/*
 * Paging and filter arguments for a college question query, serialized under the key names given.
 */
using Newtonsoft.Json;

namespace Music.HttpClient2.Question.College
{
    public class QueryArg
    {
        [JsonProperty("pageSize")] public int PageSize { get; set; }
        /// <summary>
        /// Serialized under the key "pageNum", not "pageIndex".
        /// </summary>
        [JsonProperty("pageNum")] public int PageIndex { get; set; }
        [JsonProperty("whetherChecked")] public bool WhetherChecked { get; set; }
        [JsonProperty("title")] public string Title { get; set; }
        [JsonProperty("questionTypes")] public string[] QuestionTypes { get; set; }
        [JsonProperty("subjectTypes")] public string[] SubjectTypes { get; set; }
    }
}
