// Stand-in for Prism (Prism.Wpf): the types that region navigation hands to views and callers.
using System;
using Prism.Common;

namespace Prism.Regions
{
    /// <summary>Implemented by a view or its DataContext to take part in navigation.</summary>
    public interface INavigationAware
    {
        /// <summary>True lets navigation to this view's name reuse this instance.</summary>
        bool IsNavigationTarget(NavigationContext navigationContext);

        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public class NavigationParameters : ParametersBase
    {
    }

    public class NavigationContext
    {
        public NavigationContext(NavigationParameters parameters)
        {
            Parameters = parameters ?? new NavigationParameters();
        }

        public NavigationParameters Parameters { get; }
    }

    public class NavigationResult
    {
        public NavigationResult(Exception error)
        {
            Error = error;
        }

        /// <summary>Why the navigation failed, or null when it succeeded.</summary>
        public Exception Error { get; }
    }

    /// <summary>
    /// On a view or its view model: KeepAlive = false removes the view from its region once it is no longer
    /// the active one. Without it a view stays.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RegionMemberLifetimeAttribute : Attribute
    {
        public RegionMemberLifetimeAttribute()
        {
            KeepAlive = true;
        }

        public bool KeepAlive { get; set; }
    }
}
