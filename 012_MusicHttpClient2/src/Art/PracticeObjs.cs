/*
 * Defines the JSON shapes returned by the practice endpoints and the one conversion between them.
 * Most classes are plain Newtonsoft.Json targets whose JsonProperty attributes map server keys
 * onto differently named properties, such as problemId to PracticeId and taskId to Id or
 * QuestionId. MusicTheoryPracticeStudentsGroupByOption.IsRightOption has no key and is set by
 * PracticeClient after deserialization. ListeningPracticeResults has no JsonProperty attributes.
 * Instead, the listening endpoint returns a list of flat ListeningPracticeResultsDto rows, each
 * carrying practice-level fields next to one student's answer, and
 * FromListeningPracticeResultsDtoList splits them into one header plus a collection of
 * ListeningPracticeStudentAnswer.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Music.HttpClient2;
using Newtonsoft.Json;

// ReSharper disable UnassignedGetOnlyAutoProperty

namespace Music.HttpClient2.Art
{
    /// <summary>
    /// 乐理练习问题对象
    /// </summary>
    public class MusicTheoryPracticeQuestion
    {
        /// <summary>
        /// 乐理练习Id
        /// </summary>
        [JsonProperty(PropertyName = "problemId")]
        public string PracticeId { get; set; }

        /// <summary>
        /// 问题Id
        /// </summary>
        [JsonProperty(PropertyName = "taskId")]
        public string Id { get; set; }
    }

    /// <summary>
    /// 已完成乐理练习的学生
    /// </summary>
    public class CompleteStudent
    {
        /// <summary>
        /// 学生Id
        /// </summary>
        [JsonProperty(PropertyName = "studentId")]
        public string StudentId { get; set; }

        /// <summary>
        /// 学生头像地址
        /// </summary>
        [JsonProperty(PropertyName = "studentImg")]
        public string StudentHeadImgUrl { get; set; }

        /// <summary>
        /// 学生名
        /// </summary>
        [JsonProperty(PropertyName = "studentName")]
        public string StudentName { get; set; }

    }

    /// <summary>
    /// 学生回复
    /// </summary>
    public class MusicTheoryPracticeStudentAnswer
    {
        /// <summary>
        /// 回答
        /// </summary>
        [JsonProperty(PropertyName = "answer")]
        public string Answer { get; set; }

        /// <summary>
        /// 答案填写资源
        /// </summary>
        [JsonProperty(PropertyName = "fileId")]
        public string FileId { get; set; }

        /// <summary>
        /// 正确示范资源
        /// </summary>
        [JsonProperty(PropertyName = "fileResultId")]
        public string FileResultId { get; set; }

        /// <summary>
        /// Read from each answer object's fileResultUrl key; PracticeClient hands these answers to
        /// its callers unchanged.
        /// </summary>
        [JsonProperty(PropertyName = "fileResultUrl")]
        public string FileResultUrl { get; set; }


        /// <summary>
        /// 答案填写资源地址
        /// </summary>
        [JsonProperty(PropertyName = "fileUrl")]
        public string FileUrl { get; set; }

        /// <summary>
        /// 学生选择的选项
        /// </summary>
        [JsonProperty(PropertyName = "optionValue")]
        public string OptionValue { get; set; }

        /// <summary>
        /// 乐理练习Id
        /// </summary>
        [JsonProperty(PropertyName = "problemId")]
        public string PracticeId { get; set; }

        /// <summary>
        /// 正确选项值
        /// </summary>
        [JsonProperty(PropertyName = "rightKey")]
        public string RightKey { get; set; }

        /// <summary>
        /// 成绩
        /// </summary>
        [JsonProperty(PropertyName = "score")]
        public string Score { get; set; }

        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty(PropertyName = "status")]
        public int Status { get; set; }

        /// <summary>
        /// 任务Id
        /// </summary>
        [JsonProperty(PropertyName = "taskId")]
        public string TaskId { get; set; }
    }

    /// <summary>
    /// 问题统计
    /// </summary>
    public class MusicTheoryPracticeQuestionStatistics
    {
        /// <summary>
        /// 问题Id
        /// </summary>
        [JsonProperty(PropertyName = "taskId")]
        public string QuestionId { get; set; }

        /// <summary>
        /// 正确选项名
        /// </summary>
        [JsonProperty(PropertyName = "rightKey")]
        public string RightOptionName { get; set; }

        /// <summary>
        /// 正确率
        /// </summary>
        [JsonProperty(PropertyName = "accuracyRate")]
        public int CorrectRate { get; set; }

        /// <summary>
        /// 选项统计
        /// </summary>
        [JsonProperty(PropertyName = "artTeacherStatisticeOfAnswersVoList")]
        public ObservableCollection<MusicTheoryPracticeStudentsGroupByOption> StudentsByOptions { get; set;}
    }

    /// <summary>
    /// 选项统计
    /// </summary>
    public class MusicTheoryPracticeStudentsGroupByOption
    {
        /// <summary>
        /// 选项学生名串
        /// </summary>
        [JsonProperty(PropertyName = "usreNames")]
        public string UserNames { get; set; }

        /// <summary>
        /// 选项命名
        /// </summary>
        [JsonProperty(PropertyName = "optionValue")]
        public string OptionName { get; set; }

        /// <summary>
        /// 是否是正确选项
        /// </summary>
        public bool IsRightOption { get; set; }

        /// <summary>
        /// 选择学生数量
        /// </summary>
        [JsonProperty(PropertyName = "count")]
        public int Count { get; set; }

        /// <summary>
        /// Id
        /// </summary>
        [JsonProperty(PropertyName = "optionId")]
        public string OptionId { get; set; }
    }
    
    /// <summary>
    /// 听力练习结果集
    /// </summary>
    public class ListeningPracticeResults
    {
        /// <summary>
        /// 教师上传文件地址
        /// </summary>
        public string TeacherFileUrl { get; set; }
        /// <summary>
        /// 界面类型
        /// </summary>
        public ListeningPracticeTypes Type { get; set; }
        /// <summary>
        /// 练习开始时间
        /// </summary>
        public string StartTime { get; set; }
        /// <summary>
        /// 练习提交时间
        /// </summary>
        public string SubTime { get; set; }

        /// <summary>
        /// 学生回答文件地址
        /// </summary>
        public ObservableCollection<ListeningPracticeStudentAnswer> StudentAnswers { get; } 
            = new ObservableCollection<ListeningPracticeStudentAnswer>();
        /// <summary>
        /// 练习Id
        /// </summary>
        public string PracticeId { get; set; }

        /// <summary>
        /// 听力问题中，学生列表返回的是一系列ListeningPracticeResultsDto数据，并没有封装成类型
        /// 将列表转化为对象
        /// </summary>
        internal static  ListeningPracticeResults FromListeningPracticeResultsDtoList(List<ListeningPracticeResultsDto> listeningPracticeResultsDtoList)
        {
            // An empty list has no first row to take the header from, so it is rejected with
            // ApplicationException before First() could throw InvalidOperationException. A null
            // list is not covered by this check and makes Any() throw ArgumentNullException
            // instead. In both cases, callers of GetListeningPracticeResults get an exception
            // rather than an empty result.
            if (!listeningPracticeResultsDtoList.Any())
                throw new System.ApplicationException("未能取得听音练习结果数据");

            // The practice-level fields are copied from the first row only, and values in later
            // rows are ignored even if they differ. With rows for three students, PracticeId,
            // TeacherFileUrl, StartTime, SubTime and Type all come from row 0; First() is
            // evaluated once per field, which on a List is a direct index read.
            var listeningPracticeResults = new ListeningPracticeResults
                                                  {
                                                      PracticeId = listeningPracticeResultsDtoList.First().PracticeId,
                                                      TeacherFileUrl = listeningPracticeResultsDtoList.First().TeacherFileUrl,
                                                      StartTime = listeningPracticeResultsDtoList.First().StartTime,
                                                      SubTime = listeningPracticeResultsDtoList.First().SubTime,
                                                      Type = listeningPracticeResultsDtoList.First().Type
                                                  };

            
            // Every row, including the first one already used for the header, becomes one student
            // answer, so three rows give three entries in StudentAnswers, in the server's order.
            // Two rows for the same student stay as two separate entries, since nothing is merged
            // or filtered.
            foreach (var listeningPracticeResultsDto in listeningPracticeResultsDtoList)
            {
                // Only the five per-student fields are copied; the practice Id, teacher file,
                // times and type stay on the header. ListeningPracticeStudentAnswer carries
                // JsonProperty keys matching the DTO's, but no JSON is involved at this step.
                var studentAnswer = new ListeningPracticeStudentAnswer
                                        {
                                            StudentAnswerFileUrl = listeningPracticeResultsDto.StudentAnswerFileUrl,
                                            StudentAnswerText = listeningPracticeResultsDto.StudentAnswerText,
                                            StudentHeadImageUrl = listeningPracticeResultsDto.StudentHeadImageUrl,
                                            StudentId = listeningPracticeResultsDto.StudentId,
                                            StudentName = listeningPracticeResultsDto.StudentName
                                        };

                // StudentAnswers is get-only and starts as an empty collection, so answers can
                // only be added, not replaced with a new list. Add raises CollectionChanged for
                // each item, though this freshly built object has no listeners yet.
                listeningPracticeResults.StudentAnswers.Add(studentAnswer);
            }

            // A new object is built on every call and shares nothing with the row list beyond the
            // copied string references.
            return listeningPracticeResults;
        }
    }

    /// <summary>
    /// 听力练习学生的回答
    /// </summary>
    public class ListeningPracticeStudentAnswer
    {
        /// <summary>
        /// 文件地址
        /// </summary>
        [JsonProperty(PropertyName = "studentFile")]
        public string StudentAnswerFileUrl { get; set; }
        /// <summary>
        /// 文字回答
        /// </summary>
        [JsonProperty(PropertyName = "studentAnswer")]
        public string StudentAnswerText { get; set; }
        /// <summary>
        /// 学生Id
        /// </summary>
        [JsonProperty(PropertyName = "userId")]
        public string StudentId { get; set; }
        /// <summary>
        /// 学生名
        /// </summary>
        [JsonProperty(PropertyName = "userName")]
        public string StudentName { get; set; }
        /// <summary>
        /// 学生头像地址
        /// </summary>
        [JsonProperty(PropertyName = "imageUrl")]
        public string StudentHeadImageUrl { get; set; }
    }

    /// <summary>
    /// 听力练习学生结果数据
    /// </summary>
    internal class ListeningPracticeResultsDto
    {
        /// <summary>
        /// 练习Id
        /// </summary>
        [JsonProperty(PropertyName = "problemId")]
        public string PracticeId { get; set; }
        /// <summary>
        /// 教师上传文件地址
        /// </summary>
        [JsonProperty(PropertyName = "teacherFile")]
        public string TeacherFileUrl { get; set; }
        /// <summary>
        /// 学生文件地址
        /// </summary>
        [JsonProperty(PropertyName = "studentFile")]
        public string StudentAnswerFileUrl { get; set; }
        /// <summary>
        /// 学生回答
        /// </summary>
        [JsonProperty(PropertyName = "studentAnswer")]
        public string StudentAnswerText { get; set; }
        /// <summary>
        /// 练习开始时间
        /// </summary>
        [JsonProperty(PropertyName = "startTime")]
        public string StartTime { get; set; }
        /// <summary>
        /// 练习提交时间
        /// </summary>
        [JsonProperty(PropertyName = "subTime")]
        public string SubTime { get; set; }
        /// <summary>
        /// 学生Id
        /// </summary>
        [JsonProperty(PropertyName = "userId")]
        public string StudentId { get; set; } 
        /// <summary>
        /// 学生名
        /// </summary>
        [JsonProperty(PropertyName = "userName")]
        public string StudentName { get; set; } 
        /// <summary>
        /// 学生头像地址
        /// </summary>
        [JsonProperty(PropertyName = "imageUrl")]
        public string StudentHeadImageUrl { get; set; }
        /// <summary>
        /// 练习类型
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public ListeningPracticeTypes Type { get; set; }
    }
}
