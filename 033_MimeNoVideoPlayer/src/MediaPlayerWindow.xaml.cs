using System;
using System.Windows;
using System.Windows.Controls;
using WpfFrame.Commands;

namespace MimeNo.VideoPlayer
{
    /// <summary>
    /// Interaction logic for MediaPlayerWindow.xaml
    /// </summary>
    public partial class MediaPlayerWindow : UserControl
    {
        #region -- P R O P E R T I E S ----------------------------------------

        /// <summary>
        /// Gets or sets the close action.
        /// </summary>
        /// <value>The close action.</value>
        public Action CloseAction { get; set; }

        /// <summary>
        /// Gets the close command.
        /// </summary>
        /// <value>The close command.</value>
        public DelegateCommand CloseCommand { get; }

        #endregion

        public MediaPlayerWindow()
        {
            CloseCommand = new DelegateCommand(async () =>
            {
                // Awaited so playback has stopped before the host is told to close.
                await FfmeMediaPlayer.Close();

                CloseAction?.Invoke();
            });

            InitializeComponent();
        }

        public void OpenFile(string fileOrDirName)
        {
            // A relative path throws UriFormatException here; callers must pass an absolute path
            // or URI.
            FfmeMediaPlayer.Source = new Uri(fileOrDirName);
        }
    }
}
