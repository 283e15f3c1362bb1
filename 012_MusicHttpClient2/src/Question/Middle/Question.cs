/*
 * Holds one middle-school question as Newtonsoft deserializes it. QuestionClient.GetQuestion
 * returns one, and GetAllQuestions returns a list of them. It reads many of the same keys as the
 * college Question, but with different types: ExamField, Score and SecretLevel are int? here,
 * where the college model uses a string, a float? and a string. Nullable members read as null when
 * their key is absent, and plain value types read as 0 or false. There is no constructor or logic,
 * so every value comes from deserialization or from direct assignment.
 */
using System.Collections.Generic;
using Music.Exceptions;
using Music.Http2;
using Newtonsoft.Json;
using SightSingingInterface;

namespace Music.HttpClient2.Question.Middle
{
    public class Question
    {
        [JsonProperty(PropertyName = "id")] public string Id { get; set; }
        [JsonProperty(PropertyName = "title")] public string Title { get; set; }
        /// <summary>
        /// A plain string, not the Grade type of this namespace; nothing here links it to a Grade
        /// object.
        /// </summary>
        [JsonProperty(PropertyName = "grade")] public string Grade { get; set; }
        [JsonProperty(PropertyName = "questionType")] public string QuestionType { get; set; }
        [JsonProperty(PropertyName = "analysis")] public string Analysis { get; set; }
        [JsonProperty(PropertyName = "androidUrl")] public string AndroidUrl { get; set; }
        [JsonProperty(PropertyName = "answerFileId")] public string AnswerFileId { get; set; }
        [JsonProperty(PropertyName = "answerFileUrl")] public string AnswerFileUrl { get; set; }
        [JsonProperty(PropertyName = "chordDecomposition")] public string ChordDecomposition { get; set; }
        /// <summary>
        /// Plain long, so a missing commitTime reads as 0.
        /// </summary>
        [JsonProperty(PropertyName = "commitTime")] public long CommitTime { get; set; }
        [JsonProperty(PropertyName = "compositeAbilitys")] public string CompositeAbilitys { get; set; }
        [JsonProperty(PropertyName = "delay")] public int? Delay { get; set; }
        [JsonProperty(PropertyName = "denominator")] public int? Denominator { get; set; }
        /// <summary>
        /// Plain float, unlike the nullable numeric members around it, so an absent difficulty
        /// reads as 0.
        /// </summary>
        [JsonProperty(PropertyName = "difficulty")] public float Difficulty { get; set; }
        [JsonProperty(PropertyName = "dimension")] public string Dimension { get; set; }
        [JsonProperty(PropertyName = "discrimination")] public float? Discrimination { get; set; }
        /// <summary>
        /// Key "estimateTime" has a capital T, while the college model maps "estimatetime".
        /// </summary>
        [JsonProperty(PropertyName = "estimateTime")] public int? EstimateTime { get; set; }
        /// <summary>
        /// An integer here, a string on the college Question.
        /// </summary>
        [JsonProperty(PropertyName = "examField")] public int? ExamField { get; set; }
        [JsonProperty(PropertyName = "examType")] public string ExamType { get; set; }
        [JsonProperty(PropertyName = "explaine")] public string Explaine { get; set; }
        [JsonProperty(PropertyName = "fileExt")] public string FileExt { get; set; }
        [JsonProperty(PropertyName = "fileUrl")] public string FileUrl { get; set; }
        [JsonProperty(PropertyName = "hasStaff")] public bool? HasStaff { get; set; }
        [JsonProperty(PropertyName = "interval")] public int? Interval { get; set; }
        /// <summary>
        /// Uses the KnowledgeDetail of this namespace; it is null when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "knowledgeDetails")] public List<KnowledgeDetail> KnowledgeDetails { get; set; }
        [JsonProperty(PropertyName = "knowledges")] public string Knowledges { get; set; }
        [JsonProperty(PropertyName = "limitTime")] public int? LimitTime { get; set; }
        [JsonProperty(PropertyName = "mainChord")] public string MainChord { get; set; }
        [JsonProperty(PropertyName = "measurenum")] public int? Measurenum { get; set; }
        [JsonProperty(PropertyName = "numerator")] public int? Numerator { get; set; }
        /// <summary>
        /// Read from the "options" key; the college model uses "choices".
        /// </summary>
        [JsonProperty(PropertyName = "options")] public List<Option> Options { get; set; }
        [JsonProperty(PropertyName = "payLevel")] public string PayLevel { get; set; }
        [JsonProperty(PropertyName = "playnum")] public int? Playnum { get; set; }
        [JsonProperty(PropertyName = "prepareBeat")] public string PrepareBeat { get; set; }
        [JsonProperty(PropertyName = "prepareTime")] public int? PrepareTime { get; set; }
        [JsonProperty(PropertyName = "presentType")]public string PresentType { get; set; }
        [JsonProperty(PropertyName = "reliability")]public float? Reliability { get; set; }
        /// <summary>
        /// A whole-number score, while the college model keeps float?.
        /// </summary>
        [JsonProperty(PropertyName = "score")]public int? Score { get; set; }
        /// <summary>
        /// An integer here, a string on the college Question.
        /// </summary>
        [JsonProperty(PropertyName = "secretLevel")]public int? SecretLevel { get; set; }
        [JsonProperty(PropertyName = "sightSingPrepareBeat")]public int? SightSingPrepareBeat { get; set; }
        [JsonProperty(PropertyName = "songId")]public string SongId { get; set; }
        [JsonProperty(PropertyName = "standardAnswer")]public string StandardAnswer { get; set; }
        [JsonProperty(PropertyName = "standardNote")]public string StandardNote { get; set; }
        [JsonProperty(PropertyName = "subType")]public string SubType { get; set; }
        [JsonProperty(PropertyName = "subjectType")]public string SubjectType { get; set; }
        [JsonProperty(PropertyName = "templateFileId")]public string TemplateFileId { get; set; }
        [JsonProperty(PropertyName = "templateFileUrl")]public string TemplateFileUrl { get; set; }
        [JsonProperty(PropertyName = "tempo")]public int? Tempo { get; set; }
        [JsonProperty(PropertyName = "threeType")]public string ThreeType { get; set; }
        [JsonProperty(PropertyName = "tune")]public string Tune { get; set; }
        [JsonProperty(PropertyName = "unit")]public string Unit { get; set; }
        [JsonProperty(PropertyName = "validity")]public float? Validity { get; set; }
        [JsonProperty(PropertyName = "version")]public string Version { get; set; }
        [JsonProperty(PropertyName = "volume")]public string Volume { get; set; }
        /// <summary>
        /// Plain bool, so a missing key reads as false.
        /// </summary>
        [JsonProperty(PropertyName = "whetherChecked")]public bool WhetherChecked { get; set; }
        [JsonProperty(PropertyName = "whetherInterval")]public bool? WhetherInterval { get; set; }
        /// <summary>
        /// Plain bool like WhetherChecked, so an absent value reads as false, not null.
        /// </summary>
        [JsonProperty(PropertyName = "whetherNumbered")]public bool WhetherNumbered { get; set; }
        [JsonProperty(PropertyName = "whetherOpen")]public bool? WhetherOpen { get; set; }
        [JsonProperty(PropertyName = "whetherPlayDebugPitch")]public bool? WhetherPlayDebugPitch { get; set; }
        /// <summary>
        /// A string, unlike the bool? flags around it, so its value is kept as text.
        /// </summary>
        [JsonProperty(PropertyName = "whetherPlayStartNote")]public string WhetherPlayStartNote { get; set; }
        [JsonProperty(PropertyName = "whetherShowTimeSignature")]public bool? WhetherShowTimeSignature { get; set; }
        /// <summary>
        /// Plain int, so an absent count reads as 0.
        /// </summary>
        [JsonProperty(PropertyName = "workCount")]public int WorkCount { get; set; }
        [JsonProperty(PropertyName = "year")]public int? Year  { get; set; }
    }
}
