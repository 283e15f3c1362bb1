// Stand-in for Prism (Prism.Wpf): a region on a ContentControl (one active view, shown as its Content)
// or an ItemsControl (every view shown as an item).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace Prism.Regions
{
    public interface IRegion
    {
        /// <summary>The views in the region, as they are now; the region may change while it is walked.</summary>
        IEnumerable<object> Views { get; }

        void Deactivate(object view);

        void RemoveAll();
    }

    internal class Region : IRegion
    {
        private readonly ObservableCollection<object> _views = new ObservableCollection<object>();
        private readonly List<object> _activeViews = new List<object>();
        private readonly ContentControl _contentHost;

        public Region(DependencyObject host)
        {
            _contentHost = host as ContentControl;
            if (host is ItemsControl itemsHost)
                itemsHost.ItemsSource = _views;
        }

        public IEnumerable<object> Views => _views.ToArray();

        public IEnumerable<object> ActiveViews => _activeViews.ToArray();

        public void Add(object view)
        {
            if (!_views.Contains(view))
                _views.Add(view);
            // An items region shows every view; a content region shows its first view until another is activated.
            if (_contentHost == null || _activeViews.Count == 0)
                Activate(view);
        }

        public void Activate(object view)
        {
            if (_activeViews.Contains(view))
                return;
            if (_contentHost != null)
                foreach (var active in _activeViews.ToArray())
                    Deactivate(active);
            _activeViews.Add(view);
            UpdateContent();
        }

        public void Deactivate(object view)
        {
            if (!_activeViews.Remove(view))
                return;
            UpdateContent();
            if (!KeepAlive(view))
                Remove(view);
        }

        public void Remove(object view)
        {
            _activeViews.Remove(view);
            _views.Remove(view);
            UpdateContent();
        }

        public void RemoveAll()
        {
            _activeViews.Clear();
            _views.Clear();
            UpdateContent();
        }

        private void UpdateContent()
        {
            if (_contentHost != null)
                _contentHost.Content = _activeViews.FirstOrDefault();
        }

        /// <summary>RegionMemberLifetime on the view decides, else the one on its DataContext; by default a view stays.</summary>
        private static bool KeepAlive(object view)
        {
            var lifetime = view.GetType().GetCustomAttribute<RegionMemberLifetimeAttribute>()
                           ?? (view as FrameworkElement)?.DataContext?.GetType()
                               .GetCustomAttribute<RegionMemberLifetimeAttribute>();
            return lifetime?.KeepAlive ?? true;
        }
    }
}
