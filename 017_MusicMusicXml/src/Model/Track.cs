using System.Collections.Generic;
using Music.AudioBase;

namespace Music.MusicXml.Model
{
    /// <summary>
    /// One part of the score (a MusicXML part) with its staffs.
    /// </summary>
    public class Track
    {
        public Track(int staffCount)
        {
            for (var i = 0; i < staffCount; i++)
            {
                AddStaff(new Staff());
            }
        }

        /// <summary>
        /// The MusicXML part id, e.g. "P1".
        /// </summary>
        public string Id { get; set; }
        public int Index { get; set; }
        public string Name { get; set; }
        public string ShortName { get; set; }
        public Score ParentScore { get; set; }
        public List<Staff> Staffs { get; } = new List<Staff>();

        /// <summary>
        /// Divisions per quarter note of the MusicXML durations (Beat.Dur).
        /// </summary>
        public int Divisions { get; set; } = Utils.Utils.QuarterTimeInTick;
        public int Capo { get; set; }
        /// <summary>
        /// Open-string pitches, lowest string first; empty for non-stringed tracks.
        /// </summary>
        public int[] StaffTuning { get; set; } = new int[0];
        public bool IsPercussion { get; set; }
        public int TranspositionPitch { get; set; }
        public int DisplayTranspositionPitch { get; set; }

        public List<InstrumentInfo> ScoreInstrument { get; } = new List<InstrumentInfo>();
        public List<MidiInstrument> MidiInstrumentList { get; } = new List<MidiInstrument>();
        public PlaybackInfo PlaybackInfo { get; set; } = new PlaybackInfo();

        public void AddStaff(Staff staff)
        {
            staff.ParentTrack = this;
            Staffs.Add(staff);
        }
    }
}
