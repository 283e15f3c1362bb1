/*
 * DrumInstrument lists the drum kinds, each with a Description attribute holding its display name.
 * Instrument is the catalog entry for one track. Its Name becomes the track name, matches tracks
 * in pattern files and builds image paths. Its WavFile supplies the sample, and BackGround the row
 * colour. DefaultUsed and IsRhythm decide which tracks Percussion fills in on load. Clone builds a
 * new instance with every property copied.
 */
using System;
using System.ComponentModel;


namespace MimeNo.Pattern.Model
{
    /// <summary>
    /// 鼓名字枚举，对应配置文件
    /// </summary>
    public enum DrumInstrument
    {
        [Description("军鼓")]
        SnareDrum,   //军鼓
        [Description("底鼓")]
        Pucking,   //底鼓
        [Description("踩镲")]
        Caica,   //踩镲
        [Description("吊镲")]
        Diaoca,   //吊镲
        [Description("叮叮镲")]
        Dingdingca,   //叮叮镲
        [Description("高音嗵鼓")]
        HighTom,   //高音嗵鼓
        [Description("中音嗵鼓")]
        CenterTom,   //中音嗵鼓
        [Description("低音嗵鼓")]
        LowTom,   //低音嗵鼓
    }


    /// <summary>
    /// 音轨信息对象
    /// </summary>
    [Serializable]
    public class Instrument
    {
        public DrumInstrument DrumInst { get; set; }
        public string Name { get; set; }
        public string WavFile { get; set; }
        public string ImageFile { get; set; }
        public bool DefaultUsed { get; set; }
        public string BackGround { get; set; }
        public bool IsRhythm { get; set; }

        /// <summary>
        /// All properties are strings, an enum or bools, so copying each one by assignment gives an
        /// independent entry.
        /// </summary>
        public Instrument Clone()
        {
            return new Instrument
            {
                DrumInst = this.DrumInst,
                Name = this.Name,
                WavFile = this.WavFile,
                ImageFile =this.ImageFile,
                DefaultUsed = this.DefaultUsed,
                BackGround = this.BackGround,
                IsRhythm = this.IsRhythm
            };
        }
    }
}
