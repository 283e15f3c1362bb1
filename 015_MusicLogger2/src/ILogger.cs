/*
 * Declares error logging in two shapes, an exception with extra text or a type, title and content,
 * each as a blocking call and a Task, both reporting success as a bool.
 */
using System;
using System.Threading.Tasks;

namespace Music.Logger2
{
    public interface ILogger
    {
        Task<bool> TryAddErrorLogAsync(Exception exception, string sourceSystem, int threadId = -1, string moreContent = "");
        bool TryAddErrorLog(Exception exception, string sourceSystem, int threadId = -1, string moreContent = "");
        Task<bool> TryAddErrorLogAsync(string type, string title, string content, string sourceSystem, int threadId = -1);
        bool TryAddErrorLog(string type, string title, string content, string sourceSystem, int threadId = -1);
    }
}
