/*
 * Code-behind for a view that hands itself to its view model: whenever the DataContext becomes a
 * MusicFormViewModel, that model's Owner is set to this control.
 */
using MimeNo.Events;
using MimeNo.MusicalForm.Event;
using MimeNo.MusicalForm.ViewModel;
using MimeNo.Utilities;
using Prism.Regions;
using System.Windows;
using System.Windows.Controls;

namespace MimeNo.MusicalForm.View {
    /// <summary>
    /// MusicForm.xaml 的交互逻辑
    /// </summary>
    [RegionMemberLifetime(KeepAlive = false)]
    public partial class MusicForm : UserControl {
        public MusicForm() {
            // Subscribed before InitializeComponent so that a DataContext set while the XAML loads
            // also reaches the handler.
            DataContextChanged += MusicForm_DataContextChanged;
            InitializeComponent();
        }

        private void MusicForm_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            var vm = DataContext as MusicFormViewModel;
            // A null DataContext, or one of another type, leaves any earlier Owner unchanged.
            if (vm != null) {
                vm.Owner = this;
            }
        }
    }
}
