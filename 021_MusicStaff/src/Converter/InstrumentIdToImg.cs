/*
 * One-way WPF converter from a MIDI instrument id to its icon, or to its name when the parameter
 * parses as integer 0; ids with no match fall back to the first list entry.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Music.Staff.Model;

namespace Music.Staff.Converter;
public class InstrumentIdToImg : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {

        int id;
        // Any non-int value, including null, throws.
        if (value is int v)
        {
            id = v;
        }
        else
        {
            throw new ArgumentException("被转换类型应该是int");
        }
        var info = InstrumentInfo.InstrumentInfoList.FirstOrDefault(v => v.MidiInstrumentId == id);
        // A null or non-numeric parameter, or any number other than 0, yields the icon.
        if (parameter != null && int.TryParse(parameter.ToString(), out var tag) && tag == 0)
        {
            return info != null
                ? info.InstrumentName
                : InstrumentInfo.InstrumentInfoList[0].InstrumentName;
        }
        return info != null
            ? info.BitmapImage
            : InstrumentInfo.InstrumentInfoList[0].BitmapImage;
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }
}
