/*
 * Holds one college question as Newtonsoft deserializes it from the keys named in each
 * JsonProperty. Most members are nullable, so an absent key reads as null; the few plain value
 * types read as 0 or false instead. CollegeQuestionSaveMo's constructor reads the values it saves
 * from here, so renaming or retyping a member here means changing it there too.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Music.HttpClient2.Question.College
{
    public partial class Question
    {
        /// <summary>
        /// Has no JsonProperty, so Newtonsoft matches it under the name SoundFileName;
        /// CollegeQuestionSaveMo does not copy it.
        /// </summary>
        public string SoundFileName { get; set; }

        [JsonProperty("area")] public string Area { get; set; }
        [JsonProperty("analysis")] public string Analysis { get; set; }
        [JsonProperty("answerType")] public int? AnswerType { get; set; }
        [JsonProperty("audioFileId")] public string AudioFileId { get; set; }
        [JsonProperty("chordDecomposition")] public string ChordDecomposition { get; set; }
        /// <summary>
        /// Read from the "choices" key, while the middle-school Question reads "options".
        /// </summary>
        [JsonProperty("choices")] public List<Option> Options { get; set; }
        [JsonProperty("countryType")] public string CountryType { get; set; }
        [JsonProperty("delay")] public int? Delay { get; set; }
        /// <summary>
        /// Plain float, so a missing difficulty deserializes as 0, and the save model then carries
        /// 0, not null.
        /// </summary>
        [JsonProperty("difficulty")] public float Difficulty { get; set; }
        [JsonProperty("discrimination")] public float? Discrimination { get; set; }
        [JsonProperty("estimatetime")] public int? Estimatetime { get; set; }
        [JsonProperty("examField")] public string ExamField { get; set; }
        [JsonProperty("exampleLable")] public string ExampleLable { get; set; }
        [JsonProperty("explaine")] public string Explaine { get; set; }
        [JsonProperty("fileAppendixId")] public string FileAppendixId { get; set; }
        [JsonProperty("fileId")] public string FileId { get; set; }
        [JsonProperty("groupnum")] public int? GroupNum { get; set; }
        [JsonProperty("id")] public string Id { get; set; }
        [JsonProperty("interval")] public int? Interval { get; set; }
        /// <summary>
        /// Source of the save model's comma-joined knowledges string; it must be non-null when a
        /// CollegeQuestionSaveMo is built from this question.
        /// </summary>
        [JsonProperty("knowledgeDetails")] public List<KnowledgeDetail> KnowledgeDetails { get; set; }
        /// <summary>
        /// Not copied into the save model, which derives its own knowledges from KnowledgeDetails.
        /// </summary>
        [JsonProperty("knowledges")] public string Knowledges { get; set; }
        [JsonProperty("limitTime")] public int? LimitTime { get; set; }
        [JsonProperty("mainChord")] public string MainChord { get; set; }
        [JsonProperty("num")] public int? Num { get; set; }
        [JsonProperty("payLevel")] public string PayLevel { get; set; }
        [JsonProperty("playnum")] public int? Playnum { get; set; }
        [JsonProperty("prepareBeat")] public string PrepareBeat { get; set; }
        [JsonProperty("prepareTime")] public int? PrepareTime { get; set; }
        [JsonProperty("presentType")] public string PresentType { get; set; }
        [JsonProperty("quality")] public string Quality { get; set; }
        [JsonProperty("questionKind")] public string QuestionKind { get; set; }
        [JsonProperty("questionType")] public string QuestionType { get; set; }
        [JsonProperty("realAnswerPercent")] public int? RealAnswerPercent { get; set; }
        [JsonProperty("reliability")] public float? Reliability { get; set; }
        /// <summary>
        /// A float? here, while the middle-school Question keeps its score as int?.
        /// </summary>
        [JsonProperty("score")] public float? Score { get; set; }
        [JsonProperty("secretLevel")] public string SecretLevel { get; set; }
        [JsonProperty("shortAnswerOptionFileIds")] public string ShortAnswerOptionFileIds { get; set; }
        [JsonProperty("sightSingPrepareBeat")] public int? SightSingPrepareBeat { get; set; }
        /// <summary>
        /// Becomes answer.content in CollegeQuestionSaveMo.
        /// </summary>
        [JsonProperty("standardAnswer")] public string StandardAnswer{ get; set; }
        /// <summary>
        /// Becomes answer.fileUrl in CollegeQuestionSaveMo.
        /// </summary>
        [JsonProperty("standardAnswerOptionId")] public string StandardAnswerOptionId { get; set; }
        [JsonProperty("standardNote")] public string StandardNote { get; set; }
        [JsonProperty("standardOption")] public string StandardOption { get; set; }
        [JsonProperty("startNote")] public string StartNote { get; set; }
        [JsonProperty("subjectType")] public string SubjectType { get; set; }
        [JsonProperty("templateFileId")] public string TemplateFileId { get; set; }
        [JsonProperty("templateFileUrl")] public string TemplateFileUrl { get; set; }
        [JsonProperty("tempo")] public int? Tempo { get; set; }
        [JsonProperty("title")] public string Title { get; set; }
        [JsonProperty("tune")] public string Tune { get; set; }
        [JsonProperty("useType")] public string UseType { get; set; }
        [JsonProperty("validity")] public float? Validity { get; set; }
        [JsonProperty("version")] public string Version { get; set; }
        /// <summary>
        /// Plain bool, so a missing key reads as false; it is not copied into the save model.
        /// </summary>
        [JsonProperty("whetherChecked")] public bool WhetherChecked { get; set; }
        [JsonProperty("whetherInterval")] public bool? WhetherInterval { get; set; }
        [JsonProperty("whetherPlayDebugPitch")] public bool? WhetherPlayDebugPitch { get; set; }
        [JsonProperty("year")] public int? Year { get; set; }
    }
}
