using System.Collections.Generic;
using System.Linq;
using Music.MusicXml.Import;

namespace Music.MusicXml.Model
{
    /// <summary>
    /// A whole score: header, master bars (one per measure) and tracks. Each staff holds one bar
    /// per master bar, at the same index.
    /// </summary>
    public class Score
    {
        /// <summary>
        /// Reported by GetTempo when neither the score nor a master bar gives a tempo.
        /// </summary>
        public const int DefaultTempo = 60;

        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string Words { get; set; }
        public string Poet { get; set; }
        public string Copyright { get; set; }

        public double Millimeters { get; set; } = 7.05556;
        public double Tenths { get; set; } = 40;
        public double PageHeight { get; set; } = 1683.78;
        public double PageWidth { get; set; } = 1190.55;
        public PageMargins EvenPageMargins { get; set; } = new PageMargins();
        public PageMargins OddPageMargins { get; set; } = new PageMargins();
        public FontStyle LyricFontStyle { get; set; } = new FontStyle();

        /// <summary>
        /// Playback tempo in quarters per minute; 0 leaves it to the master bars.
        /// </summary>
        public int Tempo { get; set; }

        public List<MasterBar> MasterBars { get; set; } = new List<MasterBar>();
        public List<Track> Tracks { get; set; } = new List<Track>();

        /// <summary>
        /// Opens a MusicXML file (.xml, .staff or .musicXml), plain or encrypted with aesKey.
        /// </summary>
        public static Score FromXmlFile(string file, string aesKey = "", bool compatibleWithJava = true)
        {
            return ScoreLoader.LoadScore(file, aesKey, compatibleWithJava);
        }

        public int GetTempo()
        {
            if (Tempo > 0)
            {
                return Tempo;
            }
            var automation = MasterBars.FirstOrDefault(m => m.TempoAutomation != null && m.TempoAutomation.Value > 0)?.TempoAutomation;
            return automation?.Value ?? DefaultTempo;
        }

        public void AddTrack(Track track)
        {
            track.ParentScore = this;
            track.Index = Tracks.Count;
            Tracks.Add(track);
        }

        public void AddMasterBar(MasterBar masterBar)
        {
            masterBar.Index = MasterBars.Count;
            masterBar.PreviousMasterBar = MasterBars.LastOrDefault();
            MasterBars.Add(masterBar);
        }

        /// <summary>
        /// Appends a master bar with the last one's time and key signature, and to every staff a
        /// bar with one empty voice and the clef of the staff's last bar.
        /// </summary>
        public void AddNewMasterBarAndBar()
        {
            var last = MasterBars.LastOrDefault();
            var masterBar = new MasterBar();
            if (last != null)
            {
                masterBar.TimeSignatureNumerator = last.TimeSignatureNumerator;
                masterBar.TimeSignatureDenominator = last.TimeSignatureDenominator;
                masterBar.TimeSignatureCommon = last.TimeSignatureCommon;
                masterBar.KeySignature = last.KeySignature;
                masterBar.KeySignatureType = last.KeySignatureType;
            }
            AddMasterBar(masterBar);

            foreach (var staff in Tracks.SelectMany(t => t.Staffs))
            {
                var bar = new Bar();
                var lastBar = staff.Bars.LastOrDefault();
                if (lastBar != null)
                {
                    bar.Clef = lastBar.Clef;
                    bar.ClefOctavia = lastBar.ClefOctavia;
                    bar.ClefLine = lastBar.ClefLine;
                    bar.ClefNumber = lastBar.ClefNumber;
                }
                bar.AddVoice(new Voice());
                staff.AddBar(bar);
            }
        }

        /// <summary>
        /// Renumbers and relinks master bars, tracks, staffs and bars from the lists as they stand,
        /// sets each master bar's StartTime/EndTime (its longest bar, or the time signature's length
        /// when all are empty), then finishes every bar, voice, beat and note. Can run again after
        /// edits.
        /// </summary>
        public Score Finish()
        {
            for (var i = 0; i < MasterBars.Count; i++)
            {
                MasterBars[i].Index = i;
                MasterBars[i].PreviousMasterBar = i > 0 ? MasterBars[i - 1] : null;
            }

            for (var t = 0; t < Tracks.Count; t++)
            {
                var track = Tracks[t];
                track.ParentScore = this;
                track.Index = t;
                foreach (var staff in track.Staffs)
                {
                    staff.ParentTrack = track;
                    for (var b = 0; b < staff.Bars.Count; b++)
                    {
                        var bar = staff.Bars[b];
                        bar.ParentStaff = staff;
                        bar.IndexInStaff = b;
                        bar.PreviousBar = b > 0 ? staff.Bars[b - 1] : null;
                        bar.NextBar = b < staff.Bars.Count - 1 ? staff.Bars[b + 1] : null;
                        foreach (var voice in bar.Voices)
                        {
                            voice.ParentBar = bar;
                        }
                    }
                }
            }

            long time = 0;
            var allStaffs = Tracks.SelectMany(t => t.Staffs).ToList();
            foreach (var masterBar in MasterBars)
            {
                var length = allStaffs.Where(s => masterBar.Index < s.Bars.Count)
                                      .Select(s => s.Bars[masterBar.Index].TimeLength)
                                      .DefaultIfEmpty(0).Max();
                if (length <= 0)
                {
                    length = masterBar.NominalLength;
                }
                masterBar.StartTime = time;
                time += length;
                masterBar.EndTime = time;
            }

            var bars = allStaffs.SelectMany(s => s.Bars).ToList();
            // Beat and tie links are found again from the lists and the IsTieStart/IsTieStop flags.
            foreach (var beat in bars.SelectMany(b => b.Voices).SelectMany(v => v.Beats))
            {
                beat.PreviousBeat = null;
                beat.NextBeat = null;
                foreach (var note in beat.Notes)
                {
                    note.TieStartNote = null;
                    note.TieEndNote = null;
                }
            }
            foreach (var bar in bars)
            {
                bar.Finish();
            }

            return this;
        }

        /// <summary>
        /// A finished copy that shares no object with this score.
        /// </summary>
        public Score DeepClone()
        {
            var dst = (Score)MemberwiseClone();
            dst.EvenPageMargins = CopyMargins(EvenPageMargins);
            dst.OddPageMargins = CopyMargins(OddPageMargins);
            dst.LyricFontStyle = LyricFontStyle == null ? null : new FontStyle { FontFamily = LyricFontStyle.FontFamily, FontSize = LyricFontStyle.FontSize };
            dst.MasterBars = new List<MasterBar>();
            dst.Tracks = new List<Track>();
            foreach (var masterBar in MasterBars)
            {
                dst.AddMasterBar(masterBar.Clone());
            }
            foreach (var track in Tracks)
            {
                var newTrack = new Track(0)
                {
                    Id = track.Id,
                    Name = track.Name,
                    ShortName = track.ShortName,
                    Divisions = track.Divisions,
                    Capo = track.Capo,
                    StaffTuning = (int[])track.StaffTuning?.Clone(),
                    IsPercussion = track.IsPercussion,
                    TranspositionPitch = track.TranspositionPitch,
                    DisplayTranspositionPitch = track.DisplayTranspositionPitch,
                    PlaybackInfo = track.PlaybackInfo?.Clone()
                };
                newTrack.ScoreInstrument.AddRange(track.ScoreInstrument.Select(i => i.Clone()));
                newTrack.MidiInstrumentList.AddRange(track.MidiInstrumentList.Select(m => new MidiInstrument
                {
                    Id = m.Id, Unpitched = m.Unpitched, Channel = m.Channel, Program = m.Program, Volume = m.Volume, Pan = m.Pan
                }));
                foreach (var staff in track.Staffs)
                {
                    var newStaff = new Staff();
                    foreach (var bar in staff.Bars)
                    {
                        newStaff.AddBar(bar.Clone());
                    }
                    newTrack.AddStaff(newStaff);
                }
                dst.AddTrack(newTrack);
            }
            return dst.Finish();
        }

        private static PageMargins CopyMargins(PageMargins m)
        {
            return m == null ? null : new PageMargins { LeftMargin = m.LeftMargin, RightMargin = m.RightMargin, TopMargin = m.TopMargin, BottomMargin = m.BottomMargin };
        }
    }
}
