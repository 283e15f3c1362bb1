/*
 * Turns file IDs into file metadata and downloads, and uploads local files, against the addresses
 * held in ServiceUrls. Metadata lookups go through a static dictionary shared by every FileClient
 * instance, so a file ID fetched once is not requested again in the process. A download first
 * resolves that metadata, then hands its name, URL and hash to HttpFileDownloader. Each Async
 * method only runs its synchronous twin with Task.Run. UploadFile needs UploadUrl set before it is
 * called.
 */
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Music.Common2;
using Music.Http2;

namespace Music.HttpClient2.File
{
    public class FileClient
    {
        /// <summary>
        /// Static and keyed by file ID alone, so instances built with different ServiceUrls share
        /// entries; nothing in this class removes an entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, FileInfo> FileInfoCache = new ConcurrentDictionary<string, FileInfo>();

        private readonly ServiceUrls _serviceUrls;
        private readonly TokenBox _tokenBox;

        /// <summary>
        /// Path appended as given to ServiceAddress by UploadFile; if it is left blank, UploadFile
        /// throws ApplicationException before sending anything.
        /// </summary>
        public string UploadUrl { get; set; }

        public static FileClient Default { get; } = new FileClient(ServiceUrls.Default, TokenBox.Default);

        public FileClient(ServiceUrls serviceUrls, TokenBox tokenBox)
        {
            _serviceUrls = serviceUrls;
            _tokenBox = tokenBox;
        }

        public Task<string> DownloadWithCacheByFileIdAsync(string fileId, string savePath)
        {
            return Task.Run<string>(() => DownloadWithCacheByFileId(fileId, savePath));
        }

        public string DownloadWithCacheByFileId(string fileId, string savePath)
        {
            var fileInfo = GetFileInfoWithCache(fileId);

            return HttpFileDownloader.HttpDownloadWithCache(
                savePath: savePath,
                fileName: fileInfo.OriginName,
                url: fileInfo.Url,
                correctMd5: fileInfo.Hash);
        }

        public Task<FileInfo> GetFileInfoWithCacheAsync(string fileId)
        {
            return Task.Run<FileInfo>(() => GetFileInfoWithCache(fileId));
        }

        public FileInfo GetFileInfoWithCache(string fileId)
        {
            FileInfo fileInfo;
            // On a miss the metadata is fetched and then offered with TryAdd; if two threads miss
            // at once, both fetch, the first add is kept, and the other caller returns its own
            // copy.
            if (!FileInfoCache.TryGetValue(fileId, out fileInfo))
            {
                fileInfo = GetFileInfo(fileId);
                FileInfoCache.TryAdd(fileId, fileInfo);
            }

            return fileInfo;
        }

        public Task<FileInfo> GetFileInfoAsync(string fileId)
        {
            return Task.Run<FileInfo>(() => GetFileInfo(fileId));
        }

        public FileInfo GetFileInfo(string fileId)
        {
            return HttpHelper.HttpGet<FileInfo>($"{_serviceUrls.ServiceAddress}/assist/file/{fileId}");
        }

        public Task<string> UploadFileAsync(string fileFullName, string attachName = "", int timeOut = 60000)
        {
            return Task.Run(() => { return UploadFile(fileFullName, attachName, timeOut); });
        }

        public string UploadFile(string fileFullName, string attachName = "", int timeOut = 60000)
        {
            if (string.IsNullOrWhiteSpace(UploadUrl)) throw new System.ApplicationException("UploadUrl 未配置.");

            // A blank attachName sends no query string; otherwise it is appended as given, e.g.
            // UploadUrl "/upload" with attachName "a" posts to ServiceAddress +
            // "/upload?attachName=a".
            return string.IsNullOrWhiteSpace(attachName)
                ? HttpHelper.HttpPostUploadFile($"{_serviceUrls.ServiceAddress}{UploadUrl}", fileFullName, _tokenBox.Token, timeOut: timeOut)
                : HttpHelper.HttpPostUploadFile($"{_serviceUrls.ServiceAddress}{UploadUrl}?attachName={attachName}", fileFullName, _tokenBox.Token, timeOut: timeOut);
        }

       

        public Task<string> UploadFileAndGetFileIdAsync(string fileFullName)
        {
            return Task.Run(() => { return UploadFileAndGetFileId(fileFullName); });
        }

        /// <summary>
        /// Uses the fixed path /assist/file/upload/college instead of UploadUrl and returns the
        /// response text as received.
        /// </summary>
        public string UploadFileAndGetFileId(string fileFullName)
        {
            return HttpHelper.HttpPostUploadFile($"{_serviceUrls.ServiceAddress}/assist/file/upload/college", fileFullName);
        }

        /// <summary>
        /// Same upload, sent to TestServiceAddress and its /file/upload path.
        /// </summary>
        public string UploadFileTest(string fileFullName)
        {
            return HttpHelper.HttpPostUploadFile($"{_serviceUrls.TestServiceAddress}/file/upload", fileFullName);
        }
    }
}
