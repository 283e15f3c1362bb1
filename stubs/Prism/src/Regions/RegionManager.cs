// Stand-in for Prism (Prism.Wpf): the RegionName attached property, the regions it creates, and
// navigation that resolves registered views by name.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Prism.Ioc;

namespace Prism.Regions
{
    public interface IRegionManager
    {
        IReadOnlyDictionary<string, IRegion> Regions { get; }

        IRegionManager AddToRegion(string regionName, object view);

        void RequestNavigate(string regionName, string source);

        void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters);

        void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback,
            NavigationParameters navigationParameters);
    }

    public class RegionManager : IRegionManager
    {
        public static readonly DependencyProperty RegionNameProperty =
            DependencyProperty.RegisterAttached("RegionName", typeof(string), typeof(RegionManager),
                new PropertyMetadata(null, OnRegionNameChanged));

        /// <summary>The application's region manager, which regions named in XAML join.</summary>
        internal static RegionManager Current;

        private readonly Dictionary<string, IRegion> _regions = new Dictionary<string, IRegion>();
        private readonly IContainerProvider _container;
        private readonly IContainerRegistry _registry;

        internal RegionManager(IContainerProvider container)
        {
            _container = container;
            _registry = (IContainerRegistry)container;
        }

        public static string GetRegionName(DependencyObject obj) => (string)obj.GetValue(RegionNameProperty);

        public static void SetRegionName(DependencyObject obj, string value) => obj.SetValue(RegionNameProperty, value);

        private static void OnRegionNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A control made again (a view created anew) replaces the region of the same name.
            if (Current != null && e.NewValue is string name)
                Current._regions[name] = new Region(d);
        }

        public IReadOnlyDictionary<string, IRegion> Regions => _regions;

        public IRegionManager AddToRegion(string regionName, object view)
        {
            ((Region)_regions[regionName]).Add(view);
            return this;
        }

        public void RequestNavigate(string regionName, string source)
        {
            RequestNavigate(regionName, source, _ => { }, null);
        }

        public void RequestNavigate(string regionName, string source, NavigationParameters navigationParameters)
        {
            RequestNavigate(regionName, source, _ => { }, navigationParameters);
        }

        /// <summary>
        /// Tells the active views they are left, reuses a view of that name whose IsNavigationTarget (on the view
        /// and on its DataContext) does not answer false, else creates the view registered under the name, makes
        /// it the active one and tells it it is shown. Any failure goes to the callback as its Error.
        /// </summary>
        public void RequestNavigate(string regionName, string source, Action<NavigationResult> navigationCallback,
            NavigationParameters navigationParameters)
        {
            var context = new NavigationContext(navigationParameters);
            NavigationResult result;
            try
            {
                if (!_regions.TryGetValue(regionName, out var found))
                    throw new InvalidOperationException($"The region '{regionName}' does not exist.");
                var region = (Region)found;

                foreach (var active in region.ActiveViews)
                    ForViewAndViewModel(active, n => n.OnNavigatedFrom(context));

                var registeredType = _registry.GetRegistrationType(typeof(object), source);
                var view = region.Views.FirstOrDefault(v =>
                    (v.GetType() == registeredType || v.GetType().Name == source) && IsNavigationTarget(v, context));
                if (view == null)
                {
                    if (registeredType == null)
                        throw new InvalidOperationException($"No view is registered for navigation as '{source}'.");
                    view = _container.Resolve(typeof(object), source);
                    region.Add(view);
                }

                region.Activate(view);
                ForViewAndViewModel(view, n => n.OnNavigatedTo(context));
                result = new NavigationResult(null);
            }
            catch (Exception ex)
            {
                result = new NavigationResult(ex);
            }

            navigationCallback(result);
        }

        private static bool IsNavigationTarget(object view, NavigationContext context)
        {
            var answer = true;
            ForViewAndViewModel(view, n => answer &= n.IsNavigationTarget(context));
            return answer;
        }

        /// <summary>Calls the view, then its DataContext when that is another INavigationAware object.</summary>
        private static void ForViewAndViewModel(object view, Action<INavigationAware> action)
        {
            if (view is INavigationAware viewAware)
                action(viewAware);
            if (view is FrameworkElement element && element.DataContext is INavigationAware modelAware &&
                !ReferenceEquals(modelAware, view))
                action(modelAware);
        }
    }
}
