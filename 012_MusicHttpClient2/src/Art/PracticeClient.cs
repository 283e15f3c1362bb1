/*
 * Wraps the practice endpoints used during a synchronous lesson, split into a music-theory group
 * and a listening group. The Id returned by GetCurrentMusicTheoryPracticeId is the practiceId that
 * the other theory calls take, sent to the server under the key problemId. The theory calls can
 * then fetch the practice's questions, the students who completed it, one student's answers, or
 * per-question statistics, while the listening calls return all student results for a practice and
 * update its file URL. Query-string requests go through HttpPost, while the JSON requests build
 * their body by string concatenation and pass a timeOut of 300000 to HttpPostJson. Only the
 * statistics call does local work after deserialization.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Music.Http2;

namespace Music.HttpClient2.Art
{
    /// <summary>
    /// 同步课堂练习客户端
    /// 注意: 
    ///     获取听力问题数据：GetListeningPracticeResults
    ///     获取乐理问题数据：GetMusicTheoryPracticeQuestions
    /// </summary>
    public class PracticeClient
    {
        /// <summary>
        /// 服务链接对象
        /// </summary>
        private readonly ServiceUrls _serviceUrls;

        /// <summary>
        /// 令牌盒子
        /// </summary>
        private readonly TokenBox _tokenBox;

        /// <summary>
        /// Stores the shared service address holder and token box; nothing is validated, so a null
        /// argument only surfaces when a request method runs.
        /// </summary>
        public PracticeClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            _serviceUrls = serviceUrls;
            _tokenBox = tokenBox;
        }

        #region 乐理练习

        /// <summary>
        /// 异步获取当前乐理练习Id
        /// </summary>
        /// <param name="classId">课堂Id</param>
        /// <returns>获取乐理练习Id</returns>
        public Task<string> GetCurrentMusicTheoryPracticeIdAsync(string classId)
        {
            return Task.Run(() => GetCurrentMusicTheoryPracticeId(classId));
        }

        /// <summary>
        /// 获取当前乐理练习Id
        /// </summary>
        /// <param name="classId">课堂Id</param>
        /// <returns>获取乐理练习Id</returns>
        public string GetCurrentMusicTheoryPracticeId(string classId)
        {
            // Returns the practice Id as a plain string; this is the value to pass as practiceId
            // to GetMusicTheoryPracticeQuestions and the other theory calls.
            return HttpHelper.HttpPost<string>(
                _serviceUrls.ServiceAddress + $"/assist/art/problem/check/selectNewProblem?classId={classId}",
                _tokenBox.Token);
        }

        /// <summary>
        /// 异步获取当前乐理练习的问题列表
        /// </summary>
        /// <param name="classId">课堂Id</param>
        /// <param name="practiceId">练习Id</param>
        /// <returns>获取乐理问题列表</returns>
        public Task<List<MusicTheoryPracticeQuestion>> GetMusicTheoryPracticeQuestionsAsync(string classId, string practiceId)
        {
            return Task.Run(() => GetMusicTheoryPracticeQuestions(classId, practiceId));
        }

        /// <summary>
        /// 获取当前乐理练习的问题列表
        /// </summary>
        /// <param name="classId">课堂Id</param>
        /// <param name="practiceId">练习Id</param>
        /// <returns>获取乐理问题列表</returns>
        public List<MusicTheoryPracticeQuestion> GetMusicTheoryPracticeQuestions(string classId, string practiceId)
        {
            // practiceId is sent under the key problemId; each returned question's Id comes from
            // its taskId, which is what GetMusicTheoryPracticeQuestionStatistics takes as
            // questionId.
            return HttpHelper.HttpPost<List<MusicTheoryPracticeQuestion>>(
                _serviceUrls.ServiceAddress + $"/assist/art/problem/check/queryTaskByProblemId?classId={classId}&problemId={practiceId}",
                _tokenBox.Token);
        }

        /// <summary>
        /// 异步获取当前乐理练习的学生数据
        /// </summary>
        /// <param name="classId">课堂Id</param>
        /// <param name="practiceId">练习Id</param>
        /// <returns>乐理练习的学生数据</returns>
        public Task<List<CompleteStudent>> GetGetMusicTheoryCompleteStudentsAsync(string classId, string practiceId)
        {
            return Task.Run(() => GetGetMusicTheoryCompleteStudents(classId, practiceId));
        }

        /// <summary>
        /// 获取当前乐理练习的学生数据
        /// </summary>
        /// <param name="classId">课堂Id</param>
        /// <param name="practiceId">练习Id</param>
        /// <returns>乐理练习的学生数据</returns>
        public List<CompleteStudent> GetGetMusicTheoryCompleteStudents(string classId, string practiceId)
        {
            // The JSON body is assembled by hand: classId and practiceId are placed between quotes
            // as given, and studentId is sent empty, so the request is not limited to one student.
            return HttpHelper.HttpPostJson<List<CompleteStudent>>(
                _serviceUrls.ServiceAddress + $"/assist/art/problem/check/queryCompleteStudent",
                "{\"classId\":\"" + classId + "\"," +
                "\"practiceId\":\"" + practiceId + "\"," +
                                      "\"studentId\":\"\"," +
                                      "\"studentId\":\"\"}",
                _tokenBox.Token,
                timeOut: 300000);
        }
        
        /// <summary>
        /// 异步获取某个问题的所有学生回答数据
        /// </summary>
        /// <param name="practiceId">练习Id</param>
        /// <param name="studentId">学生Id</param>
        /// <returns>学生回答数据</returns>
        public Task<List<MusicTheoryPracticeStudentAnswer>> GetMusicTheoryPracticeStudentAnswersAsync(string practiceId, string studentId)
        {
            return Task.Run(() => GetMusicTheoryPracticeStudentAnswers(practiceId, studentId));
        }

        /// <summary>
        /// 获取某个问题的所有学生回答数据
        /// </summary>
        /// <param name="practiceId">练习Id</param>
        /// <param name="studentId">学生Id</param>
        /// <returns>学生回答数据</returns>
        public List<MusicTheoryPracticeStudentAnswer> GetMusicTheoryPracticeStudentAnswers(string practiceId, string studentId)
        {
            // Unlike the query-string calls, the practice Id goes into the body as problemId and
            // no class Id is sent; the studentId chooses whose answers come back.
            return HttpHelper.HttpPostJson<List<MusicTheoryPracticeStudentAnswer>>(
                _serviceUrls.ServiceAddress + $"/assist/art/problem/check/queryTaskByStudent",
                "{\"problemId\":\"" + practiceId + "\"," +
                                      "\"studentId\":\"" + studentId + "\"}",
                _tokenBox.Token,
                timeOut: 300000);
        }

        /// <summary>
        /// 获取某个问题的统计数据
        /// </summary>
        /// <param name="classId">课堂Id</param>
        /// <param name="practiceId">练习Id</param>
        /// <param name="questionId">问题Id</param>
        /// <returns>问题统计</returns>
        public MusicTheoryPracticeQuestionStatistics GetMusicTheoryPracticeQuestionStatistics(string classId, string practiceId, string questionId)
        {
            // The server fills RightOptionName, while each option entry's IsRightOption has no
            // JsonProperty key and is set below by comparing option names with RightOptionName.
            var stat = HttpHelper.HttpPostJson<MusicTheoryPracticeQuestionStatistics>(
                _serviceUrls.ServiceAddress + $"/assist/art/problem/check/statisticsOfAnswersByTaskId",
                "{\"classId\":\"" + classId+"\"," +
                                      "\"problemId\":\"" + practiceId + "\"," +
                                      "\"taskId\":\"" + questionId + "\"}",
                _tokenBox.Token,
                timeOut: 300000);

            // 标示统计里面的正确答案
            var correctStats =
                from v in stat.StudentsByOptions
                where v.OptionName == stat.RightOptionName
                select v;

            // Building the query already throws ArgumentNullException when StudentsByOptions is
            // null, and a null stat throws NullReferenceException even earlier. The filtering
            // itself is deferred and runs in this loop, using ordinal, case-sensitive string
            // equality: with RightOptionName "B" and options "A", "B" and "C", only the "B" entry
            // is flagged, and an option named "b" would not be.
            foreach (var correctStat in correctStats)
                correctStat.IsRightOption = true;

            // The same object is returned with its option entries changed in place; this method
            // only ever sets the flag to true and never clears it.
            return stat;
        }
        #endregion

        #region 听力练习

        /// <summary>
        /// 异步获取当前听力练习结果集
        /// </summary>
        /// <param name="classId">课堂Id</param>
        /// <param name="practiceId">练习Id</param>
        /// <returns>听力练习结果集</returns>
        public Task<ListeningPracticeResults> GetListeningPracticeResultsAsync(string classId, string practiceId)
        {
            return Task.Run(() => GetListeningPracticeResults(classId, practiceId));
        }

        /// <summary>
        /// 获取当前听力练习结果集
        /// </summary>
        /// <param name="classId">课堂Id</param>
        /// <param name="practiceId">练习Id</param>
        /// <returns>听力练习结果集</returns>
        public ListeningPracticeResults GetListeningPracticeResults(string classId, string practiceId)
        {
            // The server replies with one flat row per student;
            // FromListeningPracticeResultsDtoList folds those rows into a single results object
            // and throws ApplicationException when the list is empty.
            return ListeningPracticeResults.FromListeningPracticeResultsDtoList(
                HttpHelper.HttpPostJson<List<ListeningPracticeResultsDto>>(
                    _serviceUrls.ServiceAddress + $"/assist/art/listeningProblemAnswer/queryTeacherListeningProblem",
                    "{\"classId\":\"" + classId + "\"," +
                                          "\"problemId\":\"" + practiceId + "\"}",
                    _tokenBox.Token,
                    300000));
        }


        public Task<bool> TrySetListeningPracticeFileUrlAsync(string practiceId, string fileUrl)
        {
            // Runs the blocking update on the thread pool; an exception is rethrown when the task
            // is awaited.
            return Task.Run(() => TrySetListeningPracticeFileUrl(practiceId, fileUrl));
        }

        /// <summary>
        /// Posts problemId and fileUrl as a JSON body to the listening update endpoint; the URL is
        /// placed in the body as given, and the returned bool is the deserialized reply.
        /// </summary>
        public bool TrySetListeningPracticeFileUrl(string practiceId, string fileUrl)
        {
            return HttpHelper.HttpPostJson<bool>(
                _serviceUrls.ServiceAddress + $"/assist/art/listeningProblem/update",
                "{\"problemId\":\"" + practiceId + "\"," +
                                      "\"fileUrl\":\"" + fileUrl + "\"}",
                _tokenBox.Token,
                300000);
        }
        #endregion
    }
}
