/*
 * Wraps a remote exam service's exam-room, class and answer endpoints as blocking calls. Each call
 * joins _serviceUrls.ServiceAddress with a relative path held in a settable property, sends
 * _tokenBox.Token, and returns the reply that HttpHelper or HttpFileDownloader deserializes. Every
 * Async method only runs its synchronous twin on the thread pool through Task.Run. A method throws
 * ApplicationException before any request when its path property is blank, so the paths must be
 * set first. The nested types map request and response bodies to JSON through their JsonProperty
 * names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BaseExtensions;
using Music.Http2;
using Newtonsoft.Json;

namespace Music.HttpClient2.Ait
{
    /// <summary>
    /// 考场管理器
    /// </summary>
    public class ExaminationClient
    {
        /// <summary>
        /// A single shared instance built from ServiceUrls.Default and TokenBox.Default. Its path
        /// properties start unset, so each one must be assigned before the matching method can run.
        /// Since they are settable instance state, assigning them on Default changes them for every
        /// caller that uses Default.
        /// </summary>
        public static ExaminationClient Default { get; } = new ExaminationClient(ServiceUrls.Default, TokenBox.Default);

        /// <summary>
        /// Keeps references only. The token is read from the box on each request, so a token stored
        /// in the box later is used by the calls made after that.
        /// </summary>
        public ExaminationClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            _serviceUrls = serviceUrls;
            _tokenBox = tokenBox;
        }

        #region 考场管理

        /// <summary>
        /// Each path is joined straight onto ServiceAddress with no separator. Any slash between
        /// them must therefore be part of one of the two strings.
        /// </summary>
        public string ExamCreateUrl { get; set; }

        public string ExamDeleteUrl { get; set; }

        public string ExamQueryListUrl { get; set; }

        public string ExamSelectByIdUrl { get; set; }

        public string ExamStartExamUrl { get; set; }
        public string ExamTimingUpdateExamUrl { get; set; }

        public string ExamUpdateUrl { get; set; }

        /// <summary>
        ///     新建考场
        /// </summary>
        public Task<string> CreateExamAsync(
            string area,
            string name,
            DateTime beginTime,
            DateTime endTime,
            string teacherId)
        {
            // The blocking HTTP call runs on a thread-pool thread. A missing-path exception or a
            // request failure surfaces when the returned task is awaited, not when this method
            // returns.
            return Task.Run(() => CreateExam(area, name, beginTime, endTime, teacherId));
        }

        /// <summary>
        ///     新建考场
        /// </summary>
        public string CreateExam(
            string area,
            string name,
            DateTime beginTime,
            DateTime endTime,
            string teacherId)
        {
            // The parameter object always serializes with type "SING", whatever the caller passes.
            var examCreateParameter = new ExamCreateParameter(area, name, beginTime, endTime, teacherId);
            return CreateExam(examCreateParameter);
        }

        /// <summary>
        ///     新建考场
        /// </summary>
        public Task<string> CreateExamAsync(ExamCreateParameter examCreateParameter) =>
            Task.Run(() => CreateExam(examCreateParameter));

        /// <summary>
        ///     新建考场
        /// </summary>
        public string CreateExam(ExamCreateParameter examCreateParameter)
        {
            // The path check comes before serialization, so an unset path fails fast without
            // building a body.
            if (string.IsNullOrWhiteSpace(ExamCreateUrl)) throw new ApplicationException("ExamCreateUrl 未配置.");
            // The reply body is deserialized as a string and returned unchanged to the caller.
            return HttpHelper.HttpPostJson<string>($"{_serviceUrls.ServiceAddress}{ExamCreateUrl}",
                examCreateParameter.ToJson(), _tokenBox.Token, 300000);
        }

        /// <summary>
        ///     获取考场信息
        /// </summary>
        public Task<Exam> GetExamAsync(string examId)
        {
            return Task.Run(() => GetExam(examId));
        }

        /// <summary>
        ///     获取考场信息
        /// </summary>
        public Exam GetExam(string examId)
        {
            // Same fail-fast check as the other methods. Lookup by id is a GET with examId in the
            // query string and no body.
            if (string.IsNullOrWhiteSpace(ExamSelectByIdUrl)) throw new ApplicationException("ExamSelectByIdUrl 未配置.");
            return HttpHelper.HttpGet<Exam>($"{_serviceUrls.ServiceAddress}{ExamSelectByIdUrl}?examId={examId}",
                _tokenBox.Token);
        }

        /// <summary>
        ///     获取考场列表
        /// </summary>
        public Task<List<Exam>> GetExamListAsync(ExamStates? examStates = null) =>
            Task.Run(() => GetExamList(examStates));

        /// <summary>
        ///     获取考场列表
        /// </summary>
        public List<Exam> GetExamList(ExamStates? examStates)
        {
            if (string.IsNullOrWhiteSpace(ExamQueryListUrl)) throw new ApplicationException("ExamQueryListUrl 未配置.");
            // A null filter becomes the JSON literal null. Otherwise the enum's integer is used,
            // for example ExamStates.Ended gives 2, which produces the body
            // {"roleType":0,"state":2}.
            string state = examStates == null ? "null" : (int)examStates.Value + "";
            // The list query is a POST even though it only reads data. roleType is always sent as
            // 0.
            return HttpHelper.HttpPostJson<List<Exam>>($"{_serviceUrls.ServiceAddress}{ExamQueryListUrl}",
                $"{{\"roleType\":0,\"state\":{state}}}",
                _tokenBox.Token, 300000);
        }

        /// <summary>
        ///     删除考场
        /// </summary>
        public Task<bool> TryDeleteExamAsync(string examId) => Task.Run(() => TryDeleteExam(examId));

        /// <summary>
        ///     删除考场
        /// </summary>
        public bool TryDeleteExam(string examId)
        {
            if (string.IsNullOrWhiteSpace(ExamDeleteUrl)) throw new ApplicationException("ExamDeleteUrl 未配置.");
            // The body is built by string interpolation, with examId placed between literal
            // quotes. The result is deserialized as a non-nullable bool.
            return HttpHelper.HttpPostJson<bool>($"{_serviceUrls.ServiceAddress}{ExamDeleteUrl}",
                $"{{\"examId\":\"{examId}\"}}",
                _tokenBox.Token, 300000);
        }

        /// <summary>
        ///     开始考场
        /// </summary>
        public Task<bool> TryStartExamAsync(string examId) => Task.Run(() => TryStartExam(examId));

        /// <summary>
        ///     开始考场
        /// </summary>
        public bool TryStartExam(string examId)
        {
            if (string.IsNullOrWhiteSpace(ExamStartExamUrl)) throw new ApplicationException("ExamStartExamUrl 未配置.");
            // Starting an exam sends examId only in the query string, through HttpPost with no
            // JSON body.
            return HttpHelper.HttpPost<bool>($"{_serviceUrls.ServiceAddress}{ExamStartExamUrl}?examId={examId}",
                _tokenBox.Token);
        }

        /// <summary>
        ///     更新考场
        /// </summary>
        public Task<bool> UpdateExamAsync(Exam exam) => Task.Run(() => UpdateExam(exam));

        /// <summary>
        ///     更新考场
        /// </summary>
        public bool UpdateExam(Exam exam) => UpdateExam(exam.Id, exam.Name);

        /// <summary>
        ///     更新考场
        /// </summary>
        public Task<bool> UpdateExamAsync(string examId, string name) => Task.Run(() => UpdateExam(examId, name));

        /// <summary>
        ///     更新考场
        /// </summary>
        public bool UpdateExam(string examId, string name)
        {
            // UpdateExam(Exam) reaches this overload with exam.Id and exam.Name, so only those two
            // fields are ever sent.
            if (string.IsNullOrWhiteSpace(ExamUpdateUrl)) throw new ApplicationException("ExamUpdateUrl 未配置.");
            // JsonConvert.ToString writes each value as a quoted, escaped JSON string, and a null
            // argument becomes the literal null.
            var result = HttpHelper.HttpPostJson<bool?>($"{_serviceUrls.ServiceAddress}{ExamUpdateUrl}",
                $"{{\"examId\":{JsonConvert.ToString(examId)},\"name\":{JsonConvert.ToString(name)}}}",
                _tokenBox.Token, 300000);
            // The reply is read as bool? so that an empty or null reply maps to false instead of
            // failing conversion.
            return result != null && result.Value;
        }

        private readonly ServiceUrls _serviceUrls;
        private readonly TokenBox _tokenBox;

        /// <summary>
        /// Used only to filter GetExamList, where its values 0, 1 and 2 are sent as integers.
        /// ExamStatus is a different enum, used for class status.
        /// </summary>
        public enum ExamStates
        {
            NotStarted,
            Processing,
            Ended
        }

        private class ExamViewModelAndCount
        {
            [JsonProperty(PropertyName = "total")] public int Total { get; set; }

            [JsonProperty(PropertyName = "items")] public List<Exam> ExaminationViewModelList { get; set; }
        }

        /// <summary>
        /// Request body for CreateExam. All fields except Type come from the constructor and stay
        /// settable afterwards.
        /// </summary>
        public class ExamCreateParameter
        {
            public ExamCreateParameter(string area, string name, DateTime beginTime, DateTime endTime,
                string teacherId)
            {
                Area = area;
                Name = name;
                BeginTime = beginTime;
                EndTime = endTime;
                TeacherId = teacherId;
            }

            /// <summary>
            /// Getter-only with a fixed value, so every created exam is sent with type "SING".
            /// </summary>
            [JsonProperty(PropertyName = "type")] public string Type { get; } = "SING";

            [JsonProperty(PropertyName = "area")] public string Area { get; set; }

            [JsonProperty(PropertyName = "name")] public string Name { get; set; }

            [JsonProperty(PropertyName = "teacherId")]
            public string TeacherId { get; set; }

            [JsonProperty(PropertyName = "beginTime")]
            public DateTime BeginTime { get; set; }

            [JsonProperty(PropertyName = "endTime")]
            public DateTime EndTime { get; set; }
        }

        #endregion

        #region 班级管理

        /// <summary>
        /// ClassSaveClassUrl serves CreateClass, SaveClass and UpdateClass. The other class paths
        /// each serve exactly one method.
        /// </summary>
        public string ClassDeleteClassByIdUrl { get; set; }

        public string ClassExportUserUrl { get; set; }

        public string ClassImportUserUrl { get; set; }

        public string ClassQueryClassByIdUrl { get; set; }

        public string ClassQueryClassListUrl { get; set; }

        public string ClassQueryClassStudentListUrl { get; set; }

        public string ClassSaveClassUrl { get; set; }

        public string ClassUpdateClassStatusUrl { get; set; }

        /// <summary>
        /// Response shape for class queries and saves. The save methods read only its Id.
        /// </summary>
        public class ClassVo
        {
            /// <summary>
            /// The list is getter-only but created at construction. Newtonsoft's default handling
            /// fills the existing list when reading "examChooseVos" instead of replacing it.
            /// </summary>
            [JsonProperty(PropertyName = "examChooseVos")]
            public List<ExamChooseVo> QuestionIdAndTitleList { get; } = new List<ExamChooseVo>();

            [JsonProperty(PropertyName = "classExamStudentNum")]
            public int ClassExamStudentNum { get; set; }

            [JsonProperty(PropertyName = "classId")]
            public string Id { get; set; }

            [JsonProperty(PropertyName = "className")]
            public string Name { get; set; }

            [JsonProperty(PropertyName = "classStudentNum")]
            public int ClassStudentNum { get; set; }

            [JsonProperty(PropertyName = "schoolName")]
            public string SchoolName { get; set; }

            [JsonProperty(PropertyName = "examId")]
            public string ExamId { get; set; }

            [JsonProperty(PropertyName = "grade")]
            public string GradeName { get; set; }

            [JsonProperty(PropertyName = "teacherId")]
            public string TeacherId { get; set; }

            /// <summary>
            /// Deserialized from the numeric "status" value: NotStarted 0, Examining 1, Ended 2.
            /// </summary>
            [JsonProperty(PropertyName = "status")]
            public ExamStatus ExamStatus { get; set; }
        }

        /// <summary>
        /// Request body for the class save endpoint. CreateClass requires ClassId to be blank, and
        /// SaveClass requires it to be set.
        /// </summary>
        public class ClassMo
        {
            public ClassMo(string classId, string examId, string className, string gradeName)
            {
                ClassId = classId;
                ExamId = examId;
                ClassName = className;
                GradeName = gradeName;
            }

            [JsonProperty(PropertyName = "classId")]
            public string ClassId { get; set; }

            [JsonProperty(PropertyName = "examId")]
            public string ExamId { get; set; }

            [JsonProperty(PropertyName = "className")]
            public string ClassName { get; set; }

            [JsonProperty(PropertyName = "grade")] public string GradeName { get; set; }

            /// <summary>
            /// Backing field that CreateClass sets to null for a moment.
            /// </summary>
            private List<ExamChooseVo> _questionIdAndTitleList = new List<ExamChooseVo>();

            [JsonProperty(PropertyName = "examChooseMos")]
            public List<ExamChooseVo> QuestionIdAndTitleList
            {
                // A null field reads as a fresh empty list, so readers and the serializer never
                // see null. Items added to that temporary list are not kept.
                get => _questionIdAndTitleList ?? new List<ExamChooseVo>();
                set => _questionIdAndTitleList = value;
            }
        }

        /// <summary>
        ///     新建班级
        /// </summary>
        public Task<string> CreateClassAsync(ClassMo classMo)
        {
            return Task.Run(() => CreateClass(classMo));
        }

        /// <summary>
        ///     新建班级
        /// </summary>
        public string CreateClass(ClassMo classMo)
        {
            // Both checks run before any request, so a misconfigured path or a filled ClassId
            // sends nothing.
            if (string.IsNullOrWhiteSpace(ClassSaveClassUrl)) throw new ApplicationException("ClassSaveClassUrl 未配置.");
            if (!string.IsNullOrWhiteSpace(classMo.ClassId))
                throw new ApplicationException("创建班级时classSaveParameter.ClassId应该为空.");
            // The null test always passes because the getter never returns null. In practice only
            // Any() decides between the one-request and the two-request path.
            if (classMo.QuestionIdAndTitleList != null && classMo.QuestionIdAndTitleList.Any())
            {
                //因为不是线上考试,先创建个空的,好返回个classId,再保存考题
                var saveQuestionIdAndTitleList = classMo.QuestionIdAndTitleList;
                // While the field is null the getter yields an empty list, so the first save
                // carries an empty examChooseMos.
                classMo.QuestionIdAndTitleList = null;
                // If this first POST throws, classMo is left with its question list cleared and
                // ClassId still blank.
                var id = HttpHelper
                    .HttpPostJson<ClassVo>($"{_serviceUrls.ServiceAddress}{ClassSaveClassUrl}",
                        classMo.ToJson(),
                        _tokenBox.Token, 300000).Id;

                // ClassId must be set before the list is restored, so the second POST updates the
                // class just created instead of making another one. After this, the caller's
                // classMo keeps the new ClassId, so passing it to CreateClass again throws.
                classMo.ClassId = id;
                classMo.QuestionIdAndTitleList = saveQuestionIdAndTitleList;
            }

            // Without questions, this single POST creates the class. With questions, it is the
            // second save and carries both the new ClassId and the questions. Either way, Id is
            // taken from the returned ClassVo.
            return HttpHelper.HttpPostJson<ClassVo>($"{_serviceUrls.ServiceAddress}{ClassSaveClassUrl}",
                classMo.ToJson(),
                _tokenBox.Token, 300000).Id;
        }

        /// <summary>
        ///     新建班级
        /// </summary>
        public Task<string> CreateClassAsync(string examId, string className, string grade) =>
            Task.Run(() => CreateClass(examId, className, grade));

        /// <summary>
        ///     新建班级
        /// </summary>
        public string CreateClass(string examId, string className, string grade)
        {
            if (string.IsNullOrWhiteSpace(ClassSaveClassUrl)) throw new ApplicationException("ClassSaveClassUrl 未配置.");
            // The body is built by hand with className, examId and grade only. With no classId and
            // no question list, this is a plain create.
            return HttpHelper
                .HttpPostJson<ClassVo>($"{_serviceUrls.ServiceAddress}{ClassSaveClassUrl}",
                    $"{{\"className\":{JsonConvert.ToString(className)},\"examId\":{JsonConvert.ToString(examId)},\"grade\":{JsonConvert.ToString(grade)}}}",
                    _tokenBox.Token, 300000).Id;
        }

        /// <summary>
        ///     保存班级
        /// </summary>
        public Task<string> SaveClassAsync(ClassMo classMo) => Task.Run(() => SaveClass(classMo));

        /// <summary>
        ///     保存班级
        /// </summary>
        public string SaveClass(ClassMo classMo)
        {
            if (string.IsNullOrWhiteSpace(ClassSaveClassUrl)) throw new ApplicationException("ClassSaveClassUrl 未配置.");
            // Unlike CreateClass, this refuses a blank ClassId. It then sends the whole ClassMo,
            // question list included, in one POST.
            if (string.IsNullOrWhiteSpace(classMo.ClassId)) throw new ApplicationException("修改班级时classSaveParameter.ClassId不能为空.");

            return HttpHelper.HttpPostJson<ClassVo>($"{_serviceUrls.ServiceAddress}{ClassSaveClassUrl}",
                classMo.ToJson(),
                _tokenBox.Token, 300000).Id;
        }

        /// <summary>
        ///     删除班级
        /// </summary>
        public Task<bool> TryDeleteClassAsync(string classId) => Task.Run(() => TryDeleteClass(classId));

        /// <summary>
        ///     删除班级
        /// </summary>
        public bool TryDeleteClass(string classId)
        {
            if (string.IsNullOrWhiteSpace(ClassDeleteClassByIdUrl))
                throw new ApplicationException("ClassDeleteClassByIdUrl 未配置.");
            // Deletion is a GET with classId in the query. A null reply counts as failure.
            var result = HttpHelper.HttpGet<bool?>(
                $"{_serviceUrls.ServiceAddress}{ClassDeleteClassByIdUrl}?classId={classId}",
                _tokenBox.Token);
            return result != null && result.Value;
        }

        /// <summary>
        ///     更新班级
        /// </summary>
        public Task<string> UpdateClassAsync(string classId, string examId, string className, string grade) =>
            Task.Run(() => UpdateClass(classId, examId, className, grade));

        /// <summary>
        ///     更新班级
        /// </summary>
        public string UpdateClass(string classId, string examId, string className, string grade)
        {
            if (string.IsNullOrWhiteSpace(ClassSaveClassUrl)) throw new ApplicationException("ClassSaveClassUrl 未配置.");

            // Same hand-built body as the create overload, plus classId. This method does not
            // check classId itself, so a null value is sent as the JSON literal null.
            return HttpHelper
                .HttpPostJson<ClassVo>($"{_serviceUrls.ServiceAddress}{ClassSaveClassUrl}",
                    $"{{\"className\":{JsonConvert.ToString(className)},\"classId\":{JsonConvert.ToString(classId)},\"examId\":{JsonConvert.ToString(examId)},\"grade\":{JsonConvert.ToString(grade)}}}",
                    _tokenBox.Token, 300000).Id;
        }

        /// <summary>
        ///     获取班级信息
        /// </summary>
        public Task<ClassVo> GetClassAsync(string classId) => Task.Run(() => GetClass(classId));

        /// <summary>
        ///     获取班级信息
        /// </summary>
        public ClassVo GetClass(string classId)
        {
            if (string.IsNullOrWhiteSpace(ClassQueryClassByIdUrl))
                throw new ApplicationException("ClassQueryClassByIdUrl 未配置.");
            // Single-class lookup by GET, deserialized into ClassVo.
            return HttpHelper.HttpGet<ClassVo>(
                $"{_serviceUrls.ServiceAddress}{ClassQueryClassByIdUrl}?classId={classId}", _tokenBox.Token);
        }

        /// <summary>
        ///     获取班级列表
        /// </summary>
        public Task<List<ClassVo>> GetClassListAsync(string examId) => Task.Run(() => GetClassList(examId));

        /// <summary>
        ///     获取班级列表
        /// </summary>
        public List<ClassVo> GetClassList(string examId)
        {
            if (string.IsNullOrWhiteSpace(ClassQueryClassListUrl))
                throw new ApplicationException("ClassQueryClassListUrl 未配置.");
            // Lists the classes of one exam, selected by examId in the query.
            return HttpHelper.HttpGet<List<ClassVo>>(
                $"{_serviceUrls.ServiceAddress}{ClassQueryClassListUrl}?examId={examId}", _tokenBox.Token);
        }

        /// <summary>
        ///     获取班级下的学生列表
        /// </summary>
        public Task<List<Student>> GetClassStudentsListAsync(string classId) =>
            Task.Run(() => GetClassStudentsList(classId));

        /// <summary>
        ///     获取班级下的学生列表
        /// </summary>
        public List<Student> GetClassStudentsList(string classId)
        {
            if (string.IsNullOrWhiteSpace(ClassQueryClassStudentListUrl))
                throw new ApplicationException("ClassQueryClassStudentListUrl 未配置.");
            // Returns the students of one class, deserialized into Student objects by their
            // JsonProperty names.
            return HttpHelper.HttpGet<List<Student>>(
                $"{_serviceUrls.ServiceAddress}{ClassQueryClassStudentListUrl}?classId={classId}",
                _tokenBox.Token);
        }

        /// <summary>
        ///     批量导入学生
        /// </summary>
        public Task ImportStudentsFromExcelToClassRoomAsync(string classId, string studentListExcelFile) =>
            Task.Run(() => { ImportStudentsFromExcelToClassRoom(classId, studentListExcelFile); });

        /// <summary>
        ///     批量导入学生
        /// </summary>
        public void ImportStudentsFromExcelToClassRoom(string classId, string excelFileFullName)
        {
            if (string.IsNullOrWhiteSpace(ClassImportUserUrl))
                throw new ApplicationException("ClassImportUserUrl 未配置.");
            // Uploads the file at the given local path to the import endpoint, with the target
            // classId in the query string.
            HttpHelper.HttpPostUploadFile(
                $"{_serviceUrls.ServiceAddress}{ClassImportUserUrl}?classId={classId}",
                excelFileFullName, _tokenBox.Token);
        }

        /// <summary>
        ///     根据班级ID批量导出学生信息到Excel
        /// </summary>
        public Task OutputStudentsToExcelByClassIdAsync(string classId, string fileFullName) =>
            Task.Run(() => OutputStudentsToExcelByClassId(classId, fileFullName));

        /// <summary>
        ///     根据班级ID批量导出学生信息到Excel
        /// </summary>
        public void OutputStudentsToExcelByClassId(string classId, string fileFullName)
        {
            // The path is split into folder and file name because HttpFileDownloader.HttpDownload
            // takes them separately. The split happens before the path check, so it runs even when
            // the method then throws.
            var directory = Path.GetDirectoryName(fileFullName);
            var fileName = Path.GetFileName(fileFullName);
            if (string.IsNullOrWhiteSpace(ClassExportUserUrl))
                throw new ApplicationException("ClassExportUserUrl 未配置.");
            // This call passes 30000 where the POST calls in this class pass 300000.
            HttpFileDownloader.HttpDownload(
                directory, fileName,
                $"{_serviceUrls.ServiceAddress}{ClassExportUserUrl}?classId={classId}", "", _tokenBox.Token, 30000);
        }

        /// <summary>
        ///     更改班级状态
        /// </summary>
        public Task<bool> TrySetClassStatusAsync(string classId, ExamStatus status) =>
            Task.Run(() => TrySetClassStatus(classId, status));

        /// <summary>
        ///     更改班级状态
        /// </summary>
        public bool TrySetClassStatus(string classId, ExamStatus status)
        {
            if (string.IsNullOrWhiteSpace(ClassUpdateClassStatusUrl))
                throw new ApplicationException("ClassUpdateClassStatusUrl 未配置.");
            var result =
                HttpHelper.HttpGet<bool?>(
                    $"{_serviceUrls.ServiceAddress}{ClassUpdateClassStatusUrl}?classId={classId}&status={(int)status}",
                    _tokenBox.Token);
            // A null reply counts as failure, as in TryDeleteClass.
            return result != null && result.Value;
        }

        #endregion

        #region 考试答题

        /// <summary>
        /// Endpoint path for submitting answers. It is unrelated to TestAnswerMo.AnswerUrl, which
        /// travels in the request body as "answerUrl".
        /// </summary>
        public string AnswerUrl { get; set; }

        /// <summary>
        ///     提交答案
        /// </summary>
        public Task<bool> TrySubmitAnswerAsync(TestAnswerMo testAnswerMo) =>
            Task.Run(() => TrySubmitAnswer(testAnswerMo));

        /// <summary>
        ///     提交答案
        /// </summary>
        public bool TrySubmitAnswer(TestAnswerMo testAnswerMo)
        {
            if (string.IsNullOrWhiteSpace(AnswerUrl)) throw new ApplicationException("AnswerUrl 未配置.");
            // The whole TestAnswerMo goes as the JSON body, and the reply is read as a
            // non-nullable bool.
            return HttpHelper.HttpPostJson<bool>($"{_serviceUrls.ServiceAddress}{AnswerUrl}",
                testAnswerMo.ToJson(), _tokenBox.Token, 300000);
        }

        /// <summary>
        ///     答题信息
        /// </summary>
        public class TestAnswerMo
        {
            /// <summary>
            ///     考场Id
            /// </summary>
            [JsonProperty(PropertyName = "examId")]
            public string ExamId { get; set; }

            /// <summary>
            ///     班级Id
            /// </summary>
            [JsonProperty(PropertyName = "classId")]
            public string ClassId { get; set; }

            /// <summary>
            ///     OSS地址
            /// </summary>
            [JsonProperty(PropertyName = "answerUrl")]
            public string AnswerUrl { get; set; }

            /// <summary>
            ///     学生学号
            /// </summary>
            [JsonProperty(PropertyName = "studentNo")]
            public string StudentId { get; set; }

            /// <summary>
            ///     题目Id
            /// </summary>
            [JsonProperty(PropertyName = "subjectId")]
            public string QuestionId { get; set; }

            /// <summary>
            ///     速度调节值
            /// </summary>
            [JsonProperty(PropertyName = "tempo")]
            public int Tempo { get; set; }
        }

        #endregion
    }
}
