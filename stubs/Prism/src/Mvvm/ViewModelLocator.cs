// Stand-in for Prism (Prism.Wpf): the AutoWireViewModel attached property that sets a view's DataContext
// to its registered view model.
using System.ComponentModel;
using System.Windows;

namespace Prism.Mvvm
{
    public static class ViewModelLocator
    {
        public static readonly DependencyProperty AutoWireViewModelProperty =
            DependencyProperty.RegisterAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator),
                new PropertyMetadata(false, OnAutoWireViewModelChanged));

        public static bool GetAutoWireViewModel(DependencyObject obj) => (bool)obj.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(DependencyObject obj, bool value) =>
            obj.SetValue(AutoWireViewModelProperty, value);

        private static void OnAutoWireViewModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(bool)e.NewValue || DesignerProperties.GetIsInDesignMode(d) || !(d is FrameworkElement view))
                return;
            // With no registered type the view keeps its DataContext; Prism would also try its
            // naming convention.
            var viewModel = ViewModelLocationProvider.CreateViewModel(view.GetType());
            if (viewModel != null)
                view.DataContext = viewModel;
        }
    }
}
