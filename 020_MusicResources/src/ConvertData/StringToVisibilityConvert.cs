/*
 * Shows an element only when a bound string has non-whitespace text, or the reverse when the
 * converter parameter is "1"; converting back turns a visibility into a bool.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Music.Resources.ConvertData
{
    public class StringToVisibilityConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, 
                              object parameter, CultureInfo culture)
        {
            //如果parameter为“1” 则反向显示
            bool isInverse = false;
            // Whitespace around the parameter is ignored, so " 1" also inverts.
            if (parameter != null && parameter.ToString().Trim() == "1")
            {
                isInverse = true;
            }
            // A null value counts as blank, while a non-string value makes this cast throw.
            string strValue = (string)value;
            if (isInverse)
            {
                return string.IsNullOrWhiteSpace(strValue) ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return string.IsNullOrWhiteSpace(strValue) ? Visibility.Collapsed : Visibility.Visible;
            }
            
        }

        public object ConvertBack(object value, Type targetType, 
                                  object parameter, CultureInfo culture)
        {
            // The parameter is not read here, so the result is true only for Visible.
            Visibility targetValue = (Visibility)value;
            return targetValue == Visibility.Visible;
        }
    }
}
