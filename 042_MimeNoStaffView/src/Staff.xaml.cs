using System;
using System.Windows.Controls;
using Prism.Regions;
using Score = Music.MusicXml.Model.Score;

namespace MimeNo.StaffView
{
    /// <summary>
    /// The staff screen: shows a MusicXML score's staffs. Navigation parameter CallBack
    /// (Action&lt;Staff&gt;) is called with this view, which the caller uses to open its file.
    /// </summary>
    public partial class Staff : UserControl, INavigationAware
    {
        public Staff()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Opens a MusicXML file and shows its staffs. isFile is accepted as NumberMusicPresent
        /// accepts it; every caller passes a file path.
        /// </summary>
        public void OpenFile(string filePath, bool isFile = true)
        {
            CtrlMusicScore.Tracks = Score.FromXmlFile(filePath).Tracks;
        }

        public bool IsNavigationTarget(NavigationContext navigationContext)
        {
            return true;
        }

        public void OnNavigatedFrom(NavigationContext navigationContext)
        {
        }

        public void OnNavigatedTo(NavigationContext navigationContext)
        {
            if (navigationContext.Parameters["CallBack"] is Action<Staff> call)
            {
                call(this);
            }
        }
    }
}
