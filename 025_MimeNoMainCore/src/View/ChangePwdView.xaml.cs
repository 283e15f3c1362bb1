/*
 * Code-behind for a password change view that forwards the PasswordBox text to ChangePwdViewModel
 * and filters typed text input to digits.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JetBrains.Annotations;
using MimeNo.MainCore.ViewModel;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using Prism.Regions;

namespace MimeNo.MainCore.View
{
    [RegionMemberLifetime(KeepAlive = false)]
    public partial class ChangePwdView
    {
        public ChangePwdView()
        {
            InitializeComponent();
        }

        private void TextBox_PreviewTextInput([NotNull] object sender, [NotNull] TextCompositionEventArgs e)
        {
            // Any non-digit makes the regex match, and marking the event handled drops that input,
            // so "7" passes and "a" or "7a" is blocked.
            var re = new Regex("[^0-9]+");
            e.Handled = re.IsMatch(e.Text);
        }

        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // A PasswordBox cannot bind its Password, so the view model gets it here.
            if (DataContext is ChangePwdViewModel viewModel)
                viewModel.Pwd = ((PasswordBox)sender).Password;
        }
    }
}
