/*
 * Code-behind for a downloader view that only loads its XAML.
 */
namespace MimeNo.MainCore.View
{
    public partial class DownloaderView
    {
        public DownloaderView()
        {
            InitializeComponent();
        }
    }
}
