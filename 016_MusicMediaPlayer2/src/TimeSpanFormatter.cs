/*
 * Shows a TimeSpan as text for one-way binding; the hour field appears only from one hour on, and
 * a value that is not a TimeSpan shows as empty text.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Music.MediaPlayer2
{
    /// <summary>
    /// TimeSpan 显示为文本: mm:ss, or h:mm:ss from one hour on.
    /// </summary>
    public class TimeSpanFormatter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not TimeSpan timeSpan) return string.Empty;
            // 3725 seconds shows 1:02:05, 245 seconds 04:05.
            return timeSpan.ToString(timeSpan.TotalHours >= 1 ? @"h\:mm\:ss" : @"mm\:ss", culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("不支持反向转换");
        }
    }
}
