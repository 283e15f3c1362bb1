/*
 * Drives a media player from whatever FileAsyncDownloader is set as the DataContext. When the
 * DataContext changes, the control unsubscribes from the old downloader, subscribes to the new one
 * and refreshes the player. After that, every UpdatingStatus change on the downloader triggers the
 * same refresh. The refresh is posted to the player's dispatcher: it points the player at the
 * downloader's local file and makes the player visible only for video. The field
 * _curFileAsyncDownloader is the state the handlers share.
 */
using Music.Async;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
#pragma warning disable CS1591

namespace Music.FileViewer
{
    /// <summary>
    /// 多种文件阅读器
    /// 
    /// 支持音频文件，视频文件
    /// 
    /// </summary>
    public partial class FileView : UserControl
    {
        /// <summary>
        /// 当前显示的文件信息
        /// </summary>
        FileAsyncDownloader _curFileAsyncDownloader = null;

        /// <summary>
        /// 自动播放
        /// </summary>
        public bool AutoPlay
        {
            get { return (bool)GetValue(AutoPlayProperty); }
            set { SetValue(AutoPlayProperty, value); }
        }
        public FileView()
        {
            InitializeComponent();
            // Hooking DataContextChanged here means a DataContext assigned later, by XAML or a
            // parent, still triggers the first refresh.
            this.DataContextChanged += FileView_DataContextChanged;
        }

        private void FileView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Detaching from the old downloader stops its later status changes from refreshing
            // this view after it has been replaced.
            if(e.OldValue is FileAsyncDownloader oldFileAsyncDownloader)
            {
                oldFileAsyncDownloader.PropertyChanged -= CurFileAsyncDownloader_PropertyChanged;
                _curFileAsyncDownloader = null;
            }

            if (e.NewValue is FileAsyncDownloader newFileAsyncDownloader)
            {
                _curFileAsyncDownloader = newFileAsyncDownloader;
                _curFileAsyncDownloader.PropertyChanged += CurFileAsyncDownloader_PropertyChanged;
            }

            UpdateMediaPlayer();
        }

        private void CurFileAsyncDownloader_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other property notifications are ignored, so the player is reset only when the
            // downloader's UpdatingStatus changes.
            if(e.PropertyName == nameof(_curFileAsyncDownloader.UpdatingStatus))
            {
                UpdateMediaPlayer();
            }
        }

        private void UpdateMediaPlayer()
        {
            // A null DataContext, a non-downloader DataContext, or a file that is neither video
            // nor audio clears the source and hides the player.
            if (_curFileAsyncDownloader == null || (!_curFileAsyncDownloader.IsVideo && !_curFileAsyncDownloader.IsAudio))
            {
                FFMEMediaPlayer.Dispatcher?.InvokeAsync(() =>
                {
                    FFMEMediaPlayer.Source = null;
                    FFMEMediaPlayer.Visibility = Visibility.Hidden;
                });
                return;
            }
            var downloader = _curFileAsyncDownloader;
            FFMEMediaPlayer.Dispatcher?.InvokeAsync(() =>
            {
                // The lambda uses the downloader captured when it was queued, so a DataContext
                // change in between does not affect it.
                FFMEMediaPlayer.Source = new System.Uri(downloader.LocalFileFullName);
                // For an audio file the source is still set, but the player stays hidden.
                FFMEMediaPlayer.Visibility = downloader.IsVideo ? Visibility.Visible : Visibility.Hidden;
            });
        }

        /// <summary>
        /// Registered with a default of false.
        /// </summary>
        public static readonly DependencyProperty AutoPlayProperty =
            DependencyProperty.Register(nameof(AutoPlay), typeof(bool), typeof(FileView)
                , new PropertyMetadata(false));
    }
}
