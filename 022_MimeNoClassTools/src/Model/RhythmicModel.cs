using System.Collections.Generic;
using System.Windows.Media.Imaging;
using MimeNo.ClassTools.Enum;
using Music.MusicXml.Model;

namespace MimeNo.ClassTools.Model
{
    /// <summary>
    /// 节奏型: its picture and the beats that it adds to a bar
    /// </summary>
    public class RhythmicModel
    {
        public string Name { get; set; }

        public BeatType BeatType { get; set; }

        public RhythmicType RhythmicType { get; set; }

        public BitmapImage Img { get; set; }

        public List<Beat> Beats { get; set; }

        public int Sort { get; set; }
    }
}
