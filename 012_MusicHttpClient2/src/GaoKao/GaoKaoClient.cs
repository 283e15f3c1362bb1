/*
 * Client for exam administration endpoints under /senior/gaokao: remaining answer count, creating,
 * listing, updating, changing status of and deleting exams, an exam's student roster, answer
 * submission, answer export and a payment page. Each synchronous method makes one HTTP call
 * carrying the token held by TokenBox, and each Async method runs it through Task.Run. Request
 * bodies are built either by string interpolation, with examName passed through
 * JsonConvert.ToString, or by serializing a model with ToJson. The POST calls pass a 300000 ms
 * (five minute) timeout; the other calls pass none.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BaseExtensions;
using Music.Common2;
using Music.Http2;
using Newtonsoft.Json;

namespace Music.HttpClient2.GaoKao
{
    public class GaoKaoClient
    {
        private readonly ServiceUrls _serviceUrls;
        private readonly TokenBox _tokenBox;

        /// <summary>
        /// Built with the one-argument constructor, so it uses TokenBox.Default.
        /// </summary>
        public static GaoKaoClient Default { get; } = new GaoKaoClient(ServiceUrls.Default);

        public GaoKaoClient(ServiceUrls serviceUrls) : this(serviceUrls, TokenBox.Default) { }

        public GaoKaoClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            _serviceUrls = serviceUrls;
            _tokenBox = tokenBox;
        }

        /// <summary>
        /// Async form of GetRemainingTimes; the server's integer reply is returned unchanged.
        /// </summary>
        public Task<int> GetExamAnswerCountAsync()
        {
            return Task.Run(GetRemainingTimes);
        }

        public int GetRemainingTimes()
        {
            return HttpHelper.HttpPostJson<int>($"{_serviceUrls.ServiceAddress}/senior/gaokao/exam/answer/count/queryExamAnserCount", "{}", _tokenBox.Token, timeOut: 300000);
        }

        public Task<string> AddExamAsync(string examName, string questionIds)
        {
            return Task.Run(() => { return AddExam(examName, questionIds); });
        }

        /// <summary>
        /// Returns only the examId read from the response. JsonConvert.ToString quotes and escapes
        /// examName, and null becomes an empty string; questionIds is placed between quotes as
        /// given. For examName "Mock" and questionIds "1,2" the body is
        /// {"examName":"Mock","questionIds":"1,2"}.
        /// </summary>
        public string AddExam(string examName, string questionIds)
        {
            var idObj = HttpHelper.HttpPostJson<AddedExamId>(
                $"{_serviceUrls.ServiceAddress}/senior/gaokao/exam/addExam",
                $"{{\"examName\":{JsonConvert.ToString(examName ?? string.Empty)},\"questionIds\":\"{questionIds}\"}}",
                _tokenBox.Token,
                timeOut: 300000);

            return idObj.ExamId;
        }

        /// <summary>
        /// Shape of the addExam response; only its examId key is read.
        /// </summary>
        class AddedExamId
        {
            [JsonProperty(PropertyName = "examId")]
            public string ExamId { get; set; }
        }

        public Task<bool> DeleteExamAsync(string examId)
        {
            return Task.Run(() => { return DeleteExam(examId); });
        }

        public bool DeleteExam(string examId)
        {
            return HttpHelper.HttpDelete<bool>($"{_serviceUrls.ServiceAddress}/senior/gaokao/exam/deleteExam?examId={examId}", _tokenBox.Token);
        }

        public Task<List<GaoKaoExamPageVo>> GetExamsListAsync()
        {
            return Task.Run(GetExamsList);
        }

        public List<GaoKaoExamPageVo> GetExamsList()
        {
            return HttpHelper.HttpPostJson<List<GaoKaoExamPageVo>>($"{_serviceUrls.ServiceAddress}/senior/gaokao/exam/queryPage", "{}", _tokenBox.Token, timeOut: 300000);
        }


        public Task<bool> UpdateExamAsync(string examId, string examName, string questionIds)
        {
            return Task.Run(() => { return UpdateExam(examId, examName, questionIds); });
        }

        /// <summary>
        /// Body follows AddExam's format with examId in front, e.g.
        /// {"examId":"9","examName":"Mock","questionIds":"1,2"}; returns the server's boolean.
        /// </summary>
        public bool UpdateExam(string examId, string examName, string questionIds)
        {
            return HttpHelper.HttpPostJson<bool>(
                $"{_serviceUrls.ServiceAddress}/senior/gaokao/exam/updateExam",
                $"{{\"examId\":\"{examId}\",\"examName\":{JsonConvert.ToString(examName ?? string.Empty)},\"questionIds\":\"{questionIds}\"}}",
                _tokenBox.Token,
                timeOut: 300000);
        }

        public Task<bool> UpdateExamStatusAsync(string examId, int status)
        {
            return Task.Run(() => { return UpdateExamStatus(examId, status); });
        }

        /// <summary>
        /// examId and status both go in the query string of a PUT; status is sent as its integer
        /// value.
        /// </summary>
        public bool UpdateExamStatus(string examId, int status)
        {
            return HttpHelper.HttpPut<bool>($"{_serviceUrls.ServiceAddress}/senior/gaokao/exam/updateExamStatus?examId={examId}&status={status}", _tokenBox.Token);
        }

        public Task<bool> ResetStudentAsync(string examId, ExamStudent examStudent)
        {
            return Task.Run(() => { return ResetStudent(examId, examStudent); });
        }

        /// <summary>
        /// Wraps the one student in a one-element list and goes through ResetStudents.
        /// </summary>
        public bool ResetStudent(string examId, ExamStudent examStudent)
        {
            return ResetStudents(examId, new List<ExamStudent> { examStudent });
        }


        public Task<bool> ResetStudentsAsync(string examId, List<ExamStudent> examStudentList)
        {
            return Task.Run(() => { return ResetStudents(examId, examStudentList); });
        }

        /// <summary>
        /// Request body for ResetStudents: the exam ID plus the students to add.
        /// </summary>
        private class GaoKaoExamStudentAddMo
        {
            [JsonProperty(PropertyName = "examId")]
            public string ExamId { get; set; }

            [JsonProperty(PropertyName = "students")]
            public List<ExamStudent> Students { get; set; }
        }


        public bool ResetStudents(string examId, List<ExamStudent> examStudentList)
        {
            // examId is sent twice, in the query string here and again in the body as ExamId.
            var url = $"{_serviceUrls.ServiceAddress}/senior/gaokao/exam/student/addStudents?examId=" + examId;

            var paramer = new GaoKaoExamStudentAddMo
            {
                ExamId = examId,
                Students = examStudentList
            };

            return HttpHelper.HttpPostJson<bool>(url, paramer.ToJson(), _tokenBox.Token, timeOut: 300000);
        }

        public Task<List<GaoKaoExamStudentPageVo>> GetStudentsListAsync(string examId)
        {
            return Task.Run(() => { return GetStudentsList(examId); });
        }


        /// <summary>
        /// Posts {"examId":"..."} to the student queryPage endpoint and returns the list as the
        /// server sends it; each entry extends ExamStudent with its exam status and examStudentId.
        /// </summary>
        public List<GaoKaoExamStudentPageVo> GetStudentsList(string examId)
        {
            return HttpHelper.HttpPostJson<List<GaoKaoExamStudentPageVo>>(
                $"{_serviceUrls.ServiceAddress}/senior/gaokao/exam/student/queryPage",
                $"{{\"examId\":\"{examId}\"}}",
                _tokenBox.Token,
                timeOut: 300000);
        }

        public Task<bool> DeleteExamAllStudentsAsync(string examId)
        {
            return Task.Run(() => { return DeleteExamAllStudents(examId); });
        }

        /// <summary>
        /// Removes every student of the exam with a single DELETE keyed only by examId.
        /// </summary>
        public bool DeleteExamAllStudents(string examId)
        {
            return HttpHelper.HttpDelete<bool>(
                $"{_serviceUrls.ServiceAddress}/senior/gaokao/exam/student/removeStudents?examId={examId}", _tokenBox.Token);
        }

        public Task<bool> SubmitAnswerAsync(GaoKaoExamAnswerAddMo gaoKaoExamAnswerAddMo)
        {
            return Task.Run(() => { return SubmitAnswer(gaoKaoExamAnswerAddMo); });
        }

        /// <summary>
        /// The answer model is serialized whole with ToJson, so all its URLs and scores travel in
        /// one POST.
        /// </summary>
        public bool SubmitAnswer(GaoKaoExamAnswerAddMo gaoKaoExamAnswerAddMo)
        {
            return HttpHelper.HttpPostJson<bool>(
                $"{_serviceUrls.ServiceAddress}/senior/gaokao/exam/answer/submitAnswer",
                gaoKaoExamAnswerAddMo.ToJson(),
                _tokenBox.Token,
                timeOut: 300000);
        }


        public Task<byte[]> ExportExamAnswerAsync(string examId)
        {
            return Task.Run(() => { return ExportExamAnswer(examId); });
        }

        /// <summary>
        /// Returns the raw bytes of the export download; nothing here parses their format.
        /// </summary>
        public byte[] ExportExamAnswer(string examId)
        {
            return HttpFileDownloader.HttpDownloadToByteArray($"{_serviceUrls.ServiceAddress}/senior/gaokao/exam/answer/exportExamAnswer?examId={examId}", _tokenBox.Token);
        }


        /// <summary>
        /// Has no Async twin; returns the GET response body as a string, with count passed in the
        /// query.
        /// </summary>
        public string GetPaymentHtmlContent(int count)
        {
            return HttpHelper.HttpGet($"{_serviceUrls.ServiceAddress}/senior/gaokao/pay/ali/page?count={count}", _tokenBox.Token);
        }
    }
}
