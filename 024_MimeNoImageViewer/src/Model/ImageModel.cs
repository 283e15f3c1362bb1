/*
 * Holds one entry for the viewer: path, name, extension, loaded bitmap and optional companion
 * audio path. Each setter raises PropertyChanged only when the value really changes, so bindings
 * refresh once per change. Setting FilePath also fills ImgSource through GetBitmapFromFile, so the
 * bitmap follows the path without a separate call.
 */
namespace MimeNo.ImageViewer.Model
{
    using System;
    using System.ComponentModel;
    using System.Windows.Media.Imaging;
    using WpfFrame;

    /// <summary>
    /// 图片模型
    /// </summary>
    [Serializable]
    public class ImageModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts empty rather than null, so the first real path always counts as a change and
        /// triggers the bitmap load.
        /// </summary>
        private string _filePath = string.Empty;
        private string _fileName;
        private BitmapImage _imgsource;
        private string _strExtension;
        private bool _bHasAudio;
        private string _strAudioPath;

        /// <summary>
        /// 属性改变事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 属性改变函数
        /// </summary>
        /// <param name="strChangedInfo">属性名</param>
        public void NotifyPropertyChanged(string strChangedInfo)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(strChangedInfo));
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string FilePath
        {
            get => _filePath;
            set
            {
                // Ordinal comparison treats a change of letter case as a new path, which notifies
                // and loads the bitmap again.
                if (string.Equals(_filePath, value, StringComparison.Ordinal))
                {
                    return;
                }

                _filePath = value;
                this.NotifyPropertyChanged("FilePath");

                // A null, empty or whitespace path is stored and announced, but ImgSource keeps
                // whatever bitmap it held before.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    this.ImgSource = value.GetBitmapFromFile();
                }
            }
        }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName
        {
            get => _fileName;
            set
            {
                if (string.Equals(_fileName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _fileName = value;
                this.NotifyPropertyChanged("FileName");
            }
        }

        /// <summary>
        /// 文件源
        /// </summary> 
        public BitmapImage ImgSource
        {
            get => _imgsource;
            set
            {
                // Assigning the same instance again raises no event.
                if (Equals(_imgsource, value))
                {
                    return;
                }

                _imgsource = value;
                this.NotifyPropertyChanged("ImgSource");
            }
        }

        /// <summary>
        /// 拓展名
        /// </summary>
        public string Extension
        {
            get => this._strExtension;
            set
            {
                if (string.Equals(this._strExtension, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._strExtension = value;
                this.NotifyPropertyChanged("Extension");
            }
        }

        /// <summary>
        /// 是否有音频
        /// </summary>
        public bool HasAudio
        {
            get => _bHasAudio;
            set
            {
                // Setting the same flag twice notifies only once; AddImages sets it together with
                // AudioPath when a .wav exists.
                if (_bHasAudio == value)
                {
                    return;
                }

                _bHasAudio = value;
                this.NotifyPropertyChanged("HasAudio");
            }
        }

        /// <summary>
        /// 音频路径
        /// </summary>
        public string AudioPath
        {
            get => _strAudioPath;
            set
            {
                // Like the other string properties, the audio path is compared by exact
                // characters, so only a real text change notifies.
                if (string.Equals(_strAudioPath, value, StringComparison.Ordinal))
                {
                    return;
                }

                _strAudioPath = value;
                this.NotifyPropertyChanged("AudioPath");
            }
        }
    }
}
