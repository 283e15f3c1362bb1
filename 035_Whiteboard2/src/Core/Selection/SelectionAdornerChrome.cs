using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;

namespace Whiteboard2.Core.Selection
{
    /// <summary>
    /// Describes the chrome around the selection adorner.
    /// </summary>
    public class SelectionAdornerChrome : UserControl
    {
        // Static constructor.
        static SelectionAdornerChrome()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(SelectionAdornerChrome),
                new FrameworkPropertyMetadata(typeof(SelectionAdornerChrome)));
        }

        // Constructor.
        public SelectionAdornerChrome()
        {
            // Add the resource dictionary with the SelectionAdornerChrome style then
            // apply the style to this control. Finally turn off manipulations on
            // the control.
            Resources.MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri("/Whiteboard2;component/Themes/SelectionAdornerChromeStyle.xaml", UriKind.RelativeOrAbsolute) });
            // The lookup finds the key through the merged dictionary; a missing key or non-Style
            // value leaves Style null, and a set Style outranks the default style key.
            Style = Resources["SelectionAdornerChromeStyle"] as Style;
            // Touch input here then raises no manipulation events.
            IsManipulationEnabled = false;
        }

        public override void OnApplyTemplate()
        {
        }
    }
}
