/*
 * Downloads files over HTTP either to disk or into a byte array, with an optional MD5 check and a
 * cached variant. HttpDownloadWithCache first claims the URL in DownloadingUrl so only one caller
 * per URL proceeds at a time. It then reuses an existing file when DownloadCache or a fresh hash
 * vouches for it, and otherwise calls HttpDownload. HttpDownload hands HttpHelper.HttpGet a
 * callback that rejects missing, non-OK or JSON responses, streams the body to the target file
 * under SaveFileLock and checks the hash. The Async methods only run the blocking versions on the
 * thread pool.
 */
using BaseExtensions;
using Music.Exceptions;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Music.Http2
{
    public static class HttpFileDownloader
    {
        static bool CanDebug = false;

        /// <summary>
        /// Runs the blocking cached download on a pool thread; while another call holds the same
        /// URL, this thread stays busy in the spin loop.
        /// </summary>
        public static Task<string> HttpDownloadWithCacheAsync(string savePath, string fileName, string url, string correctMd5 = "", string token = "", int timeout = 30000)
        {
            return Task.Run(() =>
            {
                return HttpDownloadWithCache(savePath, fileName, url, correctMd5, token, timeout);
            });
        }

        /// <summary>
        /// URLs currently being fetched by HttpDownloadWithCache. A URL appears at most once,
        /// because it is added only after checking it is absent, and it is removed in the finally
        /// block.
        /// </summary>
        private static readonly List<string> DownloadingUrl = new List<string>();

        /// <summary>
        /// Remembers the path produced for a URL and expected MD5, so a later call with the same
        /// three values can skip hashing the file.
        /// </summary>
        private class CacheItem
        {
            public string Url { get; set; }
            public string FileName { get; set; }
            public string FileMd5 { get; set; }

        }

        /// <summary>
        /// Entries are only ever added and live in memory for the life of the process.
        /// </summary>
        private static readonly List<CacheItem> DownloadCache = new List<CacheItem>();
        public static string HttpDownloadWithCache(string savePath, string fileName, string url, string correctMd5 = "",
            string token = "", int timeout = 30000)
        {
            // Spin until this call owns the URL. The continue leaves the lock block and so
            // releases the lock before the next check, which lets the current owner reach its
            // finally and remove the URL. Calls for different URLs pass straight through.
            while (true)
            {
                lock (DownloadingUrl)
                {
                    if (DownloadingUrl.Exists(v => v == url))
                    {
                        Thread.Sleep(0);
                        continue;
                    }
                    else
                    {
                        DownloadingUrl.Add(url);
                        break;
                    }
                }
            }
            try
            {


                if (string.IsNullOrWhiteSpace(fileName))
                {
                    fileName = Path.GetFileName(url);
                }
                var fullFileName = Path.Combine(savePath, fileName);
                // Missing file: download it and record it. HttpDownload throws instead of
                // returning when the hash fails, so only verified or unchecked files get recorded.
                if (!File.Exists(fullFileName))
                {
                    fullFileName = HttpDownload(savePath, fileName, url, correctMd5, token, timeout);
                    lock (DownloadCache)
                    {
                        DownloadCache.Add(new CacheItem() { Url = url, FileMd5 = correctMd5, FileName = fullFileName });
                    }

                    return fullFileName;
                }
                lock (DownloadCache)
                {
                    // An exact match on url, full path and MD5 returns the existing file without
                    // reading it again.
                    if (DownloadCache.Exists(v => v.Url == url && v.FileName == fullFileName && v.FileMd5 == correctMd5))
                    {
                        return fullFileName;
                    }
                }
                // With an expected MD5, the file on disk is hashed case-insensitively and
                // downloaded again only on a mismatch, and the result is recorded either way.
                // Without an expected MD5, an existing file is returned unchecked.
                if (!string.IsNullOrWhiteSpace(correctMd5))
                {
                    if (BaseExtensions.Md5.GetMd5(new FileInfo(fullFileName)).Equals(correctMd5, StringComparison.OrdinalIgnoreCase) == false)
                    {
                        fullFileName = HttpDownload(savePath, fileName, url, correctMd5, token, timeout);
                    }

                    lock (DownloadCache)
                    {
                        DownloadCache.Add(new CacheItem() { Url = url, FileMd5 = correctMd5, FileName = fullFileName });
                    }
                    return fullFileName;
                }

                return fullFileName;
            }
            finally
            {
                // Releases the URL even when the download throws; otherwise later callers for that
                // URL would spin forever.
                lock (DownloadingUrl)
                {
                    DownloadingUrl.Remove(url);
                }

            }
        }

        public static Task<string> HttpDownloadAsync(string savePath, string fileName, string url, string correctMd5 = "", string token = "", int timeout = 30000)
        {
            return Task.Run(() =>
            {
                return HttpDownload(savePath, fileName, url, correctMd5, token, timeout);
            });
        }

        /// <summary>
        /// 通过http下载文件
        /// </summary>
        /// <param name="savePath">保存的路径</param>
        /// <param name="fileName">保存的文件名</param>
        /// <param name="url">下载地址</param>
        /// <param name="correctMd5">正确的md5值,为空不验证md5</param>
        /// <param name="token">校验只有管理员才能执行的反射接口</param>
        /// <param name="timeout">超时时间,单位为毫秒</param>
        /// <returns></returns>
        public static string HttpDownload(string savePath, string fileName, string url, string correctMd5 = "", string token = "", int timeout = 30000)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                fileName = Path.GetFileName(url);
            }
            if (Directory.Exists(savePath) == false)
            {
                Directory.CreateDirectory(savePath);
            }
            // The callback receives the raw response. Each failure is raised as a
            // FriendlyMessageException with a short generic message plus a detail message holding
            // the url.
            return HttpHelper.HttpGet(url, timeout: timeout, token: token, func: response =>
            {
                if (response == null)
                {
                    throw new FriendlyMessageException("文件下载失败,请稍后再试.", "文件下载异常,服务器没有响应.\r\nurl:" + url + "\r\n");
                }

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new FriendlyMessageException("文件下载失败,请稍后再试.",
                        $"文件下载异常\r\nurl:{url}\r\nhttp回复状态码:{response.StatusCode}");
                }

                // Exact string compare: a JSON reply labelled this way is treated as a server
                // error rather than file content, while other spellings of the same type pass
                // through.
                if (response.ContentType == "application/json;charset=UTF-8")
                {
                    throw new FriendlyMessageException("文件下载失败,请稍后再试.", "文件下载异常\r\nurl:" + url + "\r\nhttp回应内容的类型为:" + response.ContentType);
                }

                using (Stream stream = response.GetResponseStream())
                {
                    if (stream == null)
                    {
                        throw new FriendlyMessageException("文件下载失败,请稍后再试.", "文件下载异常\r\nurl:" + url + "\r\n未能获得数据流");
                    }

                    var buffer = new byte[1024];
                    // The first chunk is read before taking the lock, so only replacing and
                    // writing the file are serialized, and that serialization spans all downloads,
                    // not just one path.
                    var n = stream.Read(buffer, 0, buffer.Length);
                    lock (SaveFileLock)
                    {
                        var saveFileName = Path.Combine(savePath, fileName);
                        // Deleting first and then using FileMode.Create replaces any old file.
                        // FileShare.ReadWrite lets other readers open the file while it is being
                        // written.
                        if (File.Exists(saveFileName))
                        {
                            File.Delete(saveFileName);
                        }
                        using (FileStream fs =
                            new FileStream(saveFileName, FileMode.Create, FileAccess.Write,
                                FileShare.ReadWrite))
                        {
                            while (n > 0)
                            {
                                fs.Write(buffer, 0, n);
                                n = stream.Read(buffer, 0, buffer.Length);
                            }
                        }
                        // The hash is taken from the finished file; a mismatch throws
                        // FileNotFoundException, so the caller gets no path.
                        if (!string.IsNullOrWhiteSpace(correctMd5) && BaseExtensions.Md5
                                .GetMd5(new FileInfo(saveFileName))
                                .Equals(correctMd5, StringComparison.OrdinalIgnoreCase) == false)
                        {
                            throw new FileNotFoundException("文件下载失败");
                        }
                        return saveFileName;
                    }
                }
            });
        }
        private static readonly object SaveFileLock = new object();


        public static byte[] HttpDownloadToByteArray(string url)
        {
            return HttpDownloadToByteArray(url, string.Empty);
        }
        /// <summary>
        /// Same response checks as HttpDownload, but no timeout is passed and the body is returned
        /// in memory instead of saved.
        /// </summary>
        public static byte[] HttpDownloadToByteArray(string url, string token)
        {
            return HttpHelper.HttpGet(url, token: token, func: response =>
            {
                if (response == null)
                {
                    throw new FriendlyMessageException("文件下载失败,请稍后再试.", "文件下载异常,服务器没有响应.\r\nurl:" + url + "\r\n");
                }

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    throw new FriendlyMessageException("文件下载失败,请稍后再试.",
                        $"文件下载异常\r\nurl:{url}\r\nhttp回复状态码:{response.StatusCode}");
                }

                if (response.ContentType == "application/json;charset=UTF-8")
                {
                    throw new FriendlyMessageException("文件下载失败,请稍后再试.", "文件下载异常\r\nurl:" + url + "\r\nhttp回应内容的类型为:" + response.ContentType);
                }

                using (Stream stream = response.GetResponseStream())
                {
                    if (stream == null)
                    {
                        throw new FriendlyMessageException("文件下载失败,请稍后再试.", "文件下载异常\r\nurl:" + url + "\r\n未能获得数据流");
                    }

                    // Each read reuses buffer, so Take(n).ToArray() copies only the n valid bytes;
                    // storing buffer itself would leave every entry showing the last read. For
                    // example, reads of 512, 512 and 276 bytes flatten into one 1300-byte array.
                    var buffer = new byte[512];
                    List<byte[]> dataList = new List<byte[]>();
                    int n;
                    while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        dataList.Add(buffer.Take(n).ToArray());
                    }

                    return dataList.SelectMany(v => v).ToArray();
                }
            });
        }
    }
}
