/*
 * Code-behind for a view whose content and behaviour come entirely from its XAML; the constructor
 * only loads that markup and adds no logic.
 */
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using MimeNo.Events;
using WpfFrame.Commands;
using WpfFrame.Event;
using Music.Staff;
using Music.Staff.Config;
using Music.Staff.Arguments;
using MimeNo.MusicalForm.Event;
using System.Windows;
using Music.MusicXml.Internal;

namespace MimeNo.MusicalForm.View {
    /// <summary>
    /// BarSplitView.xaml 的交互逻辑
    /// </summary>
    public partial class BarSplitView : UserControl {

        public BarSplitView() {
            InitializeComponent();
        }

    }
}
