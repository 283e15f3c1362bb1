/*
 * Sends error logs to the server and reads and deletes them again. An exception is flattened into
 * text that includes its inner and aggregated exceptions, then wrapped with machine and version
 * details in a LogContentItem. That item is serialized with a LogV1: prefix, Base64 encoded and
 * posted as an ErrorLog. The reading side reverses this: GetLogs decodes the Base64 content, and
 * ErrorLog.LogContentItem strips the prefix and parses the JSON. The string-based TryAddErrorLog
 * turns any failure into false, while GetLogs and TryDeleteLog let errors propagate.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using BaseExtensions;
using Music.Http2;
using Newtonsoft.Json;

namespace Music.HttpClient2.Sys
{
    /// <summary>
    /// 日志客户端
    /// </summary>
    public class LogClient
    {
        public static LogClient Default { get; } = new LogClient();
        /// <summary>
        /// 查询列表URL. 服务器必须包含此URL
        /// </summary>
        public string QueryPageUrl { get; set; } = "/user/log/error/queryPage";
        /// <summary>
        /// 创建日志URL
        /// </summary>
        public string CreateUrl { get; set; } = "/user/log/error/create";
        /// <summary>
        /// 删除URL
        /// </summary>
        public string DeleteUrl { get; set; } = "/user/log/error/delete";
        /// <summary>
        /// 服务器地址
        /// </summary>
        public ServiceUrls ServiceUrls { get; set; }
        /// <summary>
        /// 令牌
        /// </summary>
        public TokenBox TokenBox { get; set; }
        private LogClient() : this(ServiceUrls.Default, TokenBox.Default)
        {

        }
        public LogClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            ServiceUrls = serviceUrls;
            TokenBox = tokenBox;
        }

        /// <summary>
        /// 异步添加错误日志
        /// </summary>
        /// <param name="exception">异常对象</param>
        /// <param name="threadId">线程Id</param>
        /// <param name="moreContent">更多日志</param>
        /// <returns>标识是否成功</returns>
        public Task<bool> TryAddErrorLogAsync(Exception exception, int threadId = -1, string moreContent = "")
        {
            return Task.Run(() => TryAddErrorLog(exception, threadId, moreContent));
        }
        /// <summary>
        /// 尝试添加错误日志
        /// </summary>
        /// <param name="exception">异常对象</param>
        /// <param name="threadId">线程Id</param>
        /// <param name="moreContent">更多日志</param>
        /// <returns>标识是否成功</returns>
        public bool TryAddErrorLog(Exception exception, int threadId = -1, string moreContent = "")
        {
            // exception must not be null: this overload has no try block, so a null throws instead
            // of returning false.
            var type = exception.GetType().ToString();
            // Example: an InvalidOperationException with a blank message gets the title
            // System.InvalidOperationException.
            var title = string.IsNullOrWhiteSpace(exception.Message) ? type : exception.Message;
            var content = ExceptionToLogContent(exception);
            if (!string.IsNullOrWhiteSpace(moreContent))
            {
                // moreContent goes after a CRLF, following the exception text and all nested
                // exceptions.
                content += "\r\n" + moreContent;
            }
            return TryAddErrorLog(type, title, content, threadId);
        }

        /// <summary>
        /// Appends the message and stack trace, then recurses into nested exceptions with the same
        /// builder, so the whole tree ends up in one string. For an AggregateException only
        /// InnerExceptions are walked, each followed by a separator line. The else-if keeps its
        /// first child, which AggregateException also exposes as InnerException, from being written
        /// twice. The stringBuilder argument exists for the recursion; outside callers pass
        /// nothing.
        /// </summary>
        private static string ExceptionToLogContent(Exception exception, StringBuilder stringBuilder = null)
        {
            if (stringBuilder == null)
            {
                stringBuilder = new StringBuilder();
            }
            stringBuilder.AppendLine(exception.Message);
            stringBuilder.AppendLine(exception.StackTrace);
            if (exception is AggregateException aggregateException)
            {
                stringBuilder.AppendLine("==========================以下是 AggregateException 包含的子异常");
                foreach (var item in aggregateException.InnerExceptions)
                {
                    ExceptionToLogContent(item, stringBuilder);
                    stringBuilder.AppendLine("==========================");
                }
            }
            else if (exception.InnerException != null)
            {
                stringBuilder.AppendLine("==========================以下是 InnerException");
                ExceptionToLogContent(exception.InnerException, stringBuilder);
                stringBuilder.AppendLine("==========================");
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// 异步添加错误日志
        /// </summary>
        /// <param name="type">异常类型</param>
        /// <param name="title">异常摘要</param>
        /// <param name="content">异常详细信息</param>
        /// <param name="threadId">线程Id</param>
        /// <returns>标识是否成功</returns>
        public Task<bool> TryAddErrorLogAsync(string type, string title, string content, int threadId = -1)
        {
            return Task.Run(() => TryAddErrorLog(type, title, content, threadId));
        }
        /// <summary>
        /// 尝试添加错误日志
        /// </summary>
        /// <param name="type">异常类型</param>
        /// <param name="title">异常摘要</param>
        /// <param name="content">异常详细信息</param>
        /// <param name="threadId">线程Id</param>
        /// <returns>标识是否成功</returns>
        public bool TryAddErrorLog(string type, string title, string content, int threadId = -1)
        {
            try
            {
                var contentObj = new LogContentItem
                {
                    Title = title,
                    Content = content,
                    ThreadId = threadId,
                };
                // Fills in the machine name, OS, app domain and entry assembly versions. This runs
                // inside the try, so a missing entry assembly yields false instead of an
                // exception.
                contentObj.LoadExtInfo();
                // The LogV1: prefix is what ErrorLog.LogContentItem looks for after GetLogs has
                // decoded the Base64. The content parameter is reused to hold the encoded form.
                content = ("LogV1:" + contentObj.ToJson()).Base64Encode();
                // The source system is the entry assembly's main module name and the device id is
                // the machine name. GetLogs can then filter by that source system.
                var errorLog = new ErrorLog(type, content, Assembly.GetEntryAssembly().ManifestModule.Name, Environment.MachineName);
                return TryAddErrorLog(errorLog);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Posts the serialized ErrorLog to CreateUrl. A missing CreateUrl throws only to be
        /// caught, so configuration and HTTP failures both come back as false.
        /// </summary>
        private bool TryAddErrorLog(ErrorLog errorLog)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(CreateUrl))
                {
                    throw new ApplicationException("CreateUrl 未配置.");
                }
                return HttpHelper.HttpPostJson<bool>(ServiceUrls.ServiceAddress + CreateUrl,
                    errorLog.ToJson(), TokenBox.Token, 300000);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public Task<ErrorLogWithCount> GetLogsAsync(string sourceSystem, int pageIndex = 1)
        {
            return Task.Run(() => GetLogs(sourceSystem, pageIndex));
        }

        public ErrorLogWithCount GetLogs(string sourceSystem, int pageIndex = 1)
        {
            if (string.IsNullOrWhiteSpace(QueryPageUrl))
            {
                throw new ApplicationException("QueryPageUrl 未配置.");
            }

            string postString;
            if (string.IsNullOrWhiteSpace(sourceSystem))
            {
                // Page size is fixed at 30, device code at pc, and pageIndex starts at 1. Example:
                // an empty sourceSystem and page 2 give
                // {"pageSize":30,"driveCode":"pc","pageNum":2}.
                postString = "{\"pageSize\":30,\"driveCode\":\"pc\",\"pageNum\":" + pageIndex + "}";
            }
            else
            {
                // A source system filter is added when one is given; it is placed between quotes
                // as is.
                postString = "{\"pageSize\":30,\"driveCode\":\"pc\",\"sourceSystem\": \"" + sourceSystem +
                              "\",  \"pageNum\":" + pageIndex + "}";
            }
            var logErrorIPage = HttpHelper.HttpPostJson<ErrorLogWithCount>(
                ServiceUrls.ServiceAddress + QueryPageUrl, postString,
                TokenBox.Token, 60000);
            // If the response has no items list, Logs is null and this loop throws.
            foreach (var logError in logErrorIPage.Logs)
            {
                // Only content that passes IsBase64 is decoded, so entries stored in another form
                // come back unchanged.
                if (logError.Content.IsBase64())
                {
                    logError.Content = logError.Content.DecodeBase64();
                }
            }
            return logErrorIPage;
        }

        public Task<bool> TryDeleteLogAsync(string logErrorId)
        {
            return Task.Run(() => TryDeleteLog(logErrorId));
        }

        /// <summary>
        /// Nothing here catches. A missing DeleteUrl or a failed call faults the task returned by
        /// TryDeleteLogAsync, which is the only way to reach this method from outside. The id goes
        /// into the ids field as one string.
        /// </summary>
        private bool TryDeleteLog(string logErrorId)
        {
            if (string.IsNullOrWhiteSpace(DeleteUrl))
            {
                throw new ApplicationException("DeleteUrl 未配置.");
            }
            return HttpHelper.HttpPostJson<bool>(ServiceUrls.ServiceAddress + DeleteUrl,
                "{\"ids\":\"" + logErrorId + "\"}", TokenBox.Token, 300000);
        }
    }

    public class ErrorLogWithCount
    {
        /// <summary>
        /// 记录总数
        /// </summary>
        [JsonProperty(PropertyName = "total")]
        public int TotalCount { get; set; }
        /// <summary>
        /// 记录
        /// </summary>
        [JsonProperty(PropertyName = "items")]
        public List<ErrorLog> Logs { get; set; }
    }

    /// <summary>
    /// 日志模型
    /// </summary>
    public class ErrorLog
    {
        /// <summary>
        /// Used on the create path, where LogErrorId, FunctionName, CreateBy and CreateTime stay at
        /// their defaults.
        /// </summary>
        public ErrorLog(string type, string content, string sourceSystem, string deviceId)
        {
            Type = type;
            Content = content;
            SourceSystem = sourceSystem;
            DeviceId = deviceId;
        }
        /// <summary>
        /// 设备ID
        /// </summary>
        [JsonProperty(PropertyName = "driveId")]
        public string DeviceId { get; set; }
        /// <summary>
        /// 主键ID
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string LogErrorId { get; set; }

        /// <summary>
        /// 日志类型
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }
        /// <summary>
        /// 设备类型：PC
        /// </summary>
        [JsonProperty(PropertyName = "driveCode")]
        public string DeviceType => "PC";
        /// <summary>
        /// 功能名称
        /// </summary>
        [JsonProperty(PropertyName = "functionName")]
        public string FunctionName { get; set; }

        /// <summary>
        /// 日志内容
        /// </summary>
        [JsonProperty(PropertyName = "content")]
        public string Content { get; set; }
        /// <summary>
        /// 来源系统
        /// </summary>
        [JsonProperty(PropertyName = "sourceSystem")]
        public string SourceSystem { get; set; }
        /// <summary>
        /// 创建人
        /// </summary>
        [JsonProperty(PropertyName = "createBy")]
        public string CreateBy { get; set; }
        /// <summary>
        /// 创建时间
        /// </summary>
        [JsonProperty(PropertyName = "createTime")]
        public DateTime CreateTime { get; set; }

        /// <summary>
        /// 日志内容详细对象
        /// </summary>
        [JsonIgnore]
        public LogContentItem LogContentItem
        {
            get
            {
                // Content must not be null here. The check matches the LogV1: prefix written by
                // TryAddErrorLog once GetLogs has decoded the Base64; the 6 removed characters are
                // that prefix.
                if (Content.StartsWith("LogV1:"))
                {
                    try
                    {
                        return (LogContentItem) JsonConvert.DeserializeObject(Content.Remove(0, 6), typeof(LogContentItem));
                    }
                    catch (Exception)
                    {
                        return new LogContentItem(Type, Content);
                    }
                }
                // Unparsable JSON, or content without the prefix, falls back to a plain item
                // titled with Type. Its Time is the moment of this read, not CreateTime.
                return new LogContentItem(Type, Content);
            }
        }
    }

    /// <summary>
    /// Detail payload carried inside ErrorLog.Content. JSON deserialization also uses the
    /// parameterless constructor, so Time holds the current local time unless the JSON supplies
    /// one.
    /// </summary>
    public class LogContentItem
    {
        public LogContentItem()
        {
            Time = DateTime.Now;
        }

        public LogContentItem(string title, string content) : this()
        {
            Title = title;
            Content = content;
        }

        /// <summary>
        /// 线程Id
        /// </summary>
        public int ThreadId { get; set; } = -1;

        /// <summary>
        /// Reads versions from the entry assembly's file on disk. It throws if there is no entry
        /// assembly, which the string-based TryAddErrorLog turns into false.
        /// </summary>
        public void LoadExtInfo()
        {
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
            FileVersion = fileVersionInfo.FileVersion;
            ProductVersion = fileVersionInfo.ProductVersion;
            MachineName = Environment.MachineName;
            OperatingSystem = Environment.OSVersion.ToString();
            AppDomainName = AppDomain.CurrentDomain.FriendlyName;
        }

        public string MachineName { get; set; }
        public string OperatingSystem { get; set; }
        public string AppDomainName { get; set; }
        public string FileVersion { get; set; }
        public string ProductVersion { get; set; }
        public DateTime Time { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }
    }
}
