using System.Windows.Media.Imaging;

namespace Music.Staff.Model;

/// <summary>
/// An instrument of the catalogue with its icon.
/// </summary>
public class InstrumentInfoWithIcon : Music.AudioBase.InstrumentInfo
{
    public InstrumentInfoWithIcon(int midiInstrumentId, string instrumentName, BitmapImage bitmapImage)
        : base(midiInstrumentId, instrumentName)
    {
        BitmapImage = bitmapImage;
    }

    /// <summary>
    /// 乐器图标
    /// </summary>
    public BitmapImage BitmapImage { get; }
}
