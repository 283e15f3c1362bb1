/*
 * Code-behind for the ReadStaff view; RegionMemberLifetime with KeepAlive false tells Prism to
 * remove the view from its region once it is deactivated.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using Music.MusicXml.Model;
using System.Security.Principal;
using Prism.Regions;

namespace MimeNo.ReadStaff.View
{
    /// <summary>
    /// ReadStaff.xaml 的互動邏輯
    /// </summary>
    [RegionMemberLifetime(KeepAlive = false)]
    public partial class ReadStaff : UserControl
    {
        // 建構子
        public ReadStaff()
        {
            InitializeComponent();           
        }      
    }
}
