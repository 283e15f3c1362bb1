// Stand-in for MahApps.Metro: searches up and down the visual tree.
using System.Windows;
using System.Windows.Media;

namespace MahApps.Metro.Controls
{
    public static class TreeHelper
    {
        /// <summary>The nearest ancestor of type T, through visual parents, else logical ones; null when none.</summary>
        public static T TryFindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            var parent = GetParent(child);
            while (parent != null && !(parent is T))
                parent = GetParent(parent);
            return parent as T;
        }

        /// <summary>The first descendant of type T named <paramref name="childName"/> (any name when empty), depth first.</summary>
        public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
                return null;
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match &&
                    (string.IsNullOrEmpty(childName) || (child as FrameworkElement)?.Name == childName))
                    return match;
                var found = FindChild<T>(child, childName);
                if (found != null)
                    return found;
            }

            return null;
        }

        private static DependencyObject GetParent(DependencyObject child)
        {
            if (child is ContentElement contentElement)
                return ContentOperations.GetParent(contentElement) ?? LogicalTreeHelper.GetParent(contentElement);
            return (child is Visual ? VisualTreeHelper.GetParent(child) : null) ?? LogicalTreeHelper.GetParent(child);
        }
    }
}
