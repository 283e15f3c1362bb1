/*
 * Attaches two extra values to any WPF element through registered attached properties: a title of
 * any object type and a string hint. Each has a static Set and Get pair that writes or reads the
 * value on the element itself, and both default to null until set.
 */
using System.Windows;

namespace Music.Resources.Attached
{
    public static class TextBoxAttached
    {
        // 标签
        public static readonly DependencyProperty TextBoxTitleProperty =
            DependencyProperty.RegisterAttached(
                "TextBoxTitle",
                typeof(object),
                typeof(TextBoxAttached),
                new PropertyMetadata(null));

        /// <summary>
        /// The title is typed object, so it can hold plain text or any other content.
        /// </summary>
        public static void SetTextBoxTitle(DependencyObject element, object value) =>
            element.SetValue(TextBoxTitleProperty, value);

        public static object GetTextBoxTitle(DependencyObject element) =>
            element.GetValue(TextBoxTitleProperty);

        // 搜索提示
        public static readonly DependencyProperty HintProperty =
            DependencyProperty.RegisterAttached(
                "Hint",
                typeof(string),
                typeof(TextBoxAttached),
                new PropertyMetadata(null));

        public static void SetHint(DependencyObject element, string value) =>
            element.SetValue(HintProperty, value);

        public static string GetHint(DependencyObject element) =>
            (string)element.GetValue(HintProperty);
    }
}
