/*
 * A WPF control that builds a playlist of supported audio and video files from one file or the top
 * level of a directory, then loads the selected entry into the FfmeMediaPlayer element. OpenFile
 * fills MediaFiles and selects the first entry, whose setter calls Open, which sets the
 * audio/video flags and assigns the player's Source. Play-status changes start or pause a rotation
 * storyboard on RotateImageTransform, but only while the current file is not a video. Prism
 * navigation passes this instance to a callback, and unloading closes the player and stops the
 * rotation.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Music.Exceptions;
using Music.MediaPlayer2;
using Prism.Regions;

namespace MimeNo.VideoPlayer
{
    public partial class MediaPlayerPresent : UserControl, INotifyPropertyChanged, INavigationAware
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MediaPlayerPresent"/> class.
        /// </summary>
        public MediaPlayerPresent()
        {
            this.InitializeComponent();
            // Subscribing here means every instance releases its player when it leaves the visual
            // tree.
            Unloaded += MediaPlayerPresent_Unloaded;

            // The storyboard is built once and reused, so Begin, Pause and Resume all act on the
            // same clock group controlled through this control.
            _imgRotateStoryboard = CreateStoryboard();
        }

        /// <summary>
        /// Close is awaited before the storyboard is stopped, so an exception from Close skips the
        /// Stop call.
        /// </summary>
        private async void MediaPlayerPresent_Unloaded(object sender, RoutedEventArgs e)
        {
            await FfmeMediaPlayer.Close();
            _imgRotateStoryboard?.Stop();
        }

        /// <summary>
        /// Gets the media files.
        /// </summary>
        public ObservableCollection<FilePart> MediaFiles { get; } = new ObservableCollection<FilePart>();

        private FilePart _currentMediaFile;
        private readonly Storyboard _imgRotateStoryboard;

        /// <summary>
        /// Gets the current media file.
        /// </summary>
        /// <value>The current media file.</value>
        public FilePart CurrentMediaFile
        {
            get
            {
                return _currentMediaFile;
            }

            set
            {
                // The static Equals handles nulls, so assigning the same entry again returns early
                // and does not reopen or reload the file.
                if (Equals(_currentMediaFile, value))
                {
                    return;
                }

                _currentMediaFile = value;
                OnPropertyChanged(nameof(CurrentMediaFile));

                // A null entry, or a file removed since it was listed, still raises the change
                // notification but leaves the player on its previous source; Open gets play=false,
                // so selection loads without auto-starting.
                if (_currentMediaFile != null && File.Exists(_currentMediaFile.FileName))
                {
                    Open(_currentMediaFile.FileName);
                }
            }
        }

        private void FfmeMediaPlayer_OnPlayStatusChanged(object sender, EventArgs e)
        {
            // Any status other than Play pauses the rotation rather than stopping it, so the image
            // keeps its current angle.
            if (FfmeMediaPlayer.PlayStatus == PlayStatus.Play)
            {
                PlayAnimation();
                return;
            }

            PauseAnimation();
        }

        private static Storyboard CreateStoryboard()
        {
            // One full turn every five seconds, repeated forever; IsAdditive adds the animated
            // value to the Angle's base value, so the spin starts from the transform's existing
            // angle.
            DoubleAnimation animation = new DoubleAnimation(0, 360, new Duration(new TimeSpan(0, 0, 5)))
            {
                AutoReverse = false,
                RepeatBehavior = RepeatBehavior.Forever,
                IsAdditive = true,
                FillBehavior = FillBehavior.HoldEnd
            };
            // The target is given by name, so RotateImageTransform must be a named element that
            // resolves in this control's name scope when Begin(this, ...) runs.
            animation.SetValue(Storyboard.TargetNameProperty, nameof(RotateImageTransform));
            animation.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath(RotateTransform.AngleProperty));

            return new Storyboard()
            {
                Children = new TimelineCollection
                {
                    animation
                }
            };
        }

        private void PlayAnimation()
        {
            if (_imgRotateStoryboard == null)
            {
                return;
            }

            if (CurrentMediaFile != null && IsVideoFile(Path.GetExtension(CurrentMediaFile.FileName)))
            {
                //打开的是视频不启动动画
                return;
            }

            // An animated Angle means the storyboard was begun earlier, so a paused run is resumed
            // in place instead of jumping back to zero.
            if (System.Windows.DependencyPropertyHelper.GetValueSource(RotateImageTransform, RotateTransform.AngleProperty).IsAnimated)
            {
                if (_imgRotateStoryboard.GetIsPaused(this))
                {
                    _imgRotateStoryboard.Resume(this);
                }
                else
                {
                    // Begin with isControllable=true is required for the later Pause, Resume and
                    // GetIsPaused calls on this control to take effect.
                    _imgRotateStoryboard.Begin(this, true);
                }
            }
            else
            {
                _imgRotateStoryboard.Begin(this, true);
            }
        }

        private void PauseAnimation()
        {
            if (_imgRotateStoryboard == null)
            {
                return;
            }

            // This is the same video check as in PlayAnimation, so while a video is current,
            // play-status changes never touch the storyboard.
            if (CurrentMediaFile != null && IsVideoFile(Path.GetExtension(CurrentMediaFile.FileName)))
            {
                //打开的是视频不启动动画
                return;
            }

            _imgRotateStoryboard.Pause(this);
        }

        /// <summary>
        /// Opens the specified file.
        /// </summary>
        /// <param name="fileOrDirectory">The file.</param>
        public void OpenFile(string fileOrDirectory = "")
        {
            // Whitespace, which is also the default argument, throws too, so callers must always
            // pass a path.
            if (string.IsNullOrWhiteSpace(fileOrDirectory))
            {
                throw new ArgumentNullException(nameof(fileOrDirectory));
            }

            // The list is cleared before the path is checked, so a nonexistent path throws after
            // the playlist is already empty.
            MediaFiles.Clear();

            if (File.Exists(fileOrDirectory))
            {
                if (TryCreateFilePart(fileOrDirectory, 0, out FilePart filePart))
                {
                    MediaFiles.Add(filePart);
                }
            }
            else if (Directory.Exists(fileOrDirectory))
            {
                // GetFiles lists only the directory's own files and does not descend into
                // subfolders.
                DirectoryInfo directoryInfo = new DirectoryInfo(fileOrDirectory + @"\");
                FileInfo[] fileInfos = directoryInfo.GetFiles("*.*");
                if (fileInfos.Length != 0)
                {
                    for (int i = 0; i < fileInfos.Length; i++)
                    {
                        // The index is MediaFiles.Count, not i, so skipped files don't use up part
                        // names: for a.txt, b.mp3, c.mp4, b.mp3 gets index 0 and c.mp4 index 1.
                        if (TryCreateFilePart(fileInfos[i].FullName, MediaFiles.Count, out FilePart filePart))
                        {
                            MediaFiles.Add(filePart);
                        }
                    }
                }
            }
            else
            {
                // The exception message is the parameter name and its FileName is the offending
                // path.
                throw new FileNotFoundException(nameof(fileOrDirectory), fileOrDirectory);
            }

            // An empty list yields null, which clears the selection without opening anything;
            // otherwise the setter opens the first entry unless it equals the current one.
            this.CurrentMediaFile = MediaFiles.FirstOrDefault();
        }

        /// <summary>
        /// Opens the specified file.
        /// </summary>
        private void Open(string fileName, bool play = false)
        {
            // A blank name returns quietly, but a name that doesn't exist on disk throws a
            // user-facing exception carrying the path.
            if (String.IsNullOrWhiteSpace(fileName))
            {
                return;
            }

            FileInfo file = new FileInfo(fileName);
            if (file.Exists == false)
            {
                throw new FriendlyMessageException("文件不存在或无法读取.", fileName);
            }

            // Both flags come from the extension; an extension in neither list leaves both false,
            // and for a supported one exactly one is true.
            IsVideoFileOpened = IsVideoFile(Path.GetExtension(fileName));
            IsAudioFileOpened = IsAudioFile(Path.GetExtension(fileName));

            // AutoPlay is assigned before Source so the flag is already in place when the new
            // media is set.
            FfmeMediaPlayer.AutoPlay = play;

            // The Uri is built from FullName, so a relative input still becomes an absolute file
            // Uri.
            FfmeMediaPlayer.Source = new Uri(file.FullName);
        }

        private bool _isVideoFileOpened;

        /// <summary>
        /// 获取一个值，该值指示当前打开的是否视频文件。
        /// </summary>
        /// <value><c>true</c> if this instance is video file opened; otherwise, <c>false</c>.</value>
        public bool IsVideoFileOpened
        {
            get { return _isVideoFileOpened; }
            // Notifications are raised only on an actual change, so reopening the same kind of
            // file raises nothing.
            private set
            {
                if (_isVideoFileOpened == value)
                {
                    return;
                }

                _isVideoFileOpened = value;
                OnPropertyChanged(nameof(IsVideoFileOpened));
            }
        }

        private bool _isAudioFileOpened;

        /// <summary>
        /// 获取一个值，该值指示当前打开的是否音频文件。
        /// </summary>
        /// <value><c>true</c> if this instance is audio file opened; otherwise, <c>false</c>.</value>
        public bool IsAudioFileOpened
        {
            get { return _isAudioFileOpened; }
            private set
            {
                if (_isAudioFileOpened == value)
                {
                    return;
                }

                _isAudioFileOpened = value;
                OnPropertyChanged(nameof(IsAudioFileOpened));
            }
        }

        private static bool TryCreateFilePart(string fileName, int index, out FilePart result)
        {
            string fileExtension = Path.GetExtension(fileName);
            // Files with an unsupported or missing extension yield null and false, and the caller
            // skips them.
            if (IsSupportedFile(fileExtension) == false)
            {
                result = null;
                return false;
            }

            result = new FilePart()
            {
                Name = GetPartName(index),
                FileName = fileName
            };
            return true;
        }

        private static string GetPartName(int i)
        {
            // Only indices 0 to 9 have names; the eleventh supported file onward gets an empty
            // Name.
            switch (i)
            {
                case 0:
                    return "第一部分";

                case 1:
                    return "第二部分";

                case 2:
                    return "第三部分";

                case 3:
                    return "第四部分";

                case 4:
                    return "第五部分";

                case 5:
                    return "第六部分";

                case 6:
                    return "第七部分";

                case 7:
                    return "第八部分";

                case 8:
                    return "第九部分";

                case 9:
                    return "第十部分";

                default:
                    return string.Empty;
            }
        }

        private static bool IsSupportedFile(string fileExtension)
        {
            // ToLower makes the comparison case-insensitive (".MP4" matches), and the supported
            // set is the union of the audio and video lists below.
            string file = fileExtension.ToLower();
            return file == ".wav" || file == ".mp3" || file == ".wma" || file == ".wmv" || file == ".avi" ||
                   file == ".mp4" || file == ".mkv" || file == ".mpg" || file == ".mpeg";
        }

        private static bool IsVideoFile(string fileExtension)
        {
            string file = fileExtension.ToLower();
            // These extensions decide both IsVideoFileOpened and whether the rotation animation is
            // suppressed.
            return file == ".wmv" || file == ".avi" || file == ".mp4" || file == ".mkv" || file == ".mpg" ||
                   file == ".mpeg";
        }

        private static bool IsAudioFile(string fileExtension)
        {
            string file = fileExtension.ToLower();
            // This list only sets IsAudioFileOpened; the animation logic checks the video list
            // alone.
            return file == ".wav" || file == ".mp3" || file == ".wma";
        }

        private bool _isPrepare;

        /// <summary>
        /// 获取或设置一个值，该值表明是否预热功能，因为打开播放会播放一段无声音播放内容，花费略长的时间。为了减少误差评测时间，这里采取先行启动播放。
        /// </summary>
        /// <value><c>true</c> if this instance is prepare; otherwise, <c>false</c>.</value>
        public bool IsPrepare
        {
            get { return _isPrepare; }
            set
            {
                // The setter only stores the value and notifies; nothing in this class reads
                // IsPrepare.
                if (_isPrepare == value)
                {
                    return;
                }

                _isPrepare = value;
                OnPropertyChanged(nameof(IsPrepare));
            }
        }

        private Action _actionStopOtherPlay;

        /// <summary>
        /// 获取或设置一个动作，该动作用于停止其它播放实例。
        /// </summary>
        /// <value>The action stop other play.</value>
        public Action ActionStopOtherPlay
        {
            get { return _actionStopOtherPlay; }
            set
            {
                // Delegate Equals compares target and method list, so assigning an equivalent
                // delegate raises no notification.
                if (Equals(_actionStopOtherPlay, value))
                {
                    return;
                }

                _actionStopOtherPlay = value;
                OnPropertyChanged(nameof(ActionStopOtherPlay));
            }
        }

        /// <summary>
        /// Stops the present play.
        /// </summary>
        public void StopPresentPlay()
        {
        }

        /// <summary>
        /// 当实现时，在每次确定该请求是否继续在实现类中运行时执行。
        /// </summary>
        /// <param name="navigationContext">导航上下文。</param>
        /// <returns>如果该请求应该继续，则为true。</returns>
        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            // Returning true makes Prism reuse this existing instance for every navigation request
            // to this view.
            return true;
        }

        /// <summary>
        /// 当实现时，在发生导航请求时执行。
        /// </summary>
        /// <param name="navigationContext">导航上下文。</param>
        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        /// <summary>
        /// 当实现时，在将要确定接管请求的组件时执行。
        /// </summary>
        /// <param name="navigationContext">导航上下文。</param>
        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            // The as-cast gives null when the "CallBack" parameter is missing or has another type,
            // and the null-conditional then skips the invoke; otherwise the caller receives this
            // instance, for example to call OpenFile.
            var action = navigationContext.Parameters["CallBack"] as Action<MediaPlayerPresent>;
            action?.Invoke(this);
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the <see cref="E:PropertyChanged" /> event.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName fills in the caller's name when no argument is passed, but the
            // setters here pass nameof explicitly.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
