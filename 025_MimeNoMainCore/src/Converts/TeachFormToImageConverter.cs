/*
 * Binding converter that turns a TeachForm into the pack URI string of its icon from
 * Utils.TeachFormIcons. It works one way only, because ConvertBack throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using MimeNo.Utilities.Enum;

namespace MimeNo.MainCore.Converts
{
    public class TeachFormToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TeachForm teachForm)
            {
                if (Common.Utils.TeachFormIcons.Value.ContainsKey(teachForm))
                {
                    return Common.Utils.TeachFormIcons.Value[teachForm];
                }
            }

            // Values that are not a TeachForm, and forms with no entry, give null instead of an
            // exception.
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
