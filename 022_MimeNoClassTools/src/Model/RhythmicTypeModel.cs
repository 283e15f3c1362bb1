using System.Windows.Media.Imaging;
using MimeNo.ClassTools.Enum;
using WpfFrame;

namespace MimeNo.ClassTools.Model
{
    /// <summary>
    /// 节奏型类别: one BeatType and RhythmicType pair, its picture, and whether it is the chosen one
    /// </summary>
    public class RhythmicTypeModel : NotificationObject
    {
        private bool? _isChecked;

        public BeatType BeatType { get; set; }

        public RhythmicType RhythmicType { get; set; }

        public BitmapImage Img { get; set; }

        public bool? IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }
    }
}
