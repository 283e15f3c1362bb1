/*
 * Downloads a list of file ids into one save directory and tracks progress for binding.
 * StartDownload resets the counter and the results, then DownloadAllFileAsync runs every id on the
 * thread pool through ordered PLINQ. Each DownloadFileAsync looks up the file info, downloads the
 * file and increments the shared counter under a lock. Cancel only sets a flag that each download
 * checks between its steps, so work in progress finishes its current step and later ids return
 * empty strings. Paths are published in DownloadedFileName only when no cancel happened.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Music.HttpClient2.File;
using Music.Http2;
using WpfFrame;
using WpfFrame.Commands;

namespace MimeNo.MainCore.ViewModel
{
    public class DownloaderViewModel : NotificationObject
    {
        /// <summary>
        /// 已下载完成的文件路径
        /// </summary>
        public List<string> DownloadedFileName { get; } = new List<string>();

        private readonly string _savePath;

        public DownloaderViewModel(string savePath, List<string> fileIdList)
        {
            _savePath = savePath;
            FileIdList = fileIdList;
            CancelCommand = new DelegateCommand(Cancel);
        }

        /// <summary>
        /// 全部文件ID列表
        /// </summary>
        private List<string> _fileIdList;
        public List<string> FileIdList
        {
            get { return _fileIdList; }
            set
            {
                if (Equals(FileIdList, value)) return;
                _fileIdList = value;
                OnPropertyChanged("FileIdList");
            }
        }

        /// <summary>
        /// Guards DownloadCount because parallel downloads increment it from several threads;
        /// without the lock an increment could be lost.
        /// </summary>
        private readonly object _downloadCountLockObject = new object();

        private int _downloadCount;
        /// <summary>
        /// 已下载文件数
        /// </summary>
        public int DownloadCount
        {
            get { return _downloadCount; }
            set
            {
                if (_downloadCount == value) return;
                _downloadCount = value;
                OnPropertyChanged("DownloadCount");
            }
        }

        /// <summary>
        /// 重置计数器
        /// </summary>
        private void ResetDownloadCount()
        {
            lock (_downloadCountLockObject)
            {
                DownloadCount = 0;
            }
        }

        /// <summary>
        /// 增加计数器
        /// </summary>
        private void AddDownloadCount()
        {
            lock (_downloadCountLockObject)
            {
                DownloadCount++;
            }
        }

        private DelegateCommand _cancelCommand;
        /// <summary>
        /// 取消下载命令
        /// </summary>
        public DelegateCommand CancelCommand
        {
            get { return _cancelCommand; }
            set
            {
                if (Equals(_cancelCommand, value)) return;
                _cancelCommand = value;
                OnPropertyChanged("CancelCommand");
            }
        }

        /// <summary>
        /// Set by Cancel and read by every in-flight download between its awaits.
        /// </summary>
        private bool _isCanceled;

        /// <summary>
        /// 列表间下载状态
        /// </summary>
        private bool _isDownloading;
        public bool IsDownloading
        {
            get { return _isDownloading; }
            private set
            {
                if (_isDownloading == value) return;
                _isDownloading = value;
                OnPropertyChanged("IsDownloading");
            }
        }

        public async Task StartDownload()
        {
            _isCanceled = false;
            ResetDownloadCount();
            // Previous results are cleared first, so a rerun never mixes old paths with new ones.
            DownloadedFileName.Clear(); //清空下载文件路径列表
            IsDownloading = true;

            try
            {
                List<string> downloadedFilePath = await DownloadAllFileAsync(_savePath, FileIdList);
                // A cancel during the run discards all returned paths, including those that
                // finished before it.
                if (!_isCanceled)
                {
                    DownloadedFileName.AddRange(downloadedFilePath);
                }
            }
            catch (Exception)
            {
                // On failure the counter is zeroed before rethrowing, so progress does not show a
                // partial count.
                ResetDownloadCount();
                throw;
            }
            finally
            {
                // Runs whether the run completed, was canceled or threw.
                IsDownloading = false;
            }
        }

        /// <summary>
        /// 取消下载
        /// </summary>
        public void Cancel()
        {
            _isCanceled = true;
            // Only flags the cancel; StartDownload's finally also clears IsDownloading when the
            // run ends.
            IsDownloading = false;
        }

        /// <summary>
        /// 下载指定列表文件
        /// </summary>
        /// <param name="savePath">下载目录</param>
        /// <param name="fileIdList">文件ID列表</param>
        /// <returns>下载的文件路径列表</returns>
        private Task<List<string>> DownloadAllFileAsync(string savePath, List<string> fileIdList)
        {
            // AsOrdered keeps results in FileIdList order; each async lambda yields a task whose
            // Result is waited on inside Task.Run, so the returned task completes only after every
            // file is done.
            return Task.Run(() => fileIdList.AsParallel().AsOrdered().Select(async fileId => await DownloadFileAsync(savePath, fileId)).Select(t => t.Result).ToList());
        }

        /// <summary>
        /// 根据ID下载文件
        /// </summary>
        /// <param name="savePath">下载目录</param>
        /// <param name="fileId">文件ID</param>
        /// <returns>文件路径</returns>
        private async Task<string> DownloadFileAsync(string savePath, string fileId)
        {
            //如果已经取消,则不执行
            if (_isCanceled) return string.Empty;
            // A blank id throws here, which fails the whole batch through the waited Result.
            if (string.IsNullOrWhiteSpace(fileId)) throw new ArgumentException("文件ID不能为空", "fileId");
            
            Music.HttpClient2.File.FileInfo info = await FileClient.Default.GetFileInfoWithCacheAsync(fileId);

            //如果已经取消,则不执行
            if (_isCanceled) return string.Empty;
            
            // Both the info lookup and the download go through caching helpers; the hash from the
            // info is passed along with the original name and the URL.
            string filePath = await HttpFileDownloader.HttpDownloadWithCacheAsync(savePath, info.OriginName, info.Url, info.Hash, "", 30000);

            //如果已经取消,则不执行
            if (_isCanceled) return string.Empty;
            
            // Counted only when the run was not canceled and the download has returned a path.
            AddDownloadCount();
            return filePath;
        }
    }
}
