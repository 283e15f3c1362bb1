using Music.MusicXml.Enums;

namespace Music.MusicXml.Model
{
    /// <summary>
    /// What the bars of all staffs at one index share: time and key signature, tempo, direction,
    /// barline, repeat and ending. StartTime and EndTime are in ticks (960 per quarter).
    /// </summary>
    public class MasterBar
    {
        public int Index { get; set; }
        public MasterBar PreviousMasterBar { get; set; }

        public int TimeSignatureNumerator { get; set; } = 4;
        public int TimeSignatureDenominator { get; set; } = 4;
        public bool TimeSignatureCommon { get; set; }
        /// <summary>
        /// Fifths: sharps positive, flats negative.
        /// </summary>
        public int KeySignature { get; set; }
        public KeySignatureType KeySignatureType { get; set; } = KeySignatureType.Major;

        /// <summary>
        /// Set only where the tempo is given or changes.
        /// </summary>
        public Automation TempoAutomation { get; set; }
        public string BeatUnit { get; set; }
        public int PerMinute { get; set; }
        public Section Section { get; set; }
        public Placement Placement { get; set; } = Placement.Above;
        public bool CanExportDirection { get; set; } = true;

        public BarLineLocation BarlineLocaion { get; set; }
        public BarStyle BarStyle { get; set; }
        public string RepeatDirection { get; set; }
        public int RepeatTimes { get; set; }
        public string BarlineEndType { get; set; }
        public int BarlineEndNumber { get; set; }

        public Forward Forward { get; set; }
        public Backup Backup { get; set; }

        public long StartTime { get; set; }
        public long EndTime { get; set; }

        /// <summary>
        /// Ticks that the time signature asks for, e.g. 3840 for 4/4 and 1440 for 3/8.
        /// </summary>
        public int NominalLength => TimeSignatureDenominator > 0 ? TimeSignatureNumerator * Utils.Utils.QuarterTimeInTick * 4 / TimeSignatureDenominator : 0;

        public bool IsKeyChanged()
        {
            return PreviousMasterBar != null && (PreviousMasterBar.KeySignature != KeySignature || PreviousMasterBar.KeySignatureType != KeySignatureType);
        }

        public bool IsTimeChanged()
        {
            return PreviousMasterBar != null && (PreviousMasterBar.TimeSignatureNumerator != TimeSignatureNumerator
                                                 || PreviousMasterBar.TimeSignatureDenominator != TimeSignatureDenominator
                                                 || PreviousMasterBar.TimeSignatureCommon != TimeSignatureCommon);
        }

        public bool IsCanCreateWords() => !string.IsNullOrWhiteSpace(Section?.Text);

        public bool IsCanCreateMetronome() => !string.IsNullOrWhiteSpace(BeatUnit) && PerMinute > 0;

        public bool IsCanCreateSound() => TempoAutomation != null && TempoAutomation.Value > 0;

        public bool IsCanCreateBarStyle() => BarStyle != BarStyle.None;

        public bool IsCanCreateRepeat() => !string.IsNullOrWhiteSpace(RepeatDirection);

        public bool IsCanCreateBarlineEnding() => !string.IsNullOrWhiteSpace(BarlineEndType);

        /// <summary>
        /// Copies every value; the links (PreviousMasterBar) are left for Score.AddMasterBar.
        /// </summary>
        public MasterBar Clone()
        {
            var dst = (MasterBar)MemberwiseClone();
            dst.PreviousMasterBar = null;
            dst.TempoAutomation = TempoAutomation?.Clone();
            dst.Section = Section == null ? null : new Section { Text = Section.Text };
            dst.Forward = Forward?.Clone();
            dst.Backup = Backup?.Clone();
            return dst;
        }
    }
}
