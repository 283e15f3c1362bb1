using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using MimeNo.MainCore.ViewModel;
using MimeNo.Utilities.Helpers;
using Prism.Regions;

namespace MimeNo.MainCore.View
{
    [RegionMemberLifetime(KeepAlive = false)]
    [SuppressMessage("ReSharper", "IdentifierTypo")]
    public partial class LoginView
    {
        public LoginView()
        {
            InitializeComponent();

            // The background is chosen once, at construction, from Setting.SpecialVersion. Both
            // images load from the MimeNo.Resource assembly via pack URIs.
            Background = Setting.SpecialVersion == "QUADENO"
                ? new ImageBrush(new BitmapImage(
                    new Uri("pack://application:,,,/MimeNo.Resource;component/Theme/Image/Background/loginbg_QuadeNo.png")))
                : new ImageBrush(new BitmapImage(
                    new Uri("pack://application:,,,/MimeNo.Resource;component/Theme/Image/Background/loginbg.png")));
        }

        private void Login_KeyDown([NotNull] object sender, [NotNull] KeyEventArgs e)
        {
            // Pressing Enter runs the login button's command directly, passing null as its
            // parameter.
            if (e.Key == Key.Return)
                BtnLogin.Command.Execute(null);
        }

        private void PasswordBox_OnPasswordChanged(object sender, RoutedEventArgs e)
        {
            // A PasswordBox cannot bind its Password, so the view model gets it here.
            if (DataContext is LoginViewModel viewModel)
                viewModel.Password = ((PasswordBox)sender).Password;
        }
    }
}
