/*
 * Writes error entries as plain text into one file per calendar day, named by the local date as
 * yyyy-MM-dd.log, under LogDirectory. By default LogDirectory is a Log folder under the working
 * directory, resolved when the instance is created. Both entry shapes take the same path: create
 * the directory if absent, build the day's path, then, under a process-wide lock, append a
 * separator line and labelled field lines. The async overloads only run the matching synchronous
 * method on a Task.Run task. Any exception during the write is caught and returned as false.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace Music.Logger2
{
    /// <summary>
    /// 本地日志记录系统
    /// </summary>
    public class LocalFileLogger: ILogger
    {
        /// <summary>
        /// Static, so every instance in the process serializes its appends, even instances that
        /// point at different directories.
        /// </summary>
        private static readonly object FileLock = new object();

        public Task<bool> TryAddErrorLogAsync(Exception exception, string sourceSystem, int threadId = -1, string moreContent = "")
        {
            return Task.Run(() =>
            {
                return TryAddErrorLog(exception, sourceSystem, threadId, moreContent);
            });
        }
        public bool TryAddErrorLog(Exception exception, string sourceSystem, int threadId = -1, string moreContent = "")
        {
            try
            {
                if (!Directory.Exists(LogDirectory))
                {
                    Directory.CreateDirectory(LogDirectory);
                }
                // The date is taken at call time, so entries written after local midnight go to a
                // new file.
                var filePath = Path.Combine(LogDirectory, $"{DateTime.Today:yyyy-MM-dd}.log");
                lock (FileLock)
                {
                    if (!File.Exists(filePath))
                    {
                        // Disposing releases the handle that File.Create returns before the
                        // appends below open the file again.
                        File.Create(filePath).Dispose();
                    }
                    // Each field is a separate append that opens and closes the file; the lock keeps
                    // entries from concurrent callers in this process together.
                    File.AppendAllText(filePath, "===========================" + Environment.NewLine);
                    File.AppendAllText(filePath, $"threadId:{threadId}" + Environment.NewLine);
                    File.AppendAllText(filePath, "sourceSystem:" + sourceSystem + Environment.NewLine);
                    // A null exception throws here, after the separator and two lines are already
                    // written, and the method returns false.
                    File.AppendAllText(filePath, "Message:" + exception.Message + Environment.NewLine);
                    File.AppendAllText(filePath, "moreContent:" + moreContent + Environment.NewLine);
                    File.AppendAllText(filePath, "StackTrace:" + exception.StackTrace + Environment.NewLine);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public Task<bool> TryAddErrorLogAsync(string type, string title, string content, string sourceSystem, int threadId = -1)
        {
            return Task.Run(() =>
            {
                return TryAddErrorLog(type, title, content, sourceSystem, threadId);
            });

        }
        /// <summary>
        /// Same layout as the exception overload, but with type, title and content lines in place
        /// of message, extra text and stack trace.
        /// </summary>
        public bool TryAddErrorLog(string type, string title, string content, string sourceSystem, int threadId = -1)
        {
            try
            {
                if (!Directory.Exists(LogDirectory))
                {
                    Directory.CreateDirectory(LogDirectory);
                }
                var filePath = Path.Combine(LogDirectory, $"{DateTime.Today:yyyy-MM-dd}.log");
                lock (FileLock)
                {
                    if (!File.Exists(filePath))
                    {
                        File.Create(filePath).Dispose();
                    }
                    File.AppendAllText(filePath, "===========================" + Environment.NewLine);
                    File.AppendAllText(filePath, $"threadId:{threadId}" + Environment.NewLine);
                    File.AppendAllText(filePath, "sourceSystem:" + sourceSystem + Environment.NewLine);
                    File.AppendAllText(filePath, "type:" + type + Environment.NewLine);
                    File.AppendAllText(filePath, "title:" + title + Environment.NewLine);
                    File.AppendAllText(filePath, "content:" + content + Environment.NewLine);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 日志目录
        /// </summary>
        public string LogDirectory { get; set; } = Path.Combine(Directory.GetCurrentDirectory(), "Log");
    }
}
