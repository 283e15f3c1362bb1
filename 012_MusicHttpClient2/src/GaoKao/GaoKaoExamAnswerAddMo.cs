/*
 * Body of the submitAnswer call made by GaoKaoClient.SubmitAnswer: it names the exam and the exam
 * student, carries three URLs for the answer's audio, XML and result files, and holds a total
 * score plus six further scores, all as doubles.
 */
using Newtonsoft.Json;

namespace Music.HttpClient2.GaoKao
{
    public class GaoKaoExamAnswerAddMo
    {
        [JsonProperty(PropertyName = "examId")]
        public string ExamId { get; set; }

        /// <summary>
        /// Uses the same key as the examStudentId returned by GetStudentsList, not a value taken
        /// from ExamStudent.
        /// </summary>
        [JsonProperty(PropertyName = "examStudentId")]
        public string ExamStudentId { get; set; }

        [JsonProperty(PropertyName = "audioUrl")]
        public string AudioUrl { get; set; }

        [JsonProperty(PropertyName = "xmlUrl")]
        public string XmlUrl { get; set; }

        [JsonProperty(PropertyName = "resultUrl")]
        public string ResultUrl { get; set; }

        [JsonProperty(PropertyName = "totalScore")]
        public double TotalScore { get; set; }

        [JsonProperty(PropertyName = "pitchScore")]
        public double PitchScore { get; set; }

        [JsonProperty(PropertyName = "intervalScore")]
        public double IntervalScore { get; set; }

        [JsonProperty(PropertyName = "durationScore")]
        public double DurationScore { get; set; }

        [JsonProperty(PropertyName = "noteNumScore")]
        public double NoteNumScore { get; set; }

        [JsonProperty(PropertyName = "breathSmoothScore")]
        public double BreathSmoothScore { get; set; }

        [JsonProperty(PropertyName = "tempoSmoothScore")]
        public double TempoSmoothScore { get; set; }
    }
}
