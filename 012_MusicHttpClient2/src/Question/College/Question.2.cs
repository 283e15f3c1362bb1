using System.Collections.Generic;
using Music.HttpClient2.Question.Model;
using Newtonsoft.Json;

namespace Music.HttpClient2.Question.College
{
    /// <summary>
    /// 依赖Nuget Package "Newtonsoft.Json".
    /// </summary>
    public class Question
    {
        /// <summary>
        /// Each property maps to the service's JSON field name. Some names keep the service's
        /// spelling, such as "commitedTime", "explaine" and "estimatetime". The attribute must keep
        /// that spelling or the field will stop binding.
        /// </summary>
        [JsonProperty(PropertyName = "analysis")]
        public string Analysis { get; set; }
        [JsonProperty(PropertyName = "answerFileId")]
        public string AnswerFileId { get; set; }
        [JsonProperty(PropertyName = "answerFileUrl")]
        public string AnswerFileUrl { get; set; }
        [JsonProperty(PropertyName = "area")]
        public string Area { get; set; }
        [JsonProperty(PropertyName = "audioFileId")]
        public string AudioFileId { get; set; }
        [JsonProperty(PropertyName = "audioFileUrl")]
        public string AudioFileUrl { get; set; }
        [JsonProperty(PropertyName = "chordDecomposition")]
        public string ChordDecomposition { get; set; }
        [JsonProperty(PropertyName = "commitedTime")]
        public string CommitedTime { get; set; }
        [JsonProperty(PropertyName = "countryType")]
        public string CountryType { get; set; }
        /// <summary>
        /// Numeric and flag fields are nullable, so a field that is missing or null stays null
        /// instead of becoming 0 or false. Callers have to handle null.
        /// </summary>
        [JsonProperty(PropertyName = "delay")]
        public int? Delay { get; set; }
        [JsonProperty(PropertyName = "difficulty")]
        public float? Difficulty { get; set; }
        [JsonProperty(PropertyName = "discrimination")]
        public float? Discrimination { get; set; }
        [JsonProperty(PropertyName = "estimatetime")]
        public int? Estimatetime { get; set; }
        [JsonProperty(PropertyName = "examField")]
        public string ExamField { get; set; }
        [JsonProperty(PropertyName = "explaine")]
        public string Explaine { get; set; }
        [JsonProperty(PropertyName = "fileAppendixId")]
        public string FileAppendixId { get; set; }
        [JsonProperty(PropertyName = "fileAppendixUrl")]
        public string FileAppendixUrl { get; set; }
        [JsonProperty(PropertyName = "fileExt")]
        public string FileExt { get; set; }
        [JsonProperty(PropertyName = "fileId")]
        public string FileId { get; set; }
        [JsonProperty(PropertyName = "fileUrl")]
        public string FileUrl { get; set; }
        [JsonProperty(PropertyName = "groupnum")]
        public int? GroupNum { get; set; }
        [JsonProperty(PropertyName = "hasCollected")]
        public bool? HasCollected { get; set; }
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "interval")]
        public int? Interval { get; set; }
        [JsonProperty(PropertyName = "knowledge")]
        public string Knowledge { get; set; }
        /// <summary>
        /// This is an array while Options is a List, so code that adds items works differently for
        /// the two.
        /// </summary>
        [JsonProperty(PropertyName = "knowledgeDetails")]
        public KnowledgeDetail[] KnowledgeDetails { get; set; }
        [JsonProperty(PropertyName = "limitTime")]
        public int? LimitTime { get; set; }
        [JsonProperty(PropertyName = "mainChord")]
        public string MainChord { get; set; }
        [JsonProperty(PropertyName = "num")]
        public int? Num { get; set; }
        [JsonProperty(PropertyName = "options")]
        public List<Option> Options { get; set; }
        [JsonProperty(PropertyName = "payLevel")]
        public string PayLevel { get; set; }
        [JsonProperty(PropertyName = "playnum")]
        public int? Playnum { get; set; }
        [JsonProperty(PropertyName = "prepareBeat")]
        public string PrepareBeat { get; set; }
        [JsonProperty(PropertyName = "prepareTime")]
        public int? PrepareTime { get; set; }
        [JsonProperty(PropertyName = "quality")]
        public string Quality { get; set; }
        [JsonProperty(PropertyName = "questionKind")]
        public string QuestionKind { get; set; }
        [JsonProperty(PropertyName = "questionType")]
        public string QuestionType { get; set; }
        [JsonProperty(PropertyName = "reliability")]
        public float? Reliability { get; set; }
        [JsonProperty(PropertyName = "score")]
        public float? Score { get; set; }
        [JsonProperty(PropertyName = "secretLevel")]
        public string SecretLevel { get; set; }
        /// <summary>
        /// The file ids and urls here are each a single string, not a list. Any splitting is up to
        /// the caller.
        /// </summary>
        [JsonProperty(PropertyName = "shortAnswerOptionFileIds")]
        public string ShortAnswerOptionFileIds { get; set; }
        [JsonProperty(PropertyName = "shortAnswerOptionFileUrls")]
        public string ShortAnswerOptionFileUrls { get; set; }
        [JsonProperty(PropertyName = "sightSingPrepareBeat")]
        public int? SightSingPrepareBeat { get; set; }
        [JsonProperty(PropertyName = "standardAnswer")]
        public string StandardAnswer { get; set; }
        [JsonProperty(PropertyName = "standardNote")]
        public string StandardNote { get; set; }
        [JsonProperty(PropertyName = "startNote")]
        public string StartNote { get; set; }
        [JsonProperty(PropertyName = "subjectType")]
        public string SubjectType { get; set; }
        [JsonProperty(PropertyName = "templateFileId")]
        public string TemplateFileId { get; set; }
        [JsonProperty(PropertyName = "templateFileUrl")]
        public string TemplateFileUrl { get; set; }
        [JsonProperty(PropertyName = "tempo")]
        public int? Tempo { get; set; }
        [JsonProperty(PropertyName = "title")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "tune")]
        public string Tune { get; set; }
        [JsonProperty(PropertyName = "useType")]
        public string UseType { get; set; }
        [JsonProperty(PropertyName = "validity")]
        public float? Validity { get; set; }
        [JsonProperty(PropertyName = "version")]
        public string Version { get; set; }
        [JsonProperty(PropertyName = "whetherChecked")]
        public bool? WhetherChecked { get; set; }
        [JsonProperty(PropertyName = "whetherInterval")]
        public bool? WhetherInterval { get; set; }
        [JsonProperty(PropertyName = "whetherPlayDebugPitch")]
        public bool? WhetherPlayDebugPitch { get; set; }
        [JsonProperty(PropertyName = "workCount")]
        public int? WorkCount { get; set; }
        [JsonProperty(PropertyName = "year")]
        public int? Year { get; set; }
    }
}
