/*
 * Wraps the class-management endpoints of the synchronous classroom service: creating a class,
 * listing the teacher's classes, choosing the current class, reading its status and member list,
 * and updating its teaching progress. Every blocking method joins the injected ServiceAddress with
 * a fixed path and query, passes the token box's token, and returns whatever HttpHelper
 * deserializes into the requested type. Each Async method only moves its blocking twin onto the
 * thread pool with Task.Run. The two injected objects are the only state, and both are read on
 * every call rather than copied.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Music.Http2;
using Music.HttpClient2;

namespace Music.HttpClient2.Art
{
    /// <summary>
    /// 同步课堂班级客户端
    /// </summary>
    public class ClassClient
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
        /// Neither argument is checked here; a null one only fails later, with a
        /// NullReferenceException, when a request method reads ServiceAddress or Token.
        /// </summary>
        public ClassClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            _serviceUrls = serviceUrls;
            _tokenBox = tokenBox;
        }

        /// <summary>
        /// 建立班级
        /// </summary>
        /// <param name="className">班级名</param>
        /// <param name="schoolName">学校名</param>
        public Task<string> CreateClassAsync(string className, string schoolName)
        {
            // The lambda captures both names, so the task posts the values passed here; an
            // exception thrown by CreateClass is stored in the returned task and rethrown when it
            // is awaited.
            return Task.Run(() => CreateClass(className, schoolName));
        }

        /// <summary>
        /// 建立班级
        /// </summary>
        /// <param name="className">班级名</param>
        /// <param name="schoolName">学校名</param>
        public string CreateClass(string className, string schoolName)
        {
            // className and schoolName are escaped before being put into the query string.
            return HttpHelper.HttpPost<string>(
                _serviceUrls.ServiceAddress +
                $"/assist/art/class/create?className={Uri.EscapeDataString(className ?? string.Empty)}&schoolName={Uri.EscapeDataString(schoolName ?? string.Empty)}",
                _tokenBox.Token
            );
        }

        /// <summary>
        /// 异步获取当前教师在当前学校建立的班级集合
        /// </summary>
        /// <returns>班级集合</returns>
        public Task<List<SchoolClass>> GetClassListAsync()
        {
            return Task.Run(GetClassList);
        }

        /// <summary>
        /// 获取当前教师在当前学校建立的班级集合
        /// </summary>
        /// <returns>班级集合</returns>
        public List<SchoolClass> GetClassList()
        {
            // The request carries no Id of its own, only the token.
            return HttpHelper.HttpPost<List<SchoolClass>>(
                _serviceUrls.ServiceAddress + "/assist/art/class/queryAllByTeacherId",
                _tokenBox.Token
            );
        }

        /// <summary>
        /// 设置当前班级
        /// </summary>
        /// <param name="classId">班级Id</param>
        public bool TrySetClass(string classId)
        {
            // Sent as a GET with teachingType fixed at 1 on every call; the bool is whatever
            // HttpHelper deserializes from the reply.
            return HttpHelper.HttpGet<bool>(
                _serviceUrls.ServiceAddress + $"/assist/art/teachingChoose/chooseTeaching/?classId={classId}&teachingType=1",
                _tokenBox.Token
            );
        }

        /// <summary>
        /// 异步获取当前班级状态
        /// </summary>
        /// <returns>班级状态</returns>
        public Task<ClassStatus> GetCurrentClassStatusAsync()
        {
            return Task.Run(() => GetCurrentClassStatus());
        }

        /// <summary>
        /// 获取当前班级状态
        /// </summary>
        /// <returns>班级状态</returns>
        public ClassStatus GetCurrentClassStatus()
        {
            // Sends no class Id, only the token.
            return HttpHelper.HttpGet<ClassStatus>(
                _serviceUrls.ServiceAddress + $"/assist/art/teachingChoose/queryTeachingByPC",
                _tokenBox.Token);
        }

        /// <summary>
        /// 异步获取当前班级成员列表
        /// </summary>
        /// <param name="classId">班级Id</param>
        /// <returns>班级成员列表</returns>
        public Task<List<Student>> GetStudentsListAsync(string classId)
        {
            return Task.Run(() => GetStudentsList(classId));
        }

        /// <summary>
        /// 获取当前班级成员列表
        /// </summary>
        /// <param name="classId">班级Id</param>
        /// <returns>班级成员列表</returns>
        public List<Student> GetStudentsList(string classId)
        {
            // Uses POST although the class Id travels in the query string and no body is built.
            return HttpHelper.HttpPost<List<Student>>(
                _serviceUrls.ServiceAddress + $"/assist/art/classMember/queryAllMember?classId={classId}",
                _tokenBox.Token);
        }

        /// <summary>
        /// 设置当前班级上课进度
        /// </summary>
        /// <param name="classId">班级Id</param>
        /// <param name="curPage">进度</param>
        public bool TrySetTeachingProcess(string classId, CurPages curPage)
        {
            // The enum is cast to int, so its underlying number is sent: a CurPages member whose
            // value is 3 puts teachingProcess=3 in the URL.
            return HttpHelper.HttpGet<bool>(
                $"{_serviceUrls.ServiceAddress}/assist/art/teachingChoose/updateTeachingProcess/?classId={classId}&teachingProcess={(int) curPage}", _tokenBox.Token);
        }
    }
}
