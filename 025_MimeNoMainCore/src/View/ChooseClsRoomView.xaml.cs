/*
 * Code-behind for a classroom selection view; it only marks touch boundary feedback as handled,
 * which keeps WPF from shifting the window when a pan reaches its limit.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using JetBrains.Annotations;
using Prism.Regions;
using WpfFrame;

namespace MimeNo.MainCore.View
{
    [RegionMemberLifetime(KeepAlive = false)]
    // ReSharper disable once UnusedMember.Global
    public partial class ChooseClsRoomView
    {
        public ChooseClsRoomView()
        {
            InitializeComponent();
        }

        private void ucCtrl_ManipulationBoundaryFeedback(object sender, ManipulationBoundaryFeedbackEventArgs e)
        {
            e.Handled = true;
        }
    }
}
