/*
 * Shows the images of one folder, or a single image file, and plays a same-named .wav file that
 * sits beside an image. Navigation passes a "Folder" parameter to OnNavigatedTo, which calls
 * OpenFolder. OpenFolder refills Images, using AddImages to build one ImageModel per supported
 * file, and selects the first entry as CurrentImage. The control is its own DataContext, so
 * bindings reach Images, CurrentImage and both commands directly. Playing a file, changing
 * CurrentImage and unloading all stop the current sound first, and unloading also clears the list
 * and replaces the player.
 */
namespace MimeNo.ImageViewer
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows.Controls;
    using global::MimeNo.ImageViewer.Model;
    using Music.Audio2;
    using Prism.Regions;
    using WpfFrame;
    using WpfFrame.Commands;

    /// <summary>
    /// ImageViewer.xaml 的交互逻辑
    /// 目录图片终端
    /// </summary>
    [RegionMemberLifetime(KeepAlive = false)]
    public partial class ImageViewer : UserControl, INotifyPropertyChanged, INavigationAware
    {
        /// <summary>
        /// Compared against lower-cased extensions, so ".PNG" and ".png" both match; entries must
        /// stay lower case.
        /// </summary>
        private static readonly string[] SupportedExtensionsList = { ".png", ".jpg", ".jpeg", ".bmp", ".gif", ".tif", ".tiff" };
        /// <summary>
        /// Lazy, so the player is only created on first use. Dispose releases it and starts a new
        /// Lazy, so a reused view can play again.
        /// </summary>
        private Lazy<WaveEventPlayer> _wavePlayer = new Lazy<WaveEventPlayer>(() => new WaveEventPlayer());
        private ObservableCollection<ImageModel> _images = new ObservableCollection<ImageModel>();
        /// <summary>
        /// Remembers the last folder opened, so OpenFolder can skip a repeated request; Dispose
        /// sets it to null so any later folder reloads.
        /// </summary>
        private string _currentFolder = string.Empty;
        private DelegateCommand _unLoadedCommand;
        private DelegateCommand<string> _playCommand;
        private ImageModel _curImage;

        /// <summary>
        /// 构造函数
        /// </summary>
        public ImageViewer()
        {
            this.InitializeComponent();

            // Binding to itself lets the XAML bind straight to this control's properties and
            // commands.
            this.DataContext = this;

            this.UnLoadedCommand = new DelegateCommand(this.Unload);
            this.PlayCommand = new DelegateCommand<string>(this.Play);
        }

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
        /// 资源回收
        /// </summary>
        public DelegateCommand UnLoadedCommand
        {
            get => _unLoadedCommand;
            private set
            {
                if (Equals(_unLoadedCommand, value))
                {
                    return;
                }

                _unLoadedCommand = value;
                this.NotifyPropertyChanged("UnLoadedCommand");
            }
        }

        /// <summary>
        /// 播放事件
        /// </summary>
        public DelegateCommand<string> PlayCommand
        {
            get => _playCommand;
            private set
            {
                if (Equals(this.PlayCommand, value))
                {
                    return;
                }

                _playCommand = value;
                this.NotifyPropertyChanged("PlayCommand");
            }
        }

        /// <summary>
        /// 图片
        /// </summary>
        public ImageModel CurrentImage
        {
            get => _curImage;
            set
            {
                if (Equals(_curImage, value))
                {
                    return;
                }

                _curImage = value;

                // Leaving an image silences audio that was started for the previous one. Reading
                // the Lazy's Value here creates the player on the first selection even if nothing
                // is ever played.
                this.StopAudio();

                this.NotifyPropertyChanged("CurrentImage");
            }
        }

        /// <summary>
        /// 图像集合
        /// </summary>
        public ObservableCollection<ImageModel> Images
        {
            get => _images;

            set
            {
                if (Equals(this.Images, value))
                {
                    return;
                }

                _images = value;
                this.NotifyPropertyChanged("Images");
            }
        }

        /// <summary>
        /// 资源回收方法
        /// </summary>
        private void Unload()
        {
            // Runs from UnLoadedCommand, so resources are freed when the view unloads rather than
            // when it is garbage-collected.
            this.Dispose();
        }

        /// <summary>
        /// 播放
        /// </summary>
        /// <param name="strAudioFile">音频文件</param>
        private void Play(string strAudioFile)
        {
            // Stopping comes before the existence check, so a missing file still silences the old
            // sound.
            this.StopAudio();

            if (!File.Exists(strAudioFile))
            {
                return;
            }

            // The path is set before Play because the player plays whatever AudioFile holds at
            // that moment.
            this._wavePlayer.Value.AudioFile = strAudioFile;
            this._wavePlayer.Value.Play();
        }

        /// <summary>
        /// 停止播放
        /// </summary>
        private void StopAudio()
        {
            this._wavePlayer?.Value.Stop();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        private void Dispose()
        {
            // Resetting the folder means reopening the same folder afterwards is not skipped by
            // OpenFolder's repeat check.
            this._currentFolder = null;
            // Going through the property rather than the field also stops audio and notifies the
            // binding.
            this.CurrentImage = null;
            this.Images.Clear();

            if (this._wavePlayer != null)
            {
                this._wavePlayer.Value.Dispose();
                // A fresh player for a reused view that plays again after being unloaded.
                this._wavePlayer = new Lazy<WaveEventPlayer>(() => new WaveEventPlayer());
            }
        }

        /// <summary>
        /// 打开目录
        /// </summary>
        /// <param name="folder">目录名字</param>
        public void OpenFolder(string folder)
        {
            if (string.IsNullOrWhiteSpace(folder))
            {
                return;
            }

            // Case is ignored so that "C:\Pics" and "c:\pics" count as the same folder and the
            // list is not rebuilt.
            if (string.Equals(folder, this._currentFolder, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            this._currentFolder = folder;

            // Cleared before the existence checks, so a path that is neither a directory nor a
            // file leaves an empty list while still becoming _currentFolder.
            this.Images.Clear();

            if (Directory.Exists(folder))
            {
                this.AddImages(folder);
            }
            else if (File.Exists(folder))
            {
                // A single file is taken as given, without an extension filter or audio lookup,
                // unlike the folder path.
                var img = new ImageModel
                {
                    FilePath = folder,
                    FileName = Path.GetFileName(folder),
                    Extension = Path.GetExtension(folder)
                };

                this.Images.Add(img);
            }

            // CurrentImage is only changed when something was found; with an empty result the
            // previous selection object stays set.
            if (this.Images.Count > 0)
            {
                this.CurrentImage = this.Images[0];
            }
        }

        /// <summary>
        /// 添加图片
        /// </summary>
        /// <param name="directoryFullName">目录</param>
        private void AddImages(string directoryFullName)
        {
            if (string.IsNullOrWhiteSpace(directoryFullName) || !Directory.Exists(directoryFullName))
            {
                return;
            }

            // Only the folder's top level is read. AsOrdered keeps the GetFiles order, and the
            // loop body runs on the calling thread, so Images is never changed from another
            // thread.
            foreach (string item in (from f in Directory.GetFiles(directoryFullName, "*.*")
                                     where ImageViewer.SupportedExtensionsList.Contains(Path.GetExtension(f).ToLower())
                                     select f).AsParallel().AsOrdered())
            {
                var img = new ImageModel
                {
                    FilePath = item,
                    FileName = Path.GetFileName(item),
                    Extension = Path.GetExtension(item)
                };

                // The companion sound replaces the extension with .wav: "C:\pics\cat.png" gives
                // "C:\pics\cat.wav". Each filtered file has an extension from the list, so a dot
                // is always found.
                var strAudioFile = item.Substring(0, item.LastIndexOf('.')) + ".wav";

                if (File.Exists(strAudioFile))
                {
                    img.HasAudio = true;
                    img.AudioPath = strAudioFile;
                }

                this.Images.Add(img);
            }
        }

        /// <summary>
        /// 是否是目标参数
        /// </summary>
        /// <param name="navigationContext">参数数据</param>
        /// <returns>true</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse an existing instance for every navigation to this
            // view.
            return true;
        }

        /// <summary>
        /// 导航出去时触发
        /// </summary>
        /// <param name="navigationContext">参数数据</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// 导航到目标是触发
        /// </summary>
        /// <param name="navigationContext">参数数据</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // A missing or non-string "Folder" parameter is ignored, leaving the current list as
            // it is.
            if (navigationContext.Parameters["Folder"] is string strParamater)
            {
                this.OpenFolder(strParamater);
            }
        }
    }
}
