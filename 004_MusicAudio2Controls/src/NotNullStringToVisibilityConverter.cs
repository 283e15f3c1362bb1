/*
 * Maps a value to a Visibility. Non-null values that are not strings, and strings with visible
 * characters, give Visible. Null and empty or whitespace strings give the hidden state, which is
 * Hidden if UseHidden is set and Collapsed otherwise. IsReversed swaps the two outcomes.
 */
namespace Music.Audio2.Controls
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows;

    public class NotNullStringToVisibilityConverter : IValueConverter
    {
        public bool UseHidden { get; set; }

        public bool IsReversed { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var d = UseHidden ? Visibility.Hidden : Visibility.Collapsed;
            if (value != null)
            {
                if (value is not string s || !string.IsNullOrWhiteSpace(s))
                {
                    return IsReversed ? d : Visibility.Visible;
                }
            }

            return IsReversed ? Visibility.Visible : d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("不支持反向转换");
        }
    }
}
