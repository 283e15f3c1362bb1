/*
 * Maps an integer to another by adding 11 with wraparound at 15, so -7 to 7 become 0 to 14, and
 * converts back the same way.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Music.Resources.ConvertData
{
    public class KeySigConvert : IValueConverter
    {
        public object Convert(object value, Type targetType,
                              object parameter, CultureInfo culture)
        {
            // The value must be a boxed int; 4 gives 15, which wraps to 0, while -7 gives 4.
            int nVal = (int)value;
            int nRet = 0;
            if (nVal >= 0)
            {
                nRet = 11 + nVal;
                if (nRet > 14)
                {
                    nRet = nRet - 15;
                }
            }
            else
            {
                nRet = 11 + nVal;
            }

            return nRet;
        }

        public object ConvertBack(object value, Type targetType,
                                  object parameter, CultureInfo culture)
        {
            int nVal = (int)value;
            int nRet = 0;
            // This reverses Convert: 0 to 3 came from 4 to 7, and 14 gives back 3.
            if (nVal <= 3 && nVal >= 0)
            {
                nRet = 4 + nVal;
            }
            else
            {
                nRet = nVal - 11;
            }
            return nRet;
        }
    }
}
