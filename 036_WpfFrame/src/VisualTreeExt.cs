using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace WpfFrame
{
    public static class VisualTreeExt
    {
        /// <summary>
        /// 可视树中所有 T 类型的后代
        /// </summary>
        public static IEnumerable<T> FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            return parent.FindVisualChild(o => o is T).Cast<T>();
        }

        /// <summary>
        /// 可视树中所有满足条件的后代(深度优先)
        /// </summary>
        public static IEnumerable<DependencyObject> FindVisualChild(this DependencyObject parent, Func<DependencyObject, bool> match)
        {
            // The parent itself is never returned.
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (var i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // Pre-order: a match is yielded before its own descendants, and children that do
                // not match are still searched. Results are produced lazily as they are
                // enumerated.
                if (match(child)) yield return child;
                foreach (var descendant in child.FindVisualChild(match)) yield return descendant;
            }
        }
    }
}
