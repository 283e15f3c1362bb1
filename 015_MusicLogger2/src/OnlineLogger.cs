/*
 * Meets the logger contract by handing each call to the LogClient from Music.HttpClient2.Sys. It
 * also exposes a shared Default instance. Each method passes the exception, or the type, title and
 * content, plus the thread id to the client's matching method and returns its result unchanged.
 */
using Music.HttpClient2.Sys;
using System;
using System.Threading.Tasks;

namespace Music.Logger2
{
    public class OnlineLogger : ILogger
    {
        public static OnlineLogger Default { get; } = new OnlineLogger();
        /// <summary>
        /// Read once, when the class is first initialized, and shared by all instances.
        /// </summary>
        private static readonly LogClient LogClient = LogClient.Default;

        public Task<bool> TryAddErrorLogAsync(Exception exception, string sourceSystem, int threadId = -1, string moreContent = "")
        {
            return LogClient.TryAddErrorLogAsync( exception, threadId, moreContent);
        }

        public bool TryAddErrorLog(Exception exception, string sourceSystem, int threadId = -1, string moreContent = "")
        {
            return LogClient.TryAddErrorLog(exception, threadId, moreContent);
        }

        public Task<bool> TryAddErrorLogAsync(string type, string title, string content, string sourceSystem, int threadId = -1)
        {
            return LogClient.TryAddErrorLogAsync( type, title, content, threadId);
        }

        public bool TryAddErrorLog(string type, string title, string content, string sourceSystem, int threadId = -1)
        {
            return LogClient.TryAddErrorLog(type, title, content, threadId);
        }
    }
}
