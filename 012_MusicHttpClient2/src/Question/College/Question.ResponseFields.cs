/*
 * Part of the partial Question class, holding fields read back from the college question
 * endpoints, such as answer, file and audio URLs, commit time, the collection flag and the work
 * count.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Music.HttpClient2.Question.College
{
    /// <summary>
    /// 依赖Nuget Package "Newtonsoft.Json".
    /// </summary>
    public partial class Question
    {
        [JsonProperty(PropertyName = "answerFileId")]
        public string AnswerFileId { get; set; }
        [JsonProperty(PropertyName = "answerFileUrl")]
        public string AnswerFileUrl { get; set; }
        [JsonProperty(PropertyName = "audioFileUrl")]
        public string AudioFileUrl { get; set; }
        /// <summary>
        /// Kept as text; no date parsing is applied.
        /// </summary>
        [JsonProperty(PropertyName = "commitedTime")]
        public string CommitedTime { get; set; }
        [JsonProperty(PropertyName = "fileAppendixUrl")]
        public string FileAppendixUrl { get; set; }
        [JsonProperty(PropertyName = "fileExt")]
        public string FileExt { get; set; }
        [JsonProperty(PropertyName = "fileUrl")]
        public string FileUrl { get; set; }
        /// <summary>
        /// Nullable, so a response without hasCollected stays null instead of reading as false;
        /// WorkCount below works the same way with 0.
        /// </summary>
        [JsonProperty(PropertyName = "hasCollected")]
        public bool? HasCollected { get; set; }
        [JsonProperty(PropertyName = "knowledge")]
        public string Knowledge { get; set; }
        [JsonProperty(PropertyName = "shortAnswerOptionFileUrls")]
        public string ShortAnswerOptionFileUrls { get; set; }
        [JsonProperty(PropertyName = "workCount")]
        public int? WorkCount { get; set; }
    }
}
