/*
 * Calls the middle-school question service: it lists grades, fetches one question or all questions
 * of a sub type, and scores a recorded answer. Each call joins ServiceUrls.ServiceAddress with one
 * of the URL properties and sends TokenBox.Token. Those properties must be set before use, or the
 * call throws ApplicationException. The Async methods only wrap the blocking ones in Task.Run, so
 * errors surface when the task is awaited. Scoring takes two steps: a POST returns a result file
 * URL, and that file is then downloaded and parsed.
 */
using Music.Exceptions;
using Music.Http2;
using Newtonsoft.Json;
using SightSingingInterface;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

namespace Music.HttpClient2.Question.Middle
{
    public class QuestionClient
    {
        private readonly ServiceUrls _serviceUrls;
        private readonly TokenBox _tokenBox;

        public string GetQuestionUrl { get; set; }
        public string GetAllQuestionUrl { get; set; }
        public string GetGradesUrl { get; set; }
        public string ScoreUrl { get; set; }
        /// <summary>
        /// Shared instance over ServiceUrls.Default and TokenBox.Default; its URL properties start
        /// null and must be assigned before any call.
        /// </summary>
        public static QuestionClient Default { get; } = new QuestionClient(ServiceUrls.Default, TokenBox.Default);

        public QuestionClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            _serviceUrls = serviceUrls;
            _tokenBox = tokenBox;
        }

        public Task<List<Grade>> GetGradesAsync()
        {
            return Task.Run(GetGrades);
        }

        public List<Grade> GetGrades()
        {
            if (string.IsNullOrWhiteSpace(GetGradesUrl))
            {
                throw new ApplicationException("GetGradesUrl 未配置.");
            }
            return HttpHelper.HttpGet<List<Grade>>(_serviceUrls.ServiceAddress + GetGradesUrl, _tokenBox.Token);
        }

        public Task<Question> GetQuestionAsync(string id)
        {
            return Task.Run(() => GetQuestion(id));
        }

        public Question GetQuestion(string id)
        {
            if (string.IsNullOrWhiteSpace(GetQuestionUrl))
            {
                throw new ApplicationException("GetQuestionUrl 未配置.");
            }
            // The id is appended without escaping. For example, GetQuestionUrl "/q" and id "42"
            // give ServiceAddress + "/q/42".
            return HttpHelper.HttpGet<Question>(_serviceUrls.ServiceAddress + GetQuestionUrl + "/" + id,
                _tokenBox.Token);
        }

        public Task<List<Question>> GetAllQuestionsAsync(string type = "SING")
        {
            return Task.Run(() => GetAllQuestions(type));
        }

        public List<Question> GetAllQuestions(string subType = "SING")
        {
            if (string.IsNullOrWhiteSpace(GetAllQuestionUrl))
            {
                throw new ApplicationException("GetAllQuestionUrl 未配置.");
            }

            // The body is built by hand, with subType inserted as it is: "SING" gives
            // {"subTypes":["SING"],"pageSize":"99999"}. Only the items list is returned; the total
            // is dropped.
            return HttpHelper
                .HttpPostJson<QuestionAndCount>(_serviceUrls.ServiceAddress + GetAllQuestionUrl,
                    "{\"subTypes\":[\"" + subType + "\"],\"pageSize\":\"99999\"}", _tokenBox.Token, 300000)
                .Questions;
        }

        public Task<ScoreResultOldVersion> GetMiddleQuestionScoreAsync(string questionId, string answerFileUrl, int tempo)
        {
            return Task.Run(() => GetMiddleQuestionScore(questionId, answerFileUrl, tempo));
        }

        public ScoreResultOldVersion GetMiddleQuestionScore(string questionId, string answerFileUrl, int tempo)
        {
            if (string.IsNullOrWhiteSpace(ScoreUrl))
            {
                throw new ApplicationException("ScoreUrl 未配置.");
            }

            // Only answerFileUrl is URL-encoded, so its own '&' or '?' stays inside the url
            // parameter. The other query values are sent as they are.
            var result = HttpHelper.HttpPost<ScoreResult>(
                $"{_serviceUrls.ServiceAddress}{ScoreUrl}?qId={questionId}&url={Uri.EscapeDataString(answerFileUrl)}&tempo={tempo}", _tokenBox.Token);

            // The TotalScore from the POST is not returned. The caller gets only the detail file,
            // decoded as UTF-8 and parsed as ScoreResultOldVersion.
            if (!string.IsNullOrWhiteSpace(result.DetailFileUrl))
            {
                var downloadBuffer = HttpFileDownloader.HttpDownloadToByteArray(result.DetailFileUrl);
                var json = Encoding.UTF8.GetString(downloadBuffer);
                return JsonConvert.DeserializeObject<ScoreResultOldVersion>(json);
            }
            // Reached when the service returns no resultUrl; the exception carries a short user
            // message and a longer detail text.
            throw new FriendlyMessageException("测评失败,请稍后再试.", "调用测评接口后,没有如期返回测评详情的json文件地址(resultUrl).");
        }

        /// <summary>
        /// Page wrapper read by GetAllQuestions: the total count and the items.
        /// </summary>
        public class QuestionAndCount
        {
            [JsonProperty(PropertyName = "total")] public int Count { get; set; }
            [JsonProperty(PropertyName = "items")] public List<Question> Questions { get; set; }
        }
    }

    class ScoreResult
    {
        [JsonProperty(PropertyName = "score")] public int TotalScore { get; set; }

        [JsonProperty(PropertyName = "resultUrl")]
        public string DetailFileUrl { get; set; }

        /// <summary>
        /// Ignored by JSON and never set in this code.
        /// </summary>
        [JsonIgnore]
        public ScoreResultOldVersion ScoreResultOldVersion { get; set; }
    }
}
