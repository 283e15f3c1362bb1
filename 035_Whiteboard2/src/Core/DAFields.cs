using System.ComponentModel;

namespace Whiteboard2.Core
{
    /// <summary>
    /// Change notifications raised by DrawingAttributesExt for its own properties.
    /// </summary>
    public static class DAFields
    {
        public static readonly PropertyChangedEventArgs StrokeSize = new PropertyChangedEventArgs(nameof(StrokeSize));
        public static readonly PropertyChangedEventArgs StrokeSizeZoom = new PropertyChangedEventArgs(nameof(StrokeSizeZoom));
        public static readonly PropertyChangedEventArgs FillColor = new PropertyChangedEventArgs(nameof(FillColor));
    }
}
