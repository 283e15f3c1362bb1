/*
 * Binds a TimeSpan to a slider's double in seconds and back; a value of the wrong type becomes
 * zero in either direction.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Music.MediaPlayer2
{
    /// <summary>
    /// TimeSpan 与秒数(double)互转, for the progress slider.
    /// </summary>
    public class TimeSpanToSecondsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TimeSpan timeSpan ? timeSpan.TotalSeconds : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A slider value of 90.5 gives 1 minute 30.5 seconds.
            return value is double seconds ? TimeSpan.FromSeconds(seconds) : TimeSpan.Zero;
        }
    }
}
