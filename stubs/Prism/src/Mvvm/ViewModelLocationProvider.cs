// Stand-in for Prism (Prism.Core): which view model each view gets, and who creates it.
using System;
using System.Collections.Generic;

namespace Prism.Mvvm
{
    public static class ViewModelLocationProvider
    {
        private static readonly Dictionary<Type, Type> ViewModelTypes = new Dictionary<Type, Type>();
        private static Func<Type, object> _factory = Activator.CreateInstance;

        public static void Register<TView, TViewModel>()
        {
            ViewModelTypes[typeof(TView)] = typeof(TViewModel);
        }

        internal static void SetDefaultViewModelFactory(Func<Type, object> factory)
        {
            _factory = factory;
        }

        /// <summary>A new view model for the view's type, or null when none is registered.</summary>
        internal static object CreateViewModel(Type viewType)
        {
            return ViewModelTypes.TryGetValue(viewType, out var viewModelType) ? _factory(viewModelType) : null;
        }
    }
}
