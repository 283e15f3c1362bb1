/*
 * Downloads one remote file into a local folder and exposes its state as change-notifying
 * properties for binding. Update resolves the URL, looking it up by FileId first when one is set,
 * then picks a local file name by LocalFileNameMode and downloads through HttpFileDownloader, with
 * or without the cache. It moves UpdatingStatus from NotStarted through Downloading to Done, or to
 * DownloadError before rethrowing. Until Done, LocalFileFullName returns the FileHolder
 * placeholder, and the extension-based type flags report empty or false. UpdateAsync runs the same
 * Update on the thread pool.
 */
using BaseExtensions;
using Music.HttpClient2.File;
using Music.Http2;
using PropertyChanged;
using System;
using System.IO;
using System.Threading.Tasks;
using WpfFrame;

namespace Music.Async
{
	/// <summary>
	/// 文件异步获取类
	/// 通过FildId(优先级高)或者FileUrl来下载文件
	/// 下载完成之前通过Holder来替换文件路径
	/// </summary>
	public class FileAsyncDownloader : NotificationObject
	{
		private readonly Guid _guid = Guid.NewGuid();
		/// <summary>
		/// Guards reads and writes of _updatingStatus, and is held while the properties that depend
		/// on the status raise their notifications.
		/// </summary>
		private readonly object _statusLock = new object();

        private bool _canDebug;

        public bool CanDebug
        {
            get
            {
                return _canDebug;
            }
            set
            {
                if (_canDebug == value) return;
                 _canDebug = value;
                    OnPropertyChanged("CanDebug");
            }
        }

		/// <summary>
		/// Static fallback folder shared by every instance; GetSavePath uses it only when SavePath
		/// is blank.
		/// </summary>
		public static string DefaultSavePath { get; set; }

        private string _savePath;

		/// <summary>
		/// 保存路径，未设置时使用默认保存路径
		/// </summary>
		public string SavePath
		{
			get { return _savePath; }
			set
			{
				if (string.Equals(_savePath, value, StringComparison.Ordinal)) return;
				_savePath = value;
				OnPropertyChanged("SavePath");
			}
		}


        private string _fileId;

		/// <summary>
		/// 文件服务器Id , 通常后台使用的文件标记
		/// </summary>
		public string FileId
		{
			get { return _fileId; }
			set
			{
				if (string.Equals(_fileId, value, StringComparison.Ordinal)) return;
				_fileId = value;
				OnPropertyChanged("FileId");
			}
		}


		/// <summary>
		/// Computed from FileUrl, so its change notification comes from the FileUrl setter.
		/// </summary>
		[DoNotCheckEquality]
		public bool HasFileUrl { get { return !string.IsNullOrWhiteSpace(FileUrl); } }

		/// <summary>
		/// 给url 的话就不用提供 fileid
		/// </summary>
		string _fileUrl;
		/// <summary>
		/// 文件下载路径url. 在赋值时会重置下载状态
		/// 从FileInfo中来也会使本字段更新.
		/// </summary>
		public string FileUrl
		{
			get { return _fileUrl; }
			set
			{
				// Only a different URL resets the status, so assigning the same URL keeps a Done
				// download.
				if (_fileUrl != value)
				{
					UpdatingStatus = UpdatingStatus.NotStarted;
					if (!string.IsNullOrWhiteSpace(LocalFileFullName))
						LocalFileFullName = string.Empty;
				}

				_fileUrl = value;
				// These notifications are raised on every assignment, even an unchanged one,
				// because all of these properties derive from the URL.
				OnPropertyChanged("CurFileExtensionName");
				OnPropertyChanged("IsImage");
				OnPropertyChanged("IsScore");
				OnPropertyChanged("IsAudio");
				OnPropertyChanged("IsVideo");
				OnPropertyChanged("IsWhiteBoard");
				OnPropertyChanged("HasFileUrl");
				OnPropertyChanged("FileUrl");
			}
		}

        private string _originName;
		public string OriginName
		{
			get { return _originName; }
			set
			{
				if (string.Equals(_originName, value, StringComparison.Ordinal)) return;
				_originName = value;

				OnPropertyChanged("OriginName");
			}
		}

        private string _correctMd5;

		/// <summary>
		/// 标准md5. 如果未提供文件时.则由此字段保存校正md5
		/// 从FileInfo获取文件后,也会更新本字段
		/// </summary>
		public string CorrectMd5
		{
			get { return _correctMd5; }
			set
			{
				if (string.Equals(_correctMd5, value, StringComparison.Ordinal)) return;

				_correctMd5 = value;
				OnPropertyChanged("CorrectMd5");
			}
		}

        /// <summary>
        /// Defaults to UrlMd5, the enum's zero value.
        /// </summary>
        private LocalFileNameModes _localFileNameMode;
		public LocalFileNameModes LocalFileNameMode
		{
			get { return _localFileNameMode; }
			set
			{
				if (_localFileNameMode == value) return;
				_localFileNameMode = value;
				OnPropertyChanged("LocalFileNameMode");
			}
		}


		string _localFileFullName;
		/// <summary>
		/// 本地文件保存名--在 Update 中,更新
		/// </summary>
		public string LocalFileFullName
		{
			// While not Done, callers see the placeholder path, so a binding can show it during
			// the download.
			get { return UpdatingStatus == UpdatingStatus.Done ? _localFileFullName : FileHolder; }
			private set
			{
				if (string.Equals(_localFileFullName, value, StringComparison.Ordinal)) return;
				_localFileFullName = value;
				OnPropertyChanged("LocalFileFullName");
			}
		}

        private string _fileHolder;
		public string FileHolder
		{
			get { return _fileHolder; }
			set
			{
				if (string.Equals(_fileHolder, value, StringComparison.Ordinal)) return;
				_fileHolder = value;
				// LocalFileFullName is notified too, because its getter returns this value until
				// the status is Done.
				OnPropertyChanged("LocalFileFullName");
				OnPropertyChanged("FileHolder");
			}
		}

		UpdatingStatus _updatingStatus;
		public UpdatingStatus UpdatingStatus
		{
			get { lock (_statusLock) { return _updatingStatus; } }
			private set
			{
				// The equality check runs outside the lock, and only the write and the dependent
				// notifications run inside it.
				if (_updatingStatus == value) return;
				lock (_statusLock)
				{
					_updatingStatus = value;
					OnPropertyChanged("LocalFileFullName");
					OnPropertyChanged("CurFileExtensionName");
					OnPropertyChanged("IsImage");
					OnPropertyChanged("IsScore");
					OnPropertyChanged("IsAudio");
					OnPropertyChanged("IsVideo");
					OnPropertyChanged("IsWhiteBoard");
				}
				OnPropertyChanged("UpdatingStatus");
			}
		}

		/// <summary>
		/// Static, so the choice applies to every instance; it defaults to true.
		/// </summary>
		public static bool UseCache { get; set; } = true;

		/// <summary>
		/// 异步更新文件
		/// </summary>

		public Task<string> UpdateAsync() => Task.Run(Update);

		/// <summary>
		/// 调用此函数必须指定FileId或者FileUrl
		/// </summary>
		/// <returns></returns>
		public string Update()
		{
			// Resetting first makes LocalFileFullName return the holder for the whole run.
			UpdatingStatus = UpdatingStatus.NotStarted;
			string fileUrl;

			try
			{
				// 使用FileId 获取文件信息
				if (!string.IsNullOrWhiteSpace(FileId))
				{
					// FileId takes precedence: the looked-up info overwrites CorrectMd5, FileUrl
					// and OriginName, and a changed FileUrl resets the status again.
					Music.HttpClient2.File.FileInfo fileInfo = FileClient.Default.GetFileInfo(FileId);
					CorrectMd5 = fileInfo.Hash;
					FileUrl = fileInfo.Url;
					OriginName = fileInfo.OriginName;
				}

				// 必须要确保文件url有效 --------
				if (string.IsNullOrWhiteSpace(FileUrl))
				{
					// Thrown inside the try, so the catch marks DownloadError before the exception
					// leaves.
					throw new ApplicationException("没有指定需要下载文件的url,无法开始下载.");
				}

				UpdatingStatus = UpdatingStatus.Downloading;

				// Throws when no folder is set; that also ends in DownloadError.
				string savePath = GetSavePath();
				string localFileName;
				switch (LocalFileNameMode)
				{
					case LocalFileNameModes.UrlMd5:
						localFileName = $"{Md5.GetMd5(FileUrl)}.{GetCurFileExtensionName()}";
						break;
					case LocalFileNameModes.OriginName:
						localFileName = OriginName;
						// OriginName is used as given, so a name such as "..\x" that resolves
						// outside savePath is rejected before any download.
						EnsureInsideFolder(savePath, localFileName);
						break;
					default:
						throw new InvalidDataException("无法识别的 LocalFileNameMode");
				}

				if (UseCache)
				{
					// The returned path becomes visible through LocalFileFullName only once the
					// status is set to Done below.
					LocalFileFullName = HttpFileDownloader.HttpDownloadWithCache(savePath, localFileName, FileUrl, CorrectMd5);
				}
				else
				{
					LocalFileFullName = HttpFileDownloader.HttpDownload(savePath, localFileName, FileUrl, CorrectMd5);
				}

				UpdatingStatus = UpdatingStatus.Done;
				// Read after Done, so the real path is returned, not the holder.
				fileUrl = LocalFileFullName;
			}
			catch (Exception)
			{
				// Any failure, including a missing URL or folder, leaves DownloadError; a bare
				// throw keeps the original stack.
				UpdatingStatus = UpdatingStatus.DownloadError;

				throw;
			}

			return fileUrl;
		}


		/// <summary>
		/// 计算需要保存的路径
		/// </summary>
		/// <returns></returns>
		private string GetSavePath()
		{
			string savePath;
			// The instance SavePath wins over the static default, and whitespace-only values count
			// as unset.
			if (!string.IsNullOrWhiteSpace(SavePath))
			{
				savePath = SavePath;
			}
			else if (!string.IsNullOrWhiteSpace(DefaultSavePath))
			{
				savePath = DefaultSavePath;
			}
			else
			{
				throw new ApplicationException("未设置保存路径,无法下载.");
			}

			return savePath;
		}

		/// <summary>
		/// 确认文件名组合后仍位于保存路径之内
		/// </summary>
		private static void EnsureInsideFolder(string folder, string fileName)
		{
			// A null or empty name is left unchecked here.
			if (string.IsNullOrEmpty(fileName)) return;

			// Trimming and appending one separator means folder "C:\a" does not accept "C:\ab\x"
			// as inside.
			string baseFull = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			// GetFullPath collapses ".." segments, and an absolute fileName replaces the folder in
			// Combine, so both cases are caught by the prefix test.
			string fileFull = Path.GetFullPath(Path.Combine(folder, fileName));
			if (!fileFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
			{
				throw new InvalidDataException("文件名超出保存路径,无法下载.");
			}
		}
		#region 使用 FileUrl 获取 资源类型
		/// <summary>
		/// 获取文件类型
		/// 返回小写后缀 如jpg png bmp gif
		/// </summary>
		public string CurFileExtensionName
		{
			// Empty until Done, so every Is* flag below is false during a download or after an
			// error.
			get { return UpdatingStatus == UpdatingStatus.Done ? GetCurFileExtensionName() : string.Empty; }

		}

		/// <summary>
		/// 自定义文件后缀名获取方式
		/// </summary>
		/// <returns></returns>
		protected virtual string GetCurFileExtensionName()
		{
			// Update also calls this for the UrlMd5 file name, so an override changes how files
			// are named on disk as well.
			if (string.IsNullOrWhiteSpace(FileUrl)) return string.Empty;

			if (!Path.HasExtension(FileUrl)) return string.Empty;

			return Path.GetExtension(FileUrl).TrimStart('.').ToLower();
		}


		public bool IsImage
		{
			get
			{
				// Compared against lowercase names; "jpeg" and "jpg" both count.
				string extensionName = CurFileExtensionName.ToLower();

				bool isImage = extensionName == "png"
								|| extensionName == "jpeg"
								|| extensionName == "jpg"
								|| extensionName == "bmp"
								|| extensionName == "gif"
								;
				return isImage;
			}
		}



		public bool IsScore
		{
			get
			{
				string extensionName = CurFileExtensionName.ToLower();

				// Score files are recognised only by these three extensions.
				bool isScore = extensionName == "xml"
								|| extensionName == "staff"
								|| extensionName == "musicxml"
								;
				return isScore;
			}
		}

		public bool IsAudio
		{
			get
			{
				string extensionName = CurFileExtensionName.ToLower();

				// Only wav and mp3 count as audio.
				bool isAudio = extensionName == "wav"
								|| extensionName == "mp3"
								;
				return isAudio;
			}
		}

		public bool IsVideo
		{
			get
			{
				string extensionName = CurFileExtensionName.ToLower();

				// Compared by extension only; the file's contents are never inspected.
				bool isVideo = extensionName == "wmv"
								|| extensionName == "avi"
								|| extensionName == "mp4"
								|| extensionName == "mkv"
								|| extensionName == "mpg"
								|| extensionName == "mpeg"
								;
				return isVideo;
			}
		}
		public bool IsWhiteBoard
		{
			get
			{
				string extensionName = CurFileExtensionName.ToLower();

				// Whiteboard files use the single extension "wb".
				bool isWb = extensionName == "wb"
								;
				return isWb;
			}
		}

		#endregion

		/// <summary>
		/// 使用本地已有的文件
		/// </summary>
		/// <param name="localFileFullName"></param>
		public void UseLocalFile(string localFileFullName)
		{
			// Setting FileUrl first lets its setter reset the status for a new path; Done is set
			// last so LocalFileFullName returns this path instead of the holder.
			FileUrl = localFileFullName;
			LocalFileFullName = localFileFullName;

			UpdatingStatus = UpdatingStatus.Done;
		}

	}

}
