/*
 * Code-behind for a QuadeNo login view; Unity passes its view model through the constructor, and
 * the view uses it as DataContext. Once loaded, it starts the view model's login-or-register step
 * with UserData.CurUserData.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using MimeNo.QuadeNo;
using Music.Exceptions;
using MimeNo.MainCore.ViewModel;
using Prism.Regions;
using Unity;

namespace MimeNo.MainCore.View
{
    [RegionMemberLifetime(KeepAlive = false)]
    // ReSharper disable once UnusedMember.Global
    public partial class QuadeNoLoginView
    {
        private readonly QuadeNoLoginViewModel _viewModel;

        [InjectionConstructor]
        public QuadeNoLoginView(QuadeNoLoginViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            this.DataContext = viewModel;
        }

        private async void QuadeNoLoginView_OnLoaded([NotNull] object sender, RoutedEventArgs e)
        {
            await _viewModel.LoginOrRegisterAsync(UserData.CurUserData);
        }
    }
}
